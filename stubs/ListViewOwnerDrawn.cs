// Stand-in for the outside owner-drawn list view of the Microsoft.Controls namespace: a WinForms
// ListView that raises its own DrawItem from WinForms' owner draw.
using System.Windows.Forms;

namespace Microsoft.Controls
{
    public delegate void DrawListViewItemEventHandler(object sender, DrawListViewItemEventArgs e);

    public class DrawListViewItemEventArgs : System.Windows.Forms.DrawListViewItemEventArgs
    {
        public DrawListViewItemEventArgs(System.Windows.Forms.DrawListViewItemEventArgs e)
            : base(e.Graphics, e.Item, e.Bounds, e.ItemIndex, e.State)
        {
        }
    }

    public class ListViewOwnerDrawn : ListView
    {
        public new event DrawListViewItemEventHandler DrawItem;

        protected override void OnDrawItem(System.Windows.Forms.DrawListViewItemEventArgs e)
        {
            if (DrawItem != null)
                DrawItem(this, new DrawListViewItemEventArgs(e));
        }
    }
}
