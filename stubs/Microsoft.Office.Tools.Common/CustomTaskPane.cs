// Stand-in for the Office host's task pane (Microsoft.Office.Tools), holding only the members the
// add-in calls: the pane's width and whether it shows.
namespace Microsoft.Office.Tools
{
    public class CustomTaskPane
    {
        public int Width { get; set; }
        public bool Visible { get; set; }
    }
}
