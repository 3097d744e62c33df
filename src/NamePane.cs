/*
 * Lists the cards of the model's selected tag whose cached formatted name holds the search text,
 * each item's Tag holding its VCard and its icon coming from the card cache's shared image list.
 * Init must run first: it stores the model, builds the action handlers that menus and callers
 * invoke, and subscribes to model events so the list follows added and changed cards and tag
 * switches. Selection is kept in step both ways with the model's selected card. Dragging items out
 * offers their file paths and a temporary tag; dropping .vcf files imports them.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using AddressBook.Models;

namespace AddressBook {
	public class NamePane : ListPane {
		Model model;
	    Drag drag = new Drag(".vcf");
        public EventHandler mergeCardsAction;
        public EventHandler removeFromGroupAction;
        public EventHandler deleteCardAction;
        public EventHandler nextCardAction;
        public EventHandler previousCardAction;
        string searchText = "";

		public NamePane() {
		    HeaderName = "Name";
			AllowDrop = true;
            ListView.ItemDrag += HandleItemDrag;
            DragDrop += HandleDragDrop;
            DragEnter += HandleDragEnter;
		}

        public List<VCard> SelectedCards() {
            var list = new List<VCard>();
            foreach(ListViewItem item in ListView.SelectedItems) list.Add((VCard) item.Tag);
            return list;
        }

		public void Init(Model model) {
			this.model = model;
			ListView.SmallImageList = model.CardCache.ImageList;

			// Relies on exactly two selected items, the only case in which the popup below enables
			// Merge; both originals are deleted and the merged result added only when the dialog
			// returns OK.
			mergeCardsAction = delegate(object s, EventArgs e) {
			    var card = (VCard) ListView.SelectedItems[0].Tag;
                var peer = (VCard) ListView.SelectedItems[1].Tag;
                var merge = new Merge(card);
                merge.MergeTo(peer);
                using(var form = new MergeTwoCardsForm(merge)) {
                    if (form.ShowDialog() == DialogResult.OK) {
                        model.DeleteCard(card);
                        model.DeleteCard(peer);
                        model.AddCard(merge.Result);
                    }
                }
			};

            removeFromGroupAction = delegate(object s, EventArgs e) {
                foreach(var card in SelectedCards()) model.RemoveTagFromCard(model.SelectedTag, card);
            };

		    deleteCardAction = delegate(object s, EventArgs e) {
		        var response = MessageBox.Show("Are you sure you want to delete this card(s)?", "Delete", MessageBoxButtons.YesNo);
		        if (response == DialogResult.Yes) {
                    foreach(ListViewItem item in ListView.SelectedItems) {
                        var card = (VCard) item.Tag;
                        model.DeleteCard(card);
                    }
		        }
		    };

		    nextCardAction = delegate { ShiftSelection(model, 1); };
		    previousCardAction = delegate { ShiftSelection(model, -1); };

			// A new card appears only if it belongs to the selected tag and matches the current
			// search.
			model.CardAdded += delegate(VCard card) {
			    lock(this) {
                    if (model.SelectedTag.Contains(card) && Matches(card)) {
                        AddCard(card);
                    }
			    }
			};

			model.SelectedTagChanged += delegate(Tag group) {
                lock(this) {
                    ListCards(group);
                    if (ListView.Items.Count > 0) ListView.Items[0].Selected = true;
			    }
            };

            // Acts only when the item is not yet selected; selecting it raises
            // ItemSelectionChanged, whose equality check below then stops the round trip back into
            // the model.
            model.SelectedCardChanged += delegate(VCard card) {
				ListViewItem item = FindItemForTag(card);
			    if (item != null && !item.Selected) {
			        foreach(ListViewItem i2 in ListView.SelectedItems) i2.Selected = false;
			        item.Selected = true;
			        item.EnsureVisible();
			    }
			};

			ListView.ItemSelectionChanged += delegate(object sender, ListViewItemSelectionChangedEventArgs e) {
			    if (e.IsSelected && !Object.Equals(model.SelectedCard, e.Item.Tag))
			        model.SelectedCard = (VCard) e.Item.Tag;
			};



			// A changed card is removed and re-added so its name and thumbnail are read again from
			// the cache; the new item is selected only if the old one was, and a card that no
			// longer matches simply disappears.
			model.CardChanged += delegate(VCard card) {
			    ListViewItem old = FindItemForTag(card);
			    if (old != null) old.Remove();
			    if (model.SelectedTag.Contains(card) && Matches(card)) {
			        var item = AddCard(card);
			        item.Selected = (old != null && old.Selected);
			    }
			};


			// Indexes 0 and 1 are Merge and Remove From Tag, in the order they are added below;
			// removal is disabled for computed tags.
			menu.Popup += delegate {
                menu.MenuItems[0].Enabled = ListView.SelectedItems.Count == 2;
                menu.MenuItems[1].Enabled = ! model.SelectedTag.IsComputedTag;
			};

            menu.MenuItems.Add("Merge Cards", mergeCardsAction);
            menu.MenuItems.Add("Remove From Tag", removeFromGroupAction);
            menu.MenuItems.Add("Delete", deleteCardAction);
		}

        /// <summary>
        /// Lists only the selected tag's cards whose listed name holds the text, ignoring case;
        /// an empty text lists them all. The model's selected card stays as it is.
        /// </summary>
        public void Search(string text) {
            // Set before listing because Matches reads it.
            searchText = text;
            lock(this) {
                ListCards(model.SelectedTag);
                var item = FindItemForTag(model.SelectedCard);
                if (item != null) item.Selected = true;
            }
        }

        void ListCards(Tag group) {
            ListView.Items.Clear();
            // Iterates a copy of the tag, so the loop never enumerates the tag itself.
            foreach (VCard card in new ArrayList(group)) {
                if (Matches(card)) AddCard(card);
            }
        }

        bool Matches(VCard card) {
            // An empty search text matches every card, since IndexOf of an empty string returns 0;
            // a null name counts as empty.
            return (model.CardCache.GetFormattedName(card) ?? "").IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        void ShiftSelection(Model model, int delta) {
            if (ListView.Items.Count == 0) return;
            var currSelection = FindItemForTag(model.SelectedCard);
            var currIndex = ListView.Items.IndexOf(currSelection);
            // Wraps at both ends: with 5 items, next from index 4 gives (5 + 5) % 5 = 0 and
            // previous from index 0 gives (-1 + 5) % 5 = 4.
            currSelection = ListView.Items[((currIndex + delta) + ListView.Items.Count) % ListView.Items.Count];
            model.SelectedCard = (VCard) currSelection.Tag;
        }

	    ListViewItem AddCard(VCard card) {
	        var cache = model.CardCache;
	        // The image index is the cache key, -1 for a card without a photo.
	        var item =  ListView.Items.Add(cache.GetFormattedName(card), cache.GetThumbnailKey(card));
	        item.Tag = card;
	        return item;
	    }

		void HandleItemDrag(object sender, ItemDragEventArgs e) {
			var tag = Models.Tag.TemporaryGroup();
		    var collection = new StringCollection();
		    foreach(ListViewItem item in ListView.SelectedItems) {
		        var card = (VCard)item.Tag;
		        tag.Add(card);
		        collection.Add(model.FullPath(card));
			}
			var dragObject = new DataObject();
			dragObject.SetFileDropList(collection);
			dragObject.SetData(tag.GetType(), tag);
			// Taken before DoDragDrop, which blocks until the drop, so a Move removes the cards
			// from the tag they were dragged from; computed tags are left untouched.
			var currentTag = model.SelectedTag;
			if (DoDragDrop(dragObject, DragDropEffects.Copy | DragDropEffects.Move) == DragDropEffects.Move && !currentTag.IsComputedTag) {
                foreach(VCard card in tag) model.RemoveTagFromCard(currentTag, card);
			}
		}

        void HandleDragDrop(object sender, DragEventArgs e) {
            if (drag.IsValid) {
                Cursor = Cursors.WaitCursor;
                model.Import(new FileSource(drag.FileName));
                Cursor = DefaultCursor;
            }
        }

        void HandleDragEnter(object sender, DragEventArgs e) {
            // Drags carrying a Tag, as this pane's own drags do, skip the .vcf handling of Drag.
            if (e.Data.GetDataPresent(typeof(Tag))) return;
			drag.HandleDragEnter(sender, e);
		}
	}

}
