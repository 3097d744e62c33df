/*
 * Drives the address book window end to end. Each test writes a temporary folder of vCard files
 * through Ui, opens the main form on it and acts as a user would, through menus, buttons, keys,
 * drag events and modal dialogs. It then checks the tag and name lists, the status bar and the
 * files on disk. A dialog blocks the code that opens it until it closes, so its handler is queued
 * with Ui.OnModal, Answer or Confirm before the action that shows it. Shown and Type reach the
 * editor's field controls by their position in the default template, and Paste and Drag set the
 * clipboard and cursor before calling the handlers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using AddressBook.Models;
using Xunit;

namespace AddressBook.Tests
{
    /// <summary>
    /// One test for each job of the address book, through the window as Program.Main opens it.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// Ui.Write turns this into "John Smith.vcf" with N and FN lines plus each piped field, so
        /// John carries a work phone, a birthday and the two tags Friends and Work.
        /// </summary>
        const string John = "John Smith|TEL;type=WORK:555-1234|BDAY:1980-05-12|CATEGORY:Friends,Work";
        /// <summary>
        /// Jane is only in Friends, so selecting Work leaves John alone, and her note is the value
        /// the cancel test expects back.
        /// </summary>
        const string Jane = "Jane Doe|CATEGORY:Friends|NOTE:Met at the fair";

        /// <summary>
        /// The tag list is All plus each CATEGORY value found, and the status counts the cards of
        /// the open folder.
        /// </summary>
        [Fact]
        public void OpeningAFolderListsTagsCardsAndCountAndTheCacheComesBack()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                Assert.Equal(new[] { "All", "Friends", "Work" }, Ui.Items(ui.Tags));
                Assert.Equal(new[] { "Jane Doe", "John Smith" }, Ui.Items(ui.Names));
                Assert.Equal("2 Cards", ui.Status);
                // Giving a card a photo and pushing it into the cache, then disposing the form, is
                // what the next assertion relies on to find cachedEntries.txt under the cache
                // subfolder.
                ui.Model.AllCards()[0].Photo = new Bitmap(20, 10);
                ui.Model.CardCache.UpdateCache(ui.Model.AllCards()[0]);
                ui.Form.Dispose();
                Assert.True(File.Exists(Path.Combine(ui.Folder, "cache", "cachedEntries.txt")));

                // A second Open builds a fresh Model and form on the same folder, and the photo
                // comes back as the only image of the cache's list, used by the first name row as
                // image 0.
                ui.Open();
                Assert.Single(ui.Model.CardCache.ImageList.Images);
                Assert.Equal(0, ui.Names.ListView.Items[0].ImageIndex);
            }
        }

        /// <summary>
        /// Ann Lee has no tags, so selecting Friends narrows the three cards to two.
        /// </summary>
        [Fact]
        public void BrowsingFollowsTheTagAndShowsTheCardAndWraps()
        {
            using (Ui ui = new Ui(John, Jane, "Ann Lee").Open())
            {
                ui.SelectTag("Friends");
                Assert.Equal(new[] { "Jane Doe", "John Smith" }, Ui.Items(ui.Names));
                ListView.ListViewItemCollection items = ui.Names.ListView.Items;
                // The editor shows the first row's card: its first and last name fields joined by
                // a space equal the row text.
                Assert.Equal(items[0].Text, Shown(ui, VCard.FIRST_NAME) + " " + Shown(ui, VCard.LAST_NAME));

                ui.Menu("&Card", "&Next Card");
                Assert.Equal(items[1].Text, Shown(ui, VCard.FIRST_NAME) + " " + Shown(ui, VCard.LAST_NAME));
                // With two rows, Next from the last row wraps to the first, and Previous from the
                // first wraps to the last, which the list also selects.
                ui.Menu("&Card", "&Next Card");
                Assert.Equal(items[0].Text, Shown(ui, VCard.FIRST_NAME) + " " + Shown(ui, VCard.LAST_NAME));
                ui.Menu("&Card", "&Previous Card");
                Assert.Equal(items[1].Text, Shown(ui, VCard.FIRST_NAME) + " " + Shown(ui, VCard.LAST_NAME));
                Assert.True(items[1].Selected);
            }
        }

        [Fact]
        public void TheSearchBoxNarrowsTheNamesListAndEmptyingItListsTheTag()
        {
            using (Ui ui = new Ui(John, Jane, "Ann Lee").Open())
            {
                TextBox search = ui.Get<TextBox>("searchTextBox");
                // "OE" keeps only Jane Doe of the three names, so matching ignores case.
                search.Text = "OE";
                Assert.Equal(new[] { "Jane Doe" }, Ui.Items(ui.Names));
                // Changing the tag keeps the search text in force: Friends holds Jane and John,
                // and only Jane matches.
                ui.SelectTag("Friends");
                Assert.Equal(new[] { "Jane Doe" }, Ui.Items(ui.Names));
                // Emptying the box lists the whole selected tag again, here Friends.
                search.Text = "";
                Assert.Equal(new[] { "Jane Doe", "John Smith" }, Ui.Items(ui.Names));
            }
        }

        /// <summary>
        /// The editor pane keeps its field controls in a private list named fields, in the order of
        /// the default template's Fields, so a field's index in the template finds its control; a
        /// field missing from the template gives -1 and the indexer throws.
        /// </summary>
        static object Shown(Ui ui, FieldDef field)
        {
            int index = CardEditor.Template.DefaultTemplate.Fields.IndexOf(field);
            return Ui.Get<System.Collections.Generic.List<CardEditor.IMappableControl>>(ui.Pane, "fields")[index].Value;
        }

        /// <summary>
        /// Setting Value stands in for typing; it changes only the control, and nothing reaches the
        /// file until Return ends the edit.
        /// </summary>
        static void Type(Ui ui, FieldDef field, string text)
        {
            int index = CardEditor.Template.DefaultTemplate.Fields.IndexOf(field);
            Ui.Get<System.Collections.Generic.List<CardEditor.IMappableControl>>(ui.Pane, "fields")[index].Value = text;
        }

        [Fact]
        public void ANewCardJoinsTheSelectedTagAndIsWrittenOnReturn()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                ui.SelectTag("Work");
                // The add button opens an empty card in editing mode.
                ui.Get<Button>("addCardButton").PerformClick();
                Assert.True(ui.Pane.Editing);
                Type(ui, VCard.FIRST_NAME, "Ada");
                Type(ui, VCard.LAST_NAME, "King");
                // Return saves the card: the file takes its name from first and last name, "Ada
                // King.vcf", and the selected tag Work becomes its CATEGORY, so Work now counts
                // Ada and John, "2 Cards", and All counts three.
                ui.Key(Keys.Return);

                Assert.False(ui.Pane.Editing);
                Assert.Equal(new[] { "Ada King.vcf", "Jane Doe.vcf", "John Smith.vcf" }, ui.Files());
                Assert.Contains("CATEGORY:Work", ui.Text("Ada King.vcf"));
                Assert.Equal(new[] { "Ada King", "John Smith" }, Ui.Items(ui.Names));
                Assert.Equal("2 Cards", ui.Status);
                ui.SelectTag("All");
                Assert.Equal("3 Cards", ui.Status);
            }
        }

        [Fact]
        public void ANewCardInTheAllCardsTagHasNoTagAndJoinsTheListOnceSaved()
        {
            using (Ui ui = new Ui(John).Open())
            {
                ui.SelectTag("All");
                // Control+N goes through ProcessCmdKey in Ui.Key, the path of a menu shortcut.
                ui.Key(Keys.N | Keys.Control);
                Type(ui, VCard.FIRST_NAME, "Ada");
                ui.Key(Keys.Return);

                // With only a first name the file is "Ada.vcf", and selecting All gives the new
                // card no CATEGORY line at all.
                Assert.DoesNotContain("CATEGORY", ui.Text("Ada.vcf"));
                Assert.Equal(new[] { "Ada", "John Smith" }, Ui.Items(ui.Names));
                Assert.Equal("2 Cards", ui.Status);
            }
        }

        [Fact]
        public void EditingRenamesTheFileAndCancelLeavesTheCardAsItWas()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                ui.SelectNames("Jane Doe");
                string before = ui.Text("Jane Doe.vcf");
                // Escape drops the typed note: the editor shows the old note and the file is
                // unchanged to the byte.
                ui.Menu("&Edit", "&Edit Card");
                Type(ui, VCard.NOTE, "changed");
                ui.Key(Keys.Escape);
                Assert.Equal("Met at the fair", Shown(ui, VCard.NOTE));
                Assert.Equal(before, ui.Text("Jane Doe.vcf"));

                // Changing the last name renames "Jane Doe.vcf" to "Jane Roe.vcf" and keeps the
                // untouched note. Replacing the tags with Family adds that tag, while Friends
                // stays listed because John still has it.
                ui.Get<Button>("editButton").PerformClick();
                Type(ui, VCard.LAST_NAME, "Roe");
                Type(ui, VCard.TAGS, "Family");
                ui.Key(Keys.Return);
                Assert.Equal(new[] { "Jane Roe.vcf", "John Smith.vcf" }, ui.Files());
                Assert.Contains("NOTE:Met at the fair", ui.Text("Jane Roe.vcf"));
                Assert.Contains("Jane Roe", Ui.Items(ui.Names));
                Assert.Equal(new[] { "All", "Family", "Friends", "Work" }, Ui.Items(ui.Tags));
            }
        }

        [Fact]
        public void APhotoSetInThePictureEditorIsStoredAndGivesAThumbnail()
        {
            using (Ui ui = new Ui(John).Open())
            {
                ui.SelectNames("John Smith");
                // Editing is set straight on the pane so that a click on the photo opens the
                // picture editor.
                ui.Pane.Editing = true;
                // Queued before the click, since the click waits in the modal editor until the
                // callback accepts it.
                Ui.OnModal(form =>
                {
                    PictureEditor.Canvas canvas = Ui.Get<PictureEditor.Canvas>(form, "canvas");
                    // The scale is set before the image. The expected offset is the canvas centre
                    // less half of the image's 300 by 200 size, that is 150 and 100, with integer
                    // division of the canvas size.
                    canvas.ImageScale = 50;
                    ((PictureEditor.PictureEditorForm)form).Image = new Bitmap(300, 200);
                    Assert.Equal(new PointF(canvas.Width / 2 - 150, canvas.Height / 2 - 100), canvas.ImageOffset);
                    ((Button)form.AcceptButton).PerformClick();
                });
                // A PictureBox has no PerformClick, so its OnClick is invoked by reflection.
                Ui.Call(Ui.Get<PictureBox>(ui.Pane, "photoBox"), "OnClick", EventArgs.Empty);

                // Accepting writes the photo into the file as base64, and the card's photo becomes
                // a 128 by 128 thumbnail even from a 300 by 200 source.
                Assert.Contains("PHOTO;BASE64:", ui.Text("John Smith.vcf"));
                Assert.Equal(new Size(128, 128), ui.Model.AllCards()[0].Photo.Size);
                Assert.Equal(0, ui.Names.ListView.Items[0].ImageIndex);
            }
        }

        [Fact]
        public void ANewTagIsAskedForAddedAndSelected()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                ui.SelectTag("All");
                // A null answer presses Cancel, and a blank answer of one space adds nothing
                // either, so the list still holds three tags.
                Ui.Answer(null);
                ui.Get<Button>("addGroupButton").PerformClick();
                Ui.Answer(" ");
                ui.Menu("&File", "New &Tag");
                Assert.Equal(new[] { "All", "Friends", "Work" }, Ui.Items(ui.Tags));

                // Family is added, becomes the model's selected tag and is selected at row 3 of
                // the view.
                Ui.Answer("Family");
                ui.Menu("&File", "New &Tag");
                Assert.Equal(new[] { "All", "Family", "Friends", "Work" }, Ui.Items(ui.Tags));
                Assert.Equal("Family", ui.Model.SelectedTag.Name);
                Assert.True(ui.Tags.ListView.Items[3].Selected);

                // The new tag is empty and changes no card: Work still lists only John, and All
                // lists both.
                ui.SelectTag("Work");
                Assert.Equal(new[] { "John Smith" }, Ui.Items(ui.Names));
                ui.SelectTag("All");
                Assert.Equal(new[] { "Jane Doe", "John Smith" }, Ui.Items(ui.Names));
            }
        }

        [Fact]
        public void RenamingATagRewritesEveryCardOfIt()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                ui.SelectTag("Friends");
                Ui.Answer("Pals");
                // The answer is queued before the menu item opens the ask dialog.
                ui.Menu("&Edit", "&Rename Tag");

                Assert.Equal(new[] { "All", "Pals", "Work" }, Ui.Items(ui.Tags));
                // John's CATEGORY keeps its order with Pals in place of Friends, and Jane's is
                // rewritten too; the renamed tag stays selected with its two cards.
                Assert.Contains("CATEGORY:Pals,Work", ui.Text("John Smith.vcf"));
                Assert.Contains("CATEGORY:Pals", ui.Text("Jane Doe.vcf"));
                Assert.Equal("2 Cards", ui.Status);
            }
        }

        [Fact]
        public void DeletingATagTakesItFromEveryCardAndTheList()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                ui.SelectTag("Friends");
                // Confirm answers the question box with Yes.
                Ui.Confirm();
                ui.Menu("&Edit", "&Delete Tag");

                Assert.Equal(new[] { "All", "Work" }, Ui.Items(ui.Tags));
                Assert.Contains("CATEGORY:Work", ui.Text("John Smith.vcf"));
                // Jane had only Friends, so her CATEGORY line goes entirely rather than staying
                // empty.
                Assert.DoesNotContain("CATEGORY", ui.Text("Jane Doe.vcf"));
            }
        }

        [Fact]
        public void DeletingCardsRemovesThemAndTheirFiles()
        {
            using (Ui ui = new Ui(John, Jane, "Ann Lee").Open())
            {
                ui.SelectTag("All");
                // Two rows are selected, and a single confirmation removes both cards and their
                // files; the status then uses the singular "1 Card".
                ui.SelectNames("John Smith", "Ann Lee");
                Ui.Confirm();
                ui.Menu("&Card", "&Delete Card");

                Assert.Equal(new[] { "Jane Doe.vcf" }, ui.Files());
                Assert.Equal(new[] { "Jane Doe" }, Ui.Items(ui.Names));
                Assert.Equal("1 Card", ui.Status);
            }
        }

        [Fact]
        public void RemovingFromATagTakesTheTagOffTheSelectedCards()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                // The names pane's private context menu, whose Popup handler enables items from
                // the current tag and selection.
                ContextMenu menu = Ui.Get<ContextMenu>(ui.Names, "menu");
                ui.SelectTag("All");
                Ui.Call(menu, "OnPopup", EventArgs.Empty);
                // In All, item 1, which takes the tag off the selected cards, is disabled.
                Assert.False(menu.MenuItems[1].Enabled);

                ui.SelectTag("Friends");
                ui.SelectNames("Jane Doe");
                Ui.Call(menu, "OnPopup", EventArgs.Empty);
                Assert.True(menu.MenuItems[1].Enabled);
                // Clicking it in Friends with Jane selected drops her from the list and takes her
                // only tag, leaving no CATEGORY line.
                menu.MenuItems[1].PerformClick();

                Assert.Equal(new[] { "John Smith" }, Ui.Items(ui.Names));
                Assert.DoesNotContain("CATEGORY", ui.Text("Jane Doe.vcf"));
            }
        }

        [Fact]
        public void DroppingCardsOnATagAddsItToEachCard()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                // The drag payload is a temporary Tag holding Jane's card, stored under the Tag
                // type as its data format.
                Tag dragged = Tag.TemporaryGroup();
                foreach (VCard card in ui.Model.AllCards()) if (card.FormattedName == "Jane Doe") dragged.Add(card);
                DataObject data = new DataObject();
                data.SetData(typeof(Tag), dragged);
                ListViewItem work = ui.Tags.FindItemForTag(ui.Model.FindTag("Work"));
                // Five pixels inside the Work row, turned into screen coordinates because
                // DragEventArgs carries screen points.
                Point over = ui.Tags.ListView.PointToScreen(work.Bounds.Location + new Size(5, 5));
                // DragOver comes before DragDrop as in a real drag, with Copy allowed; the drop
                // adds Work after Friends on Jane's card and raises Work to two cards.
                Ui.Call(ui.Tags, "OnDragOver", new DragEventArgs(data, 0, over.X, over.Y, DragDropEffects.Copy, DragDropEffects.None));
                Ui.Call(ui.Tags, "OnDragDrop", new DragEventArgs(data, 0, over.X, over.Y, DragDropEffects.Copy, DragDropEffects.Copy));

                Assert.Contains("CATEGORY:Friends,Work", ui.Text("Jane Doe.vcf"));
                Assert.Equal(2, ui.Model.FindTag("Work").Count);
            }
        }

        [Fact]
        public void DroppingAVcfFileImportsTheCardsNotYetPresent()
        {
            using (Ui ui = new Ui(John).Open())
            {
                // The dropped file lies outside the data folder and holds John's card again plus a
                // new Ann Lee.
                string drop = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vcf");
                File.WriteAllText(drop, ui.Text("John Smith.vcf") + "\nBEGIN:VCARD\nN:Lee;Ann;;;\nFN:Ann Lee\nEND:VCARD\n\n");
                DataObject data = new DataObject(DataFormats.FileDrop, new[] { drop });
                // DragEnter runs before DragDrop, as a real file drop from the shell does.
                Ui.Call(ui.Names, "OnDragEnter", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None));
                Ui.Call(ui.Names, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                File.Delete(drop);

                // John is already present, so only Ann Lee.vcf is added and no second John file
                // appears.
                Assert.Equal(new[] { "Ann Lee.vcf", "John Smith.vcf" }, ui.Files());
                Assert.Equal(new[] { "Ann Lee", "John Smith" }, Ui.Items(ui.Names));
            }
        }

        [Fact]
        public void MergingTwoCardsLeavesOneCardWithTheFieldsOfBoth()
        {
            using (Ui ui = new Ui(John))
            {
                // Written before Open so the model loads it; the copy has an N line but no FN, and
                // an email John lacks.
                File.WriteAllText(Path.Combine(ui.Folder, "copy.vcf"),
                    "BEGIN:VCARD\nN:Smith;John;;;\nEMAIL;type=HOME;type=INTERNET:j@example.com\nEND:VCARD\n");
                // SelectNames selects every row whose text is "John Smith".
                ui.Open().SelectNames("John Smith");
                ContextMenu menu = Ui.Get<ContextMenu>(ui.Names, "menu");
                Ui.Call(menu, "OnPopup", EventArgs.Empty);
                // Item 0 of the names menu, the merge, is enabled for this selection.
                Assert.True(menu.MenuItems[0].Enabled);
                // The merge dialog is accepted with its proposed choices.
                Ui.OnModal(form => ((Button)form.AcceptButton).PerformClick());
                menu.MenuItems[0].PerformClick();

                // One file is left, holding John's phone and the copy's email, and the model keeps
                // one card.
                string[] files = ui.Files();
                Assert.Single(files);
                Assert.Contains("TEL;type=WORK:555-1234", ui.Text(files[0]));
                Assert.Contains("EMAIL;type=HOME;type=INTERNET:j@example.com", ui.Text(files[0]));
                Assert.Single(ui.Model.AllCards());
                Assert.Equal(new[] { "John Smith" }, Ui.Items(ui.Names));
            }
        }

        [Fact]
        public void TheViewModesCollapseTheColumnsAndSwapTheButtonImages()
        {
            using (Ui ui = new Ui(John).Open())
            {
                ui.Menu("&View", "Card &Only");
                // Card Only collapses the first panel of both split containers, and the two view
                // buttons swap their image indices.
                Assert.True(ui.Get<SplitContainer>("splitContainer1").Panel1Collapsed);
                Assert.True(ui.Get<SplitContainer>("splitContainer2").Panel1Collapsed);
                Assert.Equal(3, ui.Get<Button>("showCardOnlyButton").ImageIndex);
                Assert.Equal(0, ui.Get<Button>("showCardAndColumnsButton").ImageIndex);

                ui.Get<Button>("showCardAndColumnsButton").PerformClick();
                Assert.False(ui.Get<SplitContainer>("splitContainer1").Panel1Collapsed);
                Assert.Equal(1, ui.Get<Button>("showCardAndColumnsButton").ImageIndex);
            }
        }

        [Fact]
        public void TheTableViewSavesCellEditsAndInsertsAndDeletesRows()
        {
            using (Ui ui = new Ui(John).Open())
            {
                // The file is read inside the callback, while the table is still open, to show
                // that a cell edit is written at once; the MSN column is stored as X-MSN.
                string afterEdit = null;
                Ui.OnModal(form =>
                {
                    DataGridView grid = Ui.Get<DataGridView>(form, "grid");
                    grid.CurrentCell = grid.Rows[0].Cells["MSN"];
                    grid.CurrentCell.Value = "john@msn";
                    afterEdit = ui.Text("John Smith.vcf");
                    // InsertRow adds row 1, named Ann, and DeleteRow removes the current row 0,
                    // John, with no question asked, leaving only Ann.vcf.
                    Ui.Call(form, "InsertRow");
                    grid.Rows[1].Cells["First"].Value = "Ann";
                    grid.CurrentCell = grid.Rows[0].Cells["First"];
                    Ui.Call(form, "DeleteRow");
                    form.Close();
                });
                ui.Menu("&View", "&Table View");

                Assert.Contains("X-MSN:john@msn", afterEdit);
                Assert.Equal(new[] { "Ann.vcf" }, ui.Files());
                Assert.Equal(new[] { "Ann" }, Ui.Items(ui.Names));
            }
        }

        [Fact]
        public void TheTableGridSortsPastesClearsAndHidesColumns()
        {
            using (Ui ui = new Ui(John, Jane).Open())
            {
                Ui.OnModal(form =>
                {
                    DataGridView grid = Ui.Get<DataGridView>(form, "grid");
                    // Sorting by first name, descending, puts John in row 0 and Jane in row 1.
                    grid.Sort(grid.Columns["First"], System.ComponentModel.ListSortDirection.Descending);
                    Assert.Equal("John", grid.Rows[0].Cells["First"].Value);

                    grid.CurrentCell = grid.Rows[0].Cells["Yahoo"];
                    // Two rows of two cells pasted at John's Yahoo fill Yahoo and MSN of both
                    // rows: John gets y1 and m1, Jane y2 and m2. The one-cell paste then puts z1
                    // over John's y1.
                    Paste(grid, "y1\tm1\r\ny2\tm2\r\n");
                    Paste(grid, "z1\r\n");
                    grid.CurrentCell = grid.Rows[1].Cells["MSN"];
                    // Delete clears Jane's MSN cell, so her file loses its X-MSN line.
                    Ui.Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete));

                    grid.CurrentCell = grid.Rows[0].Cells["First"];
                    // The table form's second top menu; its first entry hides the current cell's
                    // column and its second brings it back.
                    ToolStripMenuItem view = (ToolStripMenuItem)Ui.Get<MenuStrip>(form, "mainMenu").Items[1];
                    view.DropDownItems[0].PerformClick();
                    Assert.False(grid.Columns["First"].Visible);
                    view.DropDownItems[1].PerformClick();
                    Assert.True(grid.Columns["First"].Visible);
                    form.Close();
                });
                ui.Menu("&View", "&Table View");

                Assert.Contains("X-YAHOO:z1", ui.Text("John Smith.vcf"));
                Assert.Contains("X-MSN:m1", ui.Text("John Smith.vcf"));
                Assert.Contains("X-YAHOO:y2", ui.Text("Jane Doe.vcf"));
                Assert.DoesNotContain("X-MSN", ui.Text("Jane Doe.vcf"));
            }
        }

        /// <summary>
        /// As a spreadsheet copies: the cells as comma-separated values and as tab-separated text.
        /// </summary>
        static void Paste(DataGridView grid, string tabs)
        {
            // Both text forms are offered, as Paste's summary describes: tabs become commas for
            // the CSV copy.
            DataObject data = new DataObject();
            data.SetText(tabs.Replace('\t', ','), TextDataFormat.CommaSeparatedValue);
            data.SetText(tabs);
            Clipboard.SetDataObject(data);
            Ui.Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.V));
        }

        [Fact]
        public void DraggingTheBackgroundMovesAndTheResizeButtonResizesTheWindow()
        {
            using (Ui ui = new Ui().Open())
            {
                Point location = ui.Form.Location;
                Size size = ui.Form.Size;
                // Dragging the background by 30 and 20 moves the window by as much, and dragging
                // the resize button by 40 and 10 grows it by as much.
                Drag(ui.Get<Panel>("buttonPanel"), 30, 20);
                Assert.Equal(location + new Size(30, 20), ui.Form.Location);
                Drag(ui.Get<Button>("resizeButton"), 40, 10);
                Assert.Equal(size + new Size(40, 10), ui.Form.Size);
            }
        }

        /// <summary>
        /// Moves the real mouse cursor; the event arguments carry 0 and 0, so the expected change
        /// can come only from Cursor.Position.
        /// </summary>
        static void Drag(Control control, int dx, int dy)
        {
            Cursor.Position = new Point(100, 100);
            Ui.Call(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Cursor.Position = new Point(100 + dx, 100 + dy);
            Ui.Call(control, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
        }

        [Fact]
        public void AboutShowsAMessageAndAnErrorShowsTheExceptionDialog()
        {
            using (Ui ui = new Ui().Open())
            {
                string caption = null;
                // The About box and the exception dialog are each closed by a queued callback that
                // keeps the caption.
                Ui.OnModal(form => { caption = form.Text; form.Close(); });
                ui.Menu("&Help", "&About Address Book");
                Assert.NotNull(caption);

                Ui.OnModal(form => { caption = form.Text; form.Close(); });
                // The exception dialog's caption is "Unhandled Exception".
                ThreadExceptionHandler.Handle(new InvalidOperationException("outer", new Exception("inner")));
                Assert.Equal("Unhandled Exception", caption);
            }
        }
    }
}
