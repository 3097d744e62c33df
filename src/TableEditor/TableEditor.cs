/*
 * Shows each card of the model as a row of an editable grid and saves every change back to the
 * model. Columns are added by hand and bound by name to TableFriendlyVCard properties, then a
 * CardBindingSource becomes the grid's data source. Edit menu commands insert and delete rows
 * through that source; View menu commands and a menu on each column header hide and show columns.
 */
using System;
using System.Windows.Forms;
using AddressBook.Models;
using System.Drawing;

namespace AddressBook.TableEditor {
	public class TableEditor : Form {
		CardBindingSource source;
		CardGrid grid;
		MenuStrip mainMenu;
		private System.ComponentModel.IContainer components = null;

		public TableEditor(AddressBook.Models.Model model) {
			// Creates the grid and menu, which the column and menu setup below need.
			InitializeComponent();

			AddColumn("first", "First");
			AddColumn("last", "Last");
			AddColumn("mobile", "Mobile");
			AddColumn("email", "Email");
			AddColumn("city", "HomeCity");
			AddColumn("state", "HomeState");
			AddColumn("country", "HomeCountry");
			AddColumn("yahoo", "Yahoo");
			AddColumn("msn", "MSN");
			AddColumn("aim", "AIM");
			AddColumn("tags", "Tags");
			// Read-only because TableFriendlyVCard.Area has no setter.
			AddColumn("area", "Area").ReadOnly = true;
			AddColumn("birthday", "Birthday");
			AddColumn("home page", "HomePage");
			AddColumn("role", "Role");
			AddColumn("company", "Company");
			AddColumn("work #", "WorkNumber");
			AddColumn("home #", "HomeNumber");
			AddColumn("fax #", "FaxNumber");
			AddColumn("work email", "WorkEmail");
			AddColumn("note", "Note");

			// Otherwise the grid would add a column for every other public wrapper property too.
			grid.AutoGenerateColumns = false;
			source = new CardBindingSource(model);
			// New rows come from the Insert Row command, as the designer turns off the grid's own
			// new row.
			source.AllowNew = true;
			grid.DataSource = source;
			// A changed cell saves its card at once; Mono's BindingSource does not report it.
			grid.CellValueChanged += delegate(object sender, DataGridViewCellEventArgs e) { model.Save(source.List[e.RowIndex].Card); };

			SetupMenu();
		}

		void SetupMenu() {			
			// Edit
			mainMenu.Items.Add(new ToolStripMenuItem("&Edit", null, new ToolStripItem[] {
				new ToolStripMenuItem("&Insert Row", null, delegate { InsertRow();}) { ShortcutKeys = Keys.Alt | Keys.Insert },
				new ToolStripMenuItem("&Delete Row", null, delegate { DeleteRow();}) { ShortcutKeys = Keys.Shift | Keys.Delete },
			}));

			mainMenu.Items.Add(new ToolStripMenuItem("&View", null, new ToolStripItem[] {
				new ToolStripMenuItem("&Hide Column(s)", null, delegate { HideColumns(); }) { ShortcutKeys = Keys.Control | Keys.Alt | Keys.H },
				new ToolStripMenuItem("&Show All Columns", null, delegate { ShowAllColumns(); }) { ShortcutKeys = Keys.Control | Keys.Alt | Keys.S },
			}));
		}

		/// <summary>
		/// Goes through the source, so the card is deleted from the model too.
		/// </summary>
		void DeleteRow() {
			if (grid.CurrentRow == null) return;
			source.RemoveAt(grid.CurrentRow.Index);
		}

		void InsertRow() {
			source.AddNew();
		}

		DataGridViewColumn AddColumn(string displayName, string fieldName) {
			DataGridViewColumn col = new DataGridViewTextBoxColumn();
			col.HeaderText = displayName;
			// The field name must match a TableFriendlyVCard property exactly, as it is both
			// column name and binding.
			col.Name = col.DataPropertyName = fieldName;
            col.HeaderCell.ContextMenuStrip = NewColumnContextMenuStrip(col);
            grid.Columns.Add(col);
			return col;
		}

        ContextMenuStrip NewColumnContextMenuStrip(DataGridViewColumn column) {
            ContextMenuStrip strip = new ContextMenuStrip();
            strip.Items.Clear();
            // Each strip captures its own column, so hide acts on the header that was clicked.
            strip.Items.Add("&hide", null, delegate { column.Visible = false; });
            strip.Items.Add("&show all", null, delegate { ShowAllColumns(); });
            return strip;
        }	

		void HideColumns() {
			// Hides each column holding a selected cell; several selected cells in one column just
			// find it already hidden.
			foreach(DataGridViewCell cell in grid.SelectedCells) {
				if(grid.Columns[cell.ColumnIndex].Visible)
					grid.Columns[cell.ColumnIndex].Visible = false;
			}
		}

		void ShowAllColumns() {
			foreach(DataGridViewColumn column in grid.Columns) {
				if(!column.Visible)
					column.Visible = true;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.grid = new AddressBook.TableEditor.CardGrid();
            this.mainMenu = new System.Windows.Forms.MenuStrip();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToOrderColumns = true;
            this.grid.BackgroundColor = System.Drawing.Color.White;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(192)))), ((int)(((byte)(255)))));
            this.grid.Location = new System.Drawing.Point(0, 24);
            this.grid.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.grid.Name = "grid";
            this.grid.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.grid.RowHeadersWidth = 10;
            this.grid.Size = new System.Drawing.Size(989, 456);
            this.grid.TabIndex = 0;
            // 
            // mainMenu
            // 
            this.mainMenu.Location = new System.Drawing.Point(0, 0);
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Size = new System.Drawing.Size(989, 24);
            this.mainMenu.TabIndex = 1;
            this.mainMenu.Text = "menuStrip";
            // 
            // TableEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(989, 480);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.mainMenu);
            this.Font = new System.Drawing.Font("Arial", 8F);
            this.MainMenuStrip = this.mainMenu;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "TableEditor";
            this.Text = "TableEditor";
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion	
	}
}
