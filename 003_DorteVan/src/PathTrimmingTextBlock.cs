/*
 * A TextBlock that shows its Path property with the middle replaced by "..." so that it fits the
 * parent's width. The parent is taken on Loaded, and the text is trimmed again when Path changes
 * and, unless Tag is "disablesizechanged", when the parent resizes. GetTrimmedPath measures
 * candidate strings with FormattedText in the block's own font and removes characters from the
 * middle until the text fits. Tag also decides the tooltip: it shows the full Path only when Tag
 * is set and is not "NoToolTip".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace DorteVan
{
    public class PathTrimmingTextBlock : TextBlock, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The default is the empty string, which the code treats as "no path", so the getters
        /// never return null unless null is set.
        /// </summary>
        public static readonly DependencyProperty PathProperty = DependencyProperty.Register(
                                    "Path",
                                    typeof(string),
                                    typeof(PathTrimmingTextBlock),
                                    new UIPropertyMetadata("", OnPathChanged));

        private static void OnPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = (PathTrimmingTextBlock)d;
            // Changes arriving before Loaded are ignored, since there is no container to measure
            // against yet; Loaded trims whatever Path holds by then.
            if (block._container == null)
                return;
            if (!string.IsNullOrEmpty(block.Path))
            {
                if (block.Tag != null && block.Tag.ToString() != "NoToolTip")
                    block.ToolTip = block.Path;
                else
                    block.ToolTip = null;
                // Trims against the container's ActualWidth; MaxWidth is used in place of it only
                // when Tag is "disablesizechanged".
                block.Text = block.GetTrimmedPath(block._container.ActualWidth, block._container.MaxWidth);
            }
            else
            {
                block.ToolTip = null;
                block.Text = "";
            }
        }

        private FrameworkElement _container;

        public bool Sizechangedflag = true;

        public PathTrimmingTextBlock()
        {
            // The parent is not known in the constructor, so setup waits for Loaded.
            this.Loaded += PathTrimmingTextBlock_Loaded;
        }

        void PathTrimmingTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // A parentless block throws, because every width used for trimming comes from the
            // parent.
            if (this.Parent == null)
                throw new InvalidOperationException("PathTrimmingTextBlock must have a container such as a Grid.");

            _container = (FrameworkElement)this.Parent;

            // With Tag "disablesizechanged" the block is trimmed only on Loaded, on Path changes
            // and in GetDottedPath, not when the parent resizes.
            if (this.Tag == null || (this.Tag != null && (this.Tag.ToString() != "disablesizechanged")))
            {
                _container.SizeChanged += container_SizeChanged;
            }

            if (Path != "")
            {
                if (this.Tag != null && this.Tag.ToString() != "NoToolTip")
                    this.ToolTip = this.Path;
                else
                    this.ToolTip = null;

                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
            if (Text != "")
            {
                // Text set directly in markup is copied into Path, so that later trims start from
                // the full string and not from an already trimmed one.
                Path = Text;
                if (this.Tag != null && this.Tag.ToString() != "NoToolTip")
                    this.ToolTip = this.Path;
                else
                    this.ToolTip = null;

                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
                this.ToolTip = null;
        }

        
        /// <summary>
        /// Repeats the Loaded logic each time the parent resizes, trimming the stored full Path
        /// again.
        /// </summary>
        void container_SizeChanged(object sender, SizeChangedEventArgs e)
        {            
            if (Path != "")
            {
                if (this.Tag != null && this.Tag.ToString() != "NoToolTip")
                    this.ToolTip = this.Path;
                else
                    this.ToolTip = null;

                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
            if (Text != "")
            {
                Path = Text;
                if (this.Tag != null && this.Tag.ToString() != "NoToolTip")
                    this.ToolTip = Text;
                else
                    this.ToolTip = null;

                Text = GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
            }
            else
                this.ToolTip = null;
        }

        public String Path
        {
            get { return (String)GetValue(PathProperty); }
            set { SetValue(PathProperty, value); }
        }

        /// <summary>
        /// Stores Text as the new Path and returns the trimmed form; it re-reads the parent, so it
        /// can run before Loaded as long as a parent exists.
        /// </summary>
        public String GetDottedPath(string Text)
        {
            Path = Text;
            if (Path != "")
            {
                _container = (FrameworkElement)this.Parent;
                // An ActualWidth of 0 means no layout has happened yet, so MaxWidth is used as the
                // width.
                if (_container.ActualWidth == 0)
                {
                    if (this.Tag != null && this.Tag.ToString() != "NoToolTip")
                        this.ToolTip = Text;
                    else
                        this.ToolTip = null;

                    return GetTrimmedPath(_container.MaxWidth, _container.MaxWidth);
                }
                else
                {
                    if (this.Tag != null && this.Tag.ToString() != "NoToolTip")
                        this.ToolTip = Text;
                    else
                        this.ToolTip = null;

                    return GetTrimmedPath(_container.ActualWidth, _container.MaxWidth);
                }
            }
            else
                return Text;
        }

        
        /// <summary>
        /// Halves Path, then alternately removes the first character of the second half and the
        /// last of the first half until "first...second" is narrower than the limit. If the
        /// untrimmed text fits first time, Path is returned unchanged; a width of 0 or an empty
        /// Path gives "".
        /// </summary>
        public String GetTrimmedPath(double width, double MaxWidth)
        {
            if (Path != "" && width != 0)
            {
                string path = Path;
                string firstPart = "";

                FormattedText formattedText;
                bool widthTooLarge = false;
                bool trimmed = false;
                bool deductFirst = false;

                bool containerResize = true;

                // Integer halving: a 7-character path splits into 3 and 4 characters.
                string str1 = path.Substring(0, Convert.ToInt32(path.Length / 2));
                string str2 = path.Substring(Convert.ToInt32(path.Length / 2), path.Length - Convert.ToInt32(path.Length / 2));
                path = str1;
                firstPart = path;

                // The loop runs until widthTooLarge is true, which here means the measured text is
                // narrower than the limit.
                do
                {
                    // The first pass measures the untrimmed text with no ellipsis; text within 15
                    // units below the limit counts as not fitting, e.g. with width 200, 190 is
                    // trimmed while 150 is returned as is.
                    if (containerResize)
                    {
                        formattedText = new FormattedText(
                                            "{0}{1}".FormatWith(firstPart, str2),
                                            System.Globalization.CultureInfo.CurrentCulture,
                                            FlowDirection.LeftToRight,
                                            this.FontFamily.GetTypefaces().First(), this.FontSize, this.Foreground);
                        if (this.Tag != null && this.Tag.ToString() == "disablesizechanged")
                        {
                            if (MaxWidth != 0)
                            {
                                if (formattedText.Width > (MaxWidth - 15) && formattedText.Width < MaxWidth)
                                {
                                    widthTooLarge = false;
                                }
                                else
                                    widthTooLarge = formattedText.Width < MaxWidth;
                            }
                            else
                                widthTooLarge = formattedText.Width < MaxWidth;
                        }
                        else
                        {
                            if (formattedText.Width > (width - 15) && formattedText.Width < width)
                            {
                                widthTooLarge = false;
                            }
                            else
                                widthTooLarge = formattedText.Width < width;
                        }
                        
                    }

                    formattedText = new FormattedText(
                                            "{0}...{1}".FormatWith(firstPart, str2),
                                            System.Globalization.CultureInfo.CurrentCulture,
                                            FlowDirection.LeftToRight,
                                            this.FontFamily.GetTypefaces().First(), this.FontSize, this.Foreground);
                    // After the first pass, each candidate with the ellipsis is compared with the
                    // reduced limit, without the 15-unit margin.
                    if (!containerResize)
                    {
                        if (this.Tag != null && this.Tag.ToString() == "disablesizechanged")
                        {
                            if (MaxWidth != 0)
                            {
                                widthTooLarge = formattedText.Width < MaxWidth;
                            }
                        }
                        else
                            widthTooLarge = formattedText.Width < width;
                    }
                    
                    if (!widthTooLarge)
                    {
                        if (containerResize)
                        {
                            if (this.Tag != null && this.Tag.ToString() == "disablesizechanged")
                            {
                                if (MaxWidth != 0)
                                {
                                    // When the full text does not fit, the limit is cut once by
                                    // 10%, e.g. 200 becomes 180, and trimming starts against that.
                                    var WidthReduce = (MaxWidth) * 10 / 100;
                                    MaxWidth = MaxWidth - WidthReduce;
                                    containerResize = false;
                                }
                            }
                            else
                            {
                                var WidthReduce = width * 10 / 100;
                                width = width - WidthReduce;
                                containerResize = false;
                            }
                        }
                        trimmed = true;
                        // Alternates sides: the first trim removes from the front of the second
                        // half, the next from the end of the first half, and so on.
                        if (deductFirst)
                        {
                            deductFirst = false;
                            try
                            {
                                // Once one half is empty its Substring throws; the catch logs it
                                // and the alternation goes on with the other half.
                                firstPart = firstPart.Substring(0, firstPart.Length - 1);
                            }
                            catch(Exception e)
                            {
                                Console.WriteLine("Error in PathTriming " + firstPart);
                            }
                        }
                        else
                        {
                            deductFirst = true;
                            try
                            {
                                str2 = str2.Substring(1);
                            }
                            catch(Exception e)
                            {
                                Console.WriteLine("Error in PathTriming " + str2);
                            }
                        }

                        // Stops once both halves are used up, which ends the loop even if nothing
                        // fits.
                        if (firstPart.Length == 0 && str2.Length == 0)
                            break;
                    }
                }
                while (!widthTooLarge);

                // trimmed is set only when the untrimmed text failed to fit, so a fitting path
                // comes back without an ellipsis.
                if (!trimmed)
                    return Path;
                else
                    return "{0}...{1}".FormatWith(firstPart, str2);
            }
            else
                return "";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        ~PathTrimmingTextBlock() { Dispose(); }
        public void Dispose()
        {
            // The unsubscribing is queued on the dispatcher, so it happens on the UI thread even
            // when Dispose is called from the finalizer.
            Dispatcher.BeginInvoke((Action)(() =>
            {
                Loaded -= PathTrimmingTextBlock_Loaded;
                if (_container != null)
                {
                    _container.SizeChanged -= container_SizeChanged;
                    _container = null;
                }
            }));
        }
    }
}
