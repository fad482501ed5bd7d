using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace DorteVan
{
    /// <summary>
    /// A busy indicator: an arc (progressColor, whose Stroke callers set) that turns while the
    /// control is visible.
    /// </summary>
    public partial class CircularProgressBar : UserControl
    {
        public CircularProgressBar()
        {
            InitializeComponent();
            IsVisibleChanged += (s, e) => Spin(IsVisible);
            Loaded += (s, e) => Spin(IsVisible);
        }

        private void Spin(bool pblnOn)
        {
            rotation.BeginAnimation(System.Windows.Media.RotateTransform.AngleProperty,
                pblnOn ? new DoubleAnimation(0, 360, TimeSpan.FromSeconds(1)) { RepeatBehavior = RepeatBehavior.Forever } : null);
        }
    }
}
