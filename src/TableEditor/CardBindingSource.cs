/*
 * Binds the model's cards to a grid as TableFriendlyVCard wrappers and keeps the model in step:
 * new rows get cards created by the model, removed rows delete theirs, and the current card is
 * saved when it changes. Sorting reorders the wrapper list in place with a PropertyComparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using AddressBook.Models;

namespace AddressBook.TableEditor {
	public class CardBindingSource : BindingSource {
        AddressBook.Models.Model model;

        public CardBindingSource(AddressBook.Models.Model model) {
            this.model = model;

            // The wrapper list is filled once, from the cards the model returns at construction.
            List<TableFriendlyVCard> list = new List<TableFriendlyVCard>();
            foreach (VCard card in model.AllCards())
                list.Add(new TableFriendlyVCard(card));

            this.DataSource = list;

            // Current is null on an empty list, so nothing is saved then.
            this.CurrentItemChanged += delegate {
                if (this.Current != null)
                    model.Save(((TableFriendlyVCard)this.Current).Card);
            };
        }

        public override object AddNew() {
            // The new row goes just below the current one: with Position 3 it is inserted at index
            // 4, and Position then moves to 4 to select it.
            int newRowIndex = Position + 1;
            EndEdit();
            // Create the new object and make sure it is in the list where we expect
            TableFriendlyVCard newcard = new TableFriendlyVCard(model.AddCard());
            // A plain List raises no event, hence the ItemAdded notice below.
            List.Insert(newRowIndex, newcard);

            // Notify the dataGridView that the LIST has changed
            OnListChanged(new ListChangedEventArgs(ListChangedType.ItemAdded, newRowIndex));

            // Select the newly created record
            Position += 1;

            return newcard;
        }

        public override void Remove(object value) {
            model.DeleteCard(((TableFriendlyVCard)value).Card);
            base.Remove(value);
        }

        public override void RemoveAt(int index) {
            model.DeleteCard(List[index].Card);
            base.RemoveAt(index);
        }

        public override void ApplySort(PropertyDescriptor property, ListSortDirection sort) {
            try {
                Cursor.Current = Cursors.WaitCursor;
                // The stored comparer is what IsSorted, SortProperty and SortDirection report.
                this.comparer = new PropertyComparer<TableFriendlyVCard>(property, sort);
                ((List<TableFriendlyVCard>)this.DataSource).Sort(comparer);
                // Reset makes the grid reread every row in the new order; the finally restores the
                // cursor even if sorting throws.
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            } finally {
                Cursor.Current = Cursors.Default;
            }
        }

        public override void RemoveSort() {
            this.comparer = null;
        }

        PropertyComparer<TableFriendlyVCard> comparer;

        public override bool SupportsSorting {
            get {
                return true;
            }
        }

        public override bool IsSorted {
            get {
                return this.comparer != null;
            }
        }

        public override PropertyDescriptor SortProperty {
            get {
                return this.comparer.prop;
            }
        }

        public override ListSortDirection SortDirection {
            get {
                return this.comparer.direction;
            }
        }

        public new List<TableFriendlyVCard> List {
            get {
                return (List<TableFriendlyVCard>)base.List;
            }
        }
	}
}
