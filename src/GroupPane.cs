/*
 * Shows a Model's tags in a list and keeps the list's selection and the model's selected tag in
 * step in both directions. It also offers Rename and Delete menu items, and it lets a tag be
 * dragged out as a list of its cards' file paths. A tag dropped onto another tag's row adds that
 * row's tag to each dragged card. Init must run before any drag or reload, because those handlers
 * read the model it stores.
 */
using System;
using System.Windows.Forms;
using AddressBook.Models;

namespace AddressBook
{
    public class GroupPane : ListPane
    {
        /// <summary>
        /// Stays null until Init runs, and HandleItemDrag, HandleDragDrop and ReloadFromModel all
        /// dereference it.
        /// </summary>
        Model model;
        public EventHandler renameGroup;
        public EventHandler deleteGroup;
        /// <summary>
        /// HandleDragOver writes both of these fields and HandleDragDrop reads them. A currentDrag
        /// of None means the last hover was not over a row with tag data.
        /// </summary>
        Tag dropTarget;
        DragDropEffects currentDrag = DragDropEffects.None;

        public GroupPane()
        {

            HeaderName = "Tag";
            System.Windows.Forms.ImageList il = new ImageList();
            il.ImageSize = new System.Drawing.Size(15, 16);
            // AddStrip cuts the strip into 15x16 images, and each image's position is the index
            // that the Images enum casts to.
            il.Images.AddStrip(Resources.Resource.GetImage("folder_icons.png"));
            ListView.SmallImageList = il;
            ListView.MultiSelect = false;
            ListView.ItemDrag += HandleItemDrag;
            AllowDrop = true;
            DragDrop += HandleDragDrop;
            DragEnter += HandleDragEnter;
            DragOver += HandleDragOver;

        }

        public void Init(AddressBook.Models.Model model)
        {
            this.model = model;
            model.TagAdded += delegate(Tag group)
            {
                AddGroup(group);
            };
            model.TagRemoved += delegate(Tag group)
            {
                FindItemForTag(group).Remove();
            };
            model.SelectedTagChanged += delegate(Tag tag)
            {
                ListViewItem item = FindItemForTag(tag);
                // Setting Selected raises ItemSelectionChanged. Its handler then finds the tag
                // already selected in the model and returns, so the two handlers don't keep
                // triggering each other.
                if (!item.Selected) item.Selected = true;
            };
            ListView.ItemSelectionChanged += delegate(object sender, ListViewItemSelectionChangedEventArgs e)
            {
                // Deselection events are ignored, and the Equals check stops a selection that came
                // from the model from being written back to it.
                if (e.IsSelected && !model.SelectedTag.Equals(e.Item.Tag))
                    model.SelectedTag = (Tag)e.Item.Tag;
            };
            renameGroup = delegate
            {
                string newName = AskDialog.Ask("Rename Tag", "What would you like to call this group?");
                if (newName != null)
                {
                    model.RenameTag(model.SelectedTag, newName);
                }
            };
            deleteGroup = delegate
            {
                if (DialogResult.Yes == MessageBox.Show("Are you sure you want to delete this group?", "Delete", MessageBoxButtons.YesNo))
                {
                    model.DeleteTag(model.SelectedTag);
                }
            };
            menu.MenuItems.Add("&Rename", renameGroup);
            menu.MenuItems.Add("&Delete", deleteGroup);
            ReloadFromModel();
        }
        private enum Images {
            Directories =0,
            All=1,
            LastImport=2,
            Default=3
        };

        private void AddGroup(Tag tag)
        {
            Images image;
            if (tag.IsComputedTag)
            {
                image = Images.All;
            }
            else
            {
                image = Images.Default;
            }
            ListViewItem item = ListView.Items.Add(tag.Name, (int)image);
            item.Tag = tag;
        }

        private void HandleItemDrag(object sender, ItemDragEventArgs e)
        {
            Tag group = model.SelectedTag;
            System.Collections.Specialized.StringCollection filenames = new System.Collections.Specialized.StringCollection();
            foreach (VCard vcard in group)
            {
                filenames.Add(vcard.Path);
            }
            DataObject data = new DataObject();
            data.SetFileDropList(filenames);
            // The payload also carries the Tag object itself, which HandleDragOver looks for.
            // Drags started here offer only Copy, so holding Shift still produces Copy for them.
            data.SetData(group.GetType(), group);
            DoDragDrop(data, DragDropEffects.Copy);
        }

        private void HandleDragDrop(object sender, DragEventArgs e)
        {
            // With either Copy or Move, dropTarget is added to each card of the dragged tag.
            if (currentDrag != DragDropEffects.None)
            {
                foreach (VCard card in((Tag)e.Data.GetData(typeof(Tag))))
                {
                    model.AddTagToCard(dropTarget, card);
                }
            }
        }

        private void HandleDragEnter(object sender, DragEventArgs e)
        {
            HandleDragOver(sender, e);
        }

        private void HandleDragOver(object sender, DragEventArgs e)
        {
            // e.X and e.Y are screen coordinates, so they are converted to ListView client
            // coordinates before the hit test.
            System.Drawing.Point client = ListView.PointToClient(new System.Drawing.Point(e.X, e.Y));
            ListViewItem item = ListView.GetItemAt(client.X, client.Y);
            if (e.Data.GetDataPresent(typeof(Tag)) && item != null)
            {
                if ((e.AllowedEffect & DragDropEffects.Move) != 0
                        && (ModifierKeys & Keys.Shift) != 0)
                {
                    e.Effect = currentDrag = DragDropEffects.Move;
                }
                else
                {
                    e.Effect = currentDrag = DragDropEffects.Copy;
                }
                
                dropTarget = (Tag)item.Tag;
            }
            else
            {
                e.Effect = currentDrag = DragDropEffects.None;
            }
        }

        public void ReloadFromModel()
        {
            // The list is cleared first so that it mirrors model.Tags without duplicate rows.
            ListView.Items.Clear();
            foreach (Tag tag in model.Tags)
            {
                AddGroup(tag);
            }
        }

    }
}
