/*
 * Builds the address book main window: a tag pane, a name pane and a card editor pane inside two
 * nested split containers, with a toolbar, a search box, a status label and a menu. The
 * constructor hands the one Model to each pane and binds buttons, menu items and keys to a shared
 * set of EventHandler actions. It also subscribes to model events so the card count label follows
 * the selected tag. OnLoad then starts loading the model on a worker thread, and Dispose releases
 * the model after the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using System.Runtime.InteropServices;
using AddressBook.Models;
using AddressBook.CardEditor;

namespace AddressBook
{
	public class MainForm : OSXyForm
	{
		private System.ComponentModel.IContainer components;
		private Panel mainPanel;
		private SplitContainer splitContainer1;
		private Button addGroupButton;
		private GroupPane groupPane;
		private SplitContainer splitContainer2;
		private Panel buttonPanel;
		private TextBox searchTextBox;
		private Button addCardButton;
		private Label statusBar;
		private Button editButton;
		private MenuStrip menuStrip;
		/// <summary>
		/// Shows the count of the selected tag, in singular only for exactly one: 0 gives "0
		/// Cards", 1 gives "1 Card", 3 gives "3 Cards".
		/// </summary>
		private void UpdateStatus()
		{
			int count = model.SelectedTag.Count;
			statusBar.Text = String.Format("{0} Card{1}", count, count == 1 ? "" : "s");
		}
		
		/// <summary>
		/// Win32 import returning the handle of the window that has keyboard focus.
		/// </summary>
		[DllImport("user32.dll", CharSet= System.Runtime.InteropServices.CharSet.Auto)] internal static extern IntPtr GetFocus();
		private readonly Model model;
		
		public MainForm(Model model)
		{
			// Must run first, since every pane and button used below is created here.
			InitializeComponent();
			RegisterDraggableBackground(new Control[]{buttonPanel, mainPanel, menuStrip,
			                            splitContainer1.Panel1, splitContainer1.Panel2,
			                            splitContainer2.Panel1, splitContainer2.Panel2, statusBar});
			
			this.model = model;
			// The three panes share this same model instance.
			cardEditorPane.Init(model, Template.DefaultTemplate);
			groupPane.Init(model);
			namePane.Init(model);
			
			// KeyPreview lets the form's KeyDown handler below see keys before the focused child
			// control does.
			KeyPreview = true;
			
			// The actions live in fields so the buttons here and the menu items built in SetupMenu
			// share them, which is why SetupMenu runs only after these assignments.
			newCardAction = (a, b) => {
				model.AddCard();
				// A new card opens straight into edit mode.
				cardEditorPane.Editing = true;
			};
			newGroupAction = (a, b) => {
				String name = AskDialog.Ask("Add Tag", "What would you like to call this group?");
				// A null answer adds no tag.
				if(name != null) model.AddTag(name);
			};
			editCardAction = (a, b) => {
				cardEditorPane.Editing = true;
			};
			// The two view buttons act as a toggle over the image list's four entries.
			// Card-and-columns shows images 1 and 2, and card-only shows 0 and 3, so the active
			// view always uses its selected image.
			viewCardAndColumnsAction = (a, b) => {
				showCardAndColumnsButton.ImageIndex = 1;
				showCardOnlyButton.ImageIndex = 2;
				// Collapsing Panel1 of both split containers hides the tag pane and the name pane,
				// leaving only the card editor.
				splitContainer1.Panel1Collapsed = false;
				splitContainer2.Panel1Collapsed = false;
			};
			viewCardOnlyAction = (a, b) => {
				showCardAndColumnsButton.ImageIndex = 0;
				showCardOnlyButton.ImageIndex = 3;
				splitContainer1.Panel1Collapsed = true;
				splitContainer2.Panel1Collapsed = true;
			};
			viewTableViewAction = (a, b) => {
				// The table editor is modal. After it closes, the tag pane is rebuilt from the
				// model and SelectedTag is written back through its setter.
				var tableEditor = new TableEditor.TableEditor(model);
				tableEditor.ShowDialog();
				tableEditor.Dispose();
				groupPane.ReloadFromModel();
				model.SelectedTag = model.SelectedTag;
			};
			showCardAndColumnsButton.Click += viewCardAndColumnsAction;
			showCardOnlyButton.Click += viewCardOnlyAction;
			addCardButton.Click += newCardAction;
			editButton.Click += editCardAction;
			addGroupButton.Click += newGroupAction;
			// Each change to the search text re-runs the name pane's search with the full text.
			searchTextBox.TextChanged += delegate { namePane.Search(searchTextBox.Text); };
			// The label is recomputed on tag selection, card addition and card change, and the tag
			// or card passed in is ignored.
			model.SelectedTagChanged += (Tag a) => { UpdateStatus(); };
			model.CardAdded += (VCard a) => { UpdateStatus(); };
			model.CardChanged += (VCard a) => { UpdateStatus(); };
			
			this.KeyDown += delegate(object sender, KeyEventArgs e) {
				// With KeyPreview on, Return commits and Escape cancels the card editor's changes
				// whichever child has focus.
				if(e.KeyCode == Keys.Return) cardEditorPane.CommitChanges();
				else if(e.KeyCode == Keys.Escape) cardEditorPane.CancelChanges();
			};
			SetupMenu();
		}
		
		protected override void OnLoad(EventArgs e) {
			// The handler is registered before base OnLoad raises the Load event.
			ThreadExceptionHandler.Register();
			base.OnLoad(e);
			// The model loads on a separate thread so the window can show before loading finishes;
			// Load receives this form. The thread starts from the message loop: under Mono, Invoke
			// from another thread is marshalled only once OnLoad has returned.
			Thread th = new Thread(new ThreadStart(() => model.Load(this)));
			BeginInvoke(new MethodInvoker(th.Start));
			// The window size is set after the load is queued: 716 by 600.
			Size = new Size(716, 600);
		}
		
		private ImageList cardAndColumnsImageList;
		private Button showCardAndColumnsButton;
		private Button showCardOnlyButton;
		
		/// <summary>
		/// Assigned in the constructor before SetupMenu reads them, so each menu item and its
		/// button run the same handler.
		/// </summary>
		private EventHandler newCardAction, newGroupAction, editCardAction, viewCardAndColumnsAction, viewCardOnlyAction, viewTableViewAction;
		private NamePane namePane;
		private CardEditorPane cardEditorPane;
		/// <summary>
		/// Builds five top-level menus whose items reuse the constructor's actions or handlers
		/// exposed by the group and name panes, adding keyboard shortcuts for most of them.
		/// </summary>
		private void SetupMenu() {
			EventHandler showAbout = (object a, EventArgs b) => {
				MessageBox.Show("OSX-y Address Book by Alex Doe");
			};
			menuStrip.Items.AddRange(new ToolStripMenuItem[]{
			                         	new ToolStripMenuItem("&File", null,
			              			     new ToolStripItem[]{
			                                     	new ToolStripMenuItem("New &Card", null, newCardAction) { ShortcutKeys = Keys.N | Keys.Control },
			                                     	new ToolStripMenuItem("New &Tag", null, newGroupAction) { ShortcutKeys = Keys.N | Keys.Control | Keys.Shift },
			                                     	new ToolStripSeparator(),
			                                     	new ToolStripMenuItem("E&xit", null, (a, b) => { System.Windows.Forms.Application.Exit(); }) { ShortcutKeys = Keys.Alt | Keys.F4 }
			                                     }),
			                             	new ToolStripMenuItem("&Edit", null, new ToolStripItem[] {
			                                     	new ToolStripMenuItem("&Delete Tag", null, groupPane.deleteGroup),
			                                     	new ToolStripSeparator(), 
			                                     	new ToolStripMenuItem("&Rename Tag", null, groupPane.renameGroup),
			                                     	new ToolStripMenuItem("&Edit Card", null, editCardAction) { ShortcutKeys = Keys.Control | Keys.L },
			                                     }),
			                             	new ToolStripMenuItem("&View", null, new ToolStripItem[] {
			                                     	new ToolStripMenuItem("&Cards and Columns", null, viewCardAndColumnsAction) { ShortcutKeys = Keys.Control | Keys.D1 },
			                                     	new ToolStripMenuItem("Card &Only", null, viewCardOnlyAction) { ShortcutKeys = Keys.Control | Keys.D2 },
			                                     	new ToolStripMenuItem("&Table View", null, viewTableViewAction) { ShortcutKeys = Keys.Control | Keys.T },
			                                     }),
			                             	new ToolStripMenuItem("&Card", null, new ToolStripItem[] {
			                                     	new ToolStripMenuItem("&Next Card", null, namePane.nextCardAction) { ShortcutKeys = Keys.Control | Keys.Right },
			                                     	new ToolStripMenuItem("&Previous Card", null, namePane.previousCardAction) { ShortcutKeys = Keys.Control | Keys.Left },
			                                     	new ToolStripMenuItem("&Delete Card", null, namePane.deleteCardAction) { ShortcutKeys = Keys.Shift | Keys.Delete },
			                                     	new ToolStripMenuItem("Remove &From Tag", null, namePane.removeFromGroupAction),
			                                     }),
			                             	new ToolStripMenuItem("&Help", null, new ToolStripItem[]{
			                                     	new ToolStripMenuItem("&About Address Book", null, showAbout)
			                             })
			                         });
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Here components holds the image list.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
			// The model is disposed last, after the form and its child controls.
			model.Dispose();
		}
		
		/// <summary>
		/// Creates and lays out every control; bodyPanel and resizeButton come from the OSXyForm
		/// base and receive the button panel, main panel and menu strip.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.mainPanel = new System.Windows.Forms.Panel();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.addGroupButton = new System.Windows.Forms.Button();
			this.groupPane = new GroupPane();
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.addCardButton = new System.Windows.Forms.Button();
			this.namePane = new NamePane();
			this.cardEditorPane = new AddressBook.CardEditor.CardEditorPane();
			this.editButton = new System.Windows.Forms.Button();
			this.statusBar = new System.Windows.Forms.Label();
			this.buttonPanel = new System.Windows.Forms.Panel();
			this.showCardOnlyButton = new System.Windows.Forms.Button();
			this.cardAndColumnsImageList = new System.Windows.Forms.ImageList(this.components);
			this.showCardAndColumnsButton = new System.Windows.Forms.Button();
			this.searchTextBox = new System.Windows.Forms.TextBox();
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.bodyPanel.SuspendLayout();
			this.mainPanel.SuspendLayout();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.buttonPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// resizeButton
			// 
			this.resizeButton.FlatAppearance.BorderSize = 0;
			this.resizeButton.Location = new System.Drawing.Point(690, 540);
			// 
			// bodyPanel
			// 
			this.bodyPanel.Controls.Add(this.buttonPanel);
			this.bodyPanel.Controls.Add(this.mainPanel);
			this.bodyPanel.Controls.Add(this.menuStrip);
			this.bodyPanel.Size = new System.Drawing.Size(707, 530);
			// 
			// mainPanel
			// 
			this.mainPanel.Controls.Add(this.splitContainer1);
			this.mainPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mainPanel.BackColor = System.Drawing.Color.Transparent;
			this.mainPanel.Location = new System.Drawing.Point(0, 55);
			this.mainPanel.Name = "mainPanel";
			this.mainPanel.Size = new System.Drawing.Size(704, 475);
			this.mainPanel.TabIndex = 0;
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.addGroupButton);
			this.splitContainer1.Panel1.Controls.Add(this.groupPane);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
			this.splitContainer1.Size = new System.Drawing.Size(704, 475);
			this.splitContainer1.SplitterDistance = 141;
			this.splitContainer1.SplitterWidth = 5;
			this.splitContainer1.TabIndex = 1;
			this.splitContainer1.Text = "splitContainer1";
			// 
			// addGroupButton
			// 
			this.addGroupButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.addGroupButton.Location = new System.Drawing.Point(5, 445);
			this.addGroupButton.Name = "addGroupButton";
			this.addGroupButton.Size = new System.Drawing.Size(30, 25);
			this.addGroupButton.TabIndex = 1;
			this.addGroupButton.Text = "+";
			// 
			// groupPane
			// 
			this.groupPane.AllowDrop = true;
			this.groupPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.groupPane.BackColor = System.Drawing.Color.White;
			this.groupPane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.groupPane.HeaderName = "Tag";
			this.groupPane.Location = new System.Drawing.Point(5, 0);
			this.groupPane.Name = "groupPane";
			this.groupPane.Size = new System.Drawing.Size(134, 439);
			this.groupPane.TabIndex = 0;
			// 
			// splitContainer2
			// 
			this.splitContainer2.BackColor = System.Drawing.Color.Transparent;
			this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer2.Location = new System.Drawing.Point(0, 0);
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.BackColor = System.Drawing.Color.Transparent;
			this.splitContainer2.Panel1.Controls.Add(this.addCardButton);
			this.splitContainer2.Panel1.Controls.Add(this.namePane);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.Controls.Add(this.cardEditorPane);
			this.splitContainer2.Panel2.Controls.Add(this.editButton);
			this.splitContainer2.Panel2.Controls.Add(this.statusBar);
			this.splitContainer2.Size = new System.Drawing.Size(558, 475);
			this.splitContainer2.SplitterDistance = 145;
			this.splitContainer2.SplitterWidth = 5;
			this.splitContainer2.TabIndex = 0;
			this.splitContainer2.Text = "splitContainer2";
			// 
			// addCardButton
			// 
			this.addCardButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.addCardButton.Location = new System.Drawing.Point(5, 445);
			this.addCardButton.Name = "addCardButton";
			this.addCardButton.Size = new System.Drawing.Size(30, 25);
			this.addCardButton.TabIndex = 2;
			this.addCardButton.Text = "+";
			// 
			// namePane
			// 
			this.namePane.AllowDrop = true;
			this.namePane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.namePane.BackColor = System.Drawing.Color.White;
			this.namePane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.namePane.HeaderName = "Name";
			this.namePane.Location = new System.Drawing.Point(5, 0);
			this.namePane.Name = "namePane";
			this.namePane.Size = new System.Drawing.Size(139, 439);
			this.namePane.TabIndex = 0;
			// 
			// cardEditorPane
			// 
			this.cardEditorPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.cardEditorPane.BackColor = System.Drawing.Color.White;
			this.cardEditorPane.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.cardEditorPane.Location = new System.Drawing.Point(0, 0);
			this.cardEditorPane.Name = "cardEditorPane";
			this.cardEditorPane.Size = new System.Drawing.Size(408, 439);
			this.cardEditorPane.TabIndex = 5;
			// 
			// editButton
			// 
			this.editButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
			this.editButton.Location = new System.Drawing.Point(5, 445);
			this.editButton.Name = "editButton";
			this.editButton.Size = new System.Drawing.Size(51, 25);
			this.editButton.TabIndex = 3;
			this.editButton.Text = "Edit";
			// 
			// statusBar
			// 
			this.statusBar.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.statusBar.Location = new System.Drawing.Point(4, 442);
			this.statusBar.Name = "statusBar";
			this.statusBar.Size = new System.Drawing.Size(401, 28);
			this.statusBar.TabIndex = 4;
			this.statusBar.Text = "0 Cards";
			this.statusBar.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// buttonPanel
			// 
			this.buttonPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPanel.BackColor = System.Drawing.Color.Transparent;
			this.buttonPanel.Controls.Add(this.showCardOnlyButton);
			this.buttonPanel.Controls.Add(this.showCardAndColumnsButton);
			this.buttonPanel.Controls.Add(this.searchTextBox);
			this.buttonPanel.Location = new System.Drawing.Point(0, 20);
			this.buttonPanel.Name = "buttonPanel";
			this.buttonPanel.Size = new System.Drawing.Size(707, 30);
			this.buttonPanel.TabIndex = 1;
		
			// 
			// showCardOnlyButton
			// 
			this.showCardOnlyButton.AutoSize = true;
			this.showCardOnlyButton.FlatAppearance.BorderSize = 0;
			this.showCardOnlyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.showCardOnlyButton.ImageIndex = 2;
			this.showCardOnlyButton.ImageList = this.cardAndColumnsImageList;
			this.showCardOnlyButton.Location = new System.Drawing.Point(34, 0);
			this.showCardOnlyButton.Margin = new System.Windows.Forms.Padding(0);
			this.showCardOnlyButton.Name = "showCardOnlyButton";
			this.showCardOnlyButton.Size = new System.Drawing.Size(41, 32);
			this.showCardOnlyButton.TabIndex = 9;
			// 
			// cardAndColumnsImageList
			// 
			this.cardAndColumnsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("cardAndColumnsImageList.ImageStream")));
			this.cardAndColumnsImageList.Images.SetKeyName(0, "card_and_columns.png");
			this.cardAndColumnsImageList.Images.SetKeyName(1, "card_and_columns_selected.png");
			this.cardAndColumnsImageList.Images.SetKeyName(2, "card_only.png");
			this.cardAndColumnsImageList.Images.SetKeyName(3, "card_only_selected.png");
			// 
			// showCardAndColumnsButton
			// 
			this.showCardAndColumnsButton.AutoSize = true;
			this.showCardAndColumnsButton.FlatAppearance.BorderSize = 0;
			this.showCardAndColumnsButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.showCardAndColumnsButton.ImageIndex = 1;
			this.showCardAndColumnsButton.ImageList = this.cardAndColumnsImageList;
			this.showCardAndColumnsButton.Location = new System.Drawing.Point(-2, 0);
			this.showCardAndColumnsButton.Margin = new System.Windows.Forms.Padding(0);
			this.showCardAndColumnsButton.Name = "showCardAndColumnsButton";
			this.showCardAndColumnsButton.Size = new System.Drawing.Size(41, 32);
			this.showCardAndColumnsButton.TabIndex = 8;
			// 
			// searchTextBox
			// 
			this.searchTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.searchTextBox.Location = new System.Drawing.Point(527, 3);
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.Size = new System.Drawing.Size(177, 20);
			this.searchTextBox.TabIndex = 3;
			// 
			// menuStrip
			// 
			this.menuStrip.BackColor = System.Drawing.Color.Transparent;
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Padding = new System.Windows.Forms.Padding(7, 2, 0, 2);
			this.menuStrip.Size = new System.Drawing.Size(707, 24);
			this.menuStrip.TabIndex = 2;
			this.menuStrip.Text = "menuStrip1";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.DarkGray;
			this.BackgroundImage = global::AddressBook.Properties.Resources.brushed_metal;
			this.ClientSize = new System.Drawing.Size(716, 564);
			this.DoubleBuffered = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.Text = "Address Book";
			
			this.bodyPanel.ResumeLayout(false);
			this.bodyPanel.PerformLayout();
			this.mainPanel.ResumeLayout(false);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.buttonPanel.ResumeLayout(false);
			this.buttonPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
