/*
 * Code-behind for a WPF user control that holds a public ID string and, once its XAML is loaded,
 * stores itself in the close image's Tag.
 */
#region NameSpace

using SeldaTra;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Threading;
#endregion Using
namespace DorteVan
{
    public partial class ComposeTeamControl : System.Windows.Controls.UserControl
    {
        #region Variable Declaration
        public string ID = string.Empty;
        #endregion Variable Declaration
        public ComposeTeamControl()
        {
            InitializeComponent();
            // This has to follow InitializeComponent, which creates imgCloseGrid. Code that is
            // handed only that element can then reach the owning control through Tag.
            this.imgCloseGrid.Tag = this;
        }
    }
}
