using System.Windows.Media;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Brushes that markup binds through x:Static, read once from the resource bundle.
    /// </summary>
    public static class QueryColor
    {
        public static Brush static_LabelForeGround = new SolidColorBrush(Helper.returnBrushColor(ResourceBundle.GetInstance().GetString("CommonResourceBundle", "DefaultMSForegroundColor")));
    }
}
