// Stand-in for the WPF Toolkit's AutoCompleteBox (System.Windows.Controls.Input.Toolkit), which is
// not served: a text box whose drop-down offers the ItemsSource entries whose text contains what
// was typed, with only the members the desktop program calls.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace System.Windows.Controls
{
    public class PopulatingEventArgs : RoutedEventArgs
    {
        public PopulatingEventArgs(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void PopulatingEventHandler(object sender, PopulatingEventArgs e);

    public class RoutedPropertyChangingEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangingEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void RoutedPropertyChangingEventHandler<T>(object sender, RoutedPropertyChangingEventArgs<T> e);

    [TemplatePart(Name = "Text", Type = typeof(TextBox))]
    public class AutoCompleteBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((AutoCompleteBox)d).OnTextChanged((string)e.NewValue)));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(AutoCompleteBox));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(AutoCompleteBox));
        public static readonly RoutedEvent TextChangedEvent = EventManager.RegisterRoutedEvent("TextChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AutoCompleteBox));

        private TextBox textBox;
        private Popup popup;
        private ListBox listBox;
        private bool isDropDownOpen;
        private bool updatingText;

        static AutoCompleteBox()
        {
            var grid = new FrameworkElementFactory(typeof(Grid));
            var text = new FrameworkElementFactory(typeof(TextBox), "Text");
            text.SetValue(TextBox.ForegroundProperty, new TemplateBindingExtension(ForegroundProperty));
            grid.AppendChild(text);
            var drop = new FrameworkElementFactory(typeof(Popup), "Popup");
            drop.SetValue(Popup.StaysOpenProperty, false);
            var list = new FrameworkElementFactory(typeof(ListBox), "Selector");
            list.SetValue(ItemsControl.ItemTemplateProperty, new TemplateBindingExtension(ItemTemplateProperty));
            list.SetValue(FrameworkElement.MaxHeightProperty, 200.0);
            drop.AppendChild(list);
            grid.AppendChild(drop);
            TemplateProperty.OverrideMetadata(typeof(AutoCompleteBox), new FrameworkPropertyMetadata(new ControlTemplate(typeof(AutoCompleteBox)) { VisualTree = grid }));
        }

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public string SearchText { get; private set; } = string.Empty;
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public string ValueMemberPath { get; set; }
        public object SelectedItem { get; set; }

        public event RoutedEventHandler TextChanged { add { AddHandler(TextChangedEvent, value); } remove { RemoveHandler(TextChangedEvent, value); } }
        public event PopulatingEventHandler Populating;
        public event RoutedPropertyChangingEventHandler<bool> DropDownClosing;
        public event SelectionChangedEventHandler SelectionChanged;

        public bool IsDropDownOpen
        {
            get { return isDropDownOpen; }
            set
            {
                if (value == isDropDownOpen)
                    return;
                if (!value && DropDownClosing != null)
                {
                    var args = new RoutedPropertyChangingEventArgs<bool>(true, false);
                    DropDownClosing(this, args);
                    if (args.Cancel)
                        return;
                }
                isDropDownOpen = value;
                if (popup != null)
                    popup.IsOpen = value;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = GetTemplateChild("Text") as TextBox;
            popup = GetTemplateChild("Popup") as Popup;
            listBox = GetTemplateChild("Selector") as ListBox;
            if (popup != null)
            {
                popup.PlacementTarget = this;
                popup.Closed += (s, e) => isDropDownOpen = false;
            }
            if (textBox != null)
            {
                textBox.Text = Text;
                textBox.TextChanged += (s, e) => { if (!updatingText) Text = textBox.Text; };
            }
            if (listBox != null)
                listBox.SelectionChanged += (s, e) =>
                {
                    if (listBox.SelectedItem == null)
                        return;
                    SelectedItem = listBox.SelectedItem;
                    SelectionChanged?.Invoke(this, e);
                    SetTextSilently(ValueOf(SelectedItem));
                    IsDropDownOpen = false;
                };
        }

        private void OnTextChanged(string value)
        {
            if (textBox != null && textBox.Text != value)
            {
                updatingText = true;
                textBox.Text = value;
                updatingText = false;
            }
            RaiseEvent(new RoutedEventArgs(TextChangedEvent, this));
            if (updatingText)
                return;
            SearchText = value ?? string.Empty;
            SelectedItem = null;
            var args = new PopulatingEventArgs(SearchText);
            Populating?.Invoke(this, args);
            if (!args.Cancel)
                PopulateComplete();
        }

        private void SetTextSilently(string value)
        {
            updatingText = true;
            Text = value;
            updatingText = false;
        }

        /// <summary>Shows the entries of ItemsSource whose text contains the search text.</summary>
        public void PopulateComplete()
        {
            var matches = new List<object>();
            // An entry matches when its text contains the search text anywhere, ignoring case. The
            // toolkit's default filter mode only matches entries that start with it: typing "roe"
            // offers "Bob Roe" here but not there.
            if (ItemsSource != null && SearchText.Length > 0)
                foreach (object item in ItemsSource)
                    if (ValueOf(item).IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                        matches.Add(item);
            if (listBox != null)
                listBox.ItemsSource = matches;
            IsDropDownOpen = matches.Count > 0;
        }

        private string ValueOf(object item)
        {
            if (item == null)
                return string.Empty;
            if (string.IsNullOrEmpty(ValueMemberPath))
                return item.ToString();
            var reader = new Binding(ValueMemberPath) { Source = item };
            var holder = new TextBlock();
            holder.SetBinding(TextBlock.TextProperty, reader);
            return holder.Text ?? string.Empty;
        }
    }
}
