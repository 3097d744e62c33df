using System;
using System.Windows.Forms;

namespace AddressBook.TableEditor {
	public class CardGrid : DataGridView {
		// Handle copying from spreadsheet
        protected override void OnKeyDown(KeyEventArgs e) {
			if (e.KeyCode == Keys.Delete && !IsCurrentCellInEditMode && e.Modifiers == Keys.None) {
				DoDelete();
			} else {
                base.OnKeyDown(e);
                if (e.Handled) return;
                switch (e.KeyCode) {
                    case Keys.V:
                        if (e.Modifiers == Keys.Control)
                            DoPaste();
                        break;
                }
			}
        }

		private void DoDelete() {
			foreach(DataGridViewCell cell in SelectedCells) {
				// DefaultNewRowValue gives the cell's empty value, so this clears rather than
				// removes rows.
				cell.Value = cell.DefaultNewRowValue;
			}
		}

        /// <summary>
        /// Tab-separated spreadsheet text fills a block starting at the current cell; rows and
        /// columns beyond the grid are dropped. Plain text goes into the current cell only.
        /// </summary>
        private void DoPaste() {
			if (CurrentCell == null) return;
			if(Clipboard.ContainsText(TextDataFormat.CommaSeparatedValue)) {
				// A spreadsheet also hands over its cells as text with tabs between columns, which
				// is split here. Line endings are normalised and the line break that ends the last
				// row is dropped, so it fills no cell of the next row.
				string clipboard = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n');
				int y = CurrentCellAddress.Y;
                int x = CurrentCellAddress.X;
                foreach(string row in clipboard.Split('\n')) {
                    if (y >= Rows.Count) break;
                    int i = x;
					foreach (string token in row.Split('\t')) {
						if (i >= Columns.Count) break;
						Rows[y].Cells[i++].Value = token;
					}					
                    ++y;
                }
            } else if (Clipboard.ContainsText()) {
                CurrentCell.Value = Clipboard.GetText();
            }
        }
	}
}
