using System;
using System.Windows.Forms;

namespace AddressBook
{
    /// <summary>
    /// A one-column list filling the pane, with a context menu; drags over the list reach the
    /// pane's own drag events.
    /// </summary>
    public class ListPane : UserControl
    {
        private readonly ListView listView = new ListView();
        private readonly ColumnHeader header = new ColumnHeader();
        protected ContextMenu menu = new ContextMenu();

        public ListPane()
        {
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.BorderStyle = BorderStyle.None;
            listView.Font = Styles.NormalFont;
            listView.AllowDrop = true;
            listView.ContextMenu = menu;
            listView.Columns.Add(header);
            listView.Resize += delegate { header.Width = listView.ClientSize.Width; };
            listView.DragEnter += delegate(object sender, DragEventArgs e) { OnDragEnter(e); };
            listView.DragOver += delegate(object sender, DragEventArgs e) { OnDragOver(e); };
            listView.DragDrop += delegate(object sender, DragEventArgs e) { OnDragDrop(e); };
            Controls.Add(listView);
        }

        public string HeaderName
        {
            get { return header.Text; }
            set { header.Text = value; }
        }

        public ListView ListView
        {
            get { return listView; }
        }

        /// <summary>
        /// The item whose Tag is the given object, or null.
        /// </summary>
        public ListViewItem FindItemForTag(object tag)
        {
            foreach (ListViewItem item in listView.Items)
            {
                if (item.Tag == tag) return item;
            }
            return null;
        }
    }
}
