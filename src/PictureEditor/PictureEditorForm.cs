/*
 * Wraps the cropping Canvas in a dialog: the track bar sets the zoom percent, Choose loads a
 * picture from a file, and Set closes with OK, after which Image returns the cropped 128-pixel
 * square.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AddressBook.Properties;

namespace AddressBook.PictureEditor
{
	public class PictureEditorForm : OSXyForm {
		private Panel panel1;
		private Button cancelButton;
		private TrackBar trackBar1;
		private Button okButton;
		private Button chooseButton;
		private Canvas canvas;
		private PictureBox bigPictureBox;
		private PictureBox pictureBox1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public PictureEditorForm() {
			InitializeComponent();
			this.AcceptButton = okButton;
			this.CancelButton = cancelButton;
		}

		void OnScaleChanged(object sender, EventArgs e) {
			// The track bar's minimum of 1 keeps the value away from zero, which ImageScale
			// rejects.
			canvas.ImageScale = trackBar1.Value;
		}

		public Image Image {
			get { return canvas.Image;	}
			set { canvas.Image = value;		}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.panel1 = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.bigPictureBox = new System.Windows.Forms.PictureBox();
			this.cancelButton = new System.Windows.Forms.Button();
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.okButton = new System.Windows.Forms.Button();
			this.chooseButton = new System.Windows.Forms.Button();
			this.canvas = new AddressBook.PictureEditor.Canvas();
			this.bodyPanel.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.bigPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.SuspendLayout();
			this.resizeButton.FlatAppearance.BorderSize = 0;
			this.resizeButton.Location = new System.Drawing.Point(290, 373);
			// 
			// bodyPanel
			// 
			this.bodyPanel.Controls.Add(this.panel1);
			this.bodyPanel.Controls.Add(this.canvas);
			this.bodyPanel.Size = new System.Drawing.Size(298, 366);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Controls.Add(this.bigPictureBox);
			this.panel1.Controls.Add(this.cancelButton);
			this.panel1.Controls.Add(this.trackBar1);
			this.panel1.Controls.Add(this.okButton);
			this.panel1.Controls.Add(this.chooseButton);
			this.panel1.Location = new System.Drawing.Point(0, 266);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(298, 100);
			this.panel1.TabIndex = 7;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = AddressBook.Properties.Resources.zoom_person;
			this.pictureBox1.Location = new System.Drawing.Point(6, 13);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(10, 8);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			// 
			// bigPictureBox
			// 
			this.bigPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.bigPictureBox.AutoSize = true;
			this.bigPictureBox.Image = AddressBook.Properties.Resources.zoom_person;
			this.bigPictureBox.Location = new System.Drawing.Point(277, 11);
			this.bigPictureBox.Name = "bigPictureBox";
			this.bigPictureBox.Size = new System.Drawing.Size(16, 13);
			this.bigPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.bigPictureBox.TabIndex = 5;
			this.bigPictureBox.TabStop = false;
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(181, 69);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(52, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = "Cancel";
			// 
			// trackBar1
			// 
			this.trackBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.trackBar1.BackColor = System.Drawing.SystemColors.ControlDark;
			this.trackBar1.LargeChange = 4;
			this.trackBar1.Location = new System.Drawing.Point(23, 8);
			this.trackBar1.Maximum = 200;
			this.trackBar1.Minimum = 1;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.Size = new System.Drawing.Size(259, 45);
			this.trackBar1.TabIndex = 1;
			this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBar1.Value = 100;
			this.trackBar1.ValueChanged += new System.EventHandler(this.OnScaleChanged);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(239, 69);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(51, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = "Set";
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// chooseButton
			// 
			this.chooseButton.Location = new System.Drawing.Point(3, 69);
			this.chooseButton.Name = "chooseButton";
			this.chooseButton.Size = new System.Drawing.Size(75, 23);
			this.chooseButton.TabIndex = 2;
			this.chooseButton.Text = "Choose...";
			this.chooseButton.Click += new System.EventHandler(this.chooseButton_Click);
			// 
			// canvas
			// 
			this.canvas.AllowDrop = true;
			this.canvas.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.canvas.Image = null;
			this.canvas.ImageScale = 100;
			this.canvas.Location = new System.Drawing.Point(2, 0);
			this.canvas.Name = "canvas";
			this.canvas.Size = new System.Drawing.Size(294, 268);
			this.canvas.TabIndex = 6;
			// 
			// PictureEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 14F);
			this.ClientSize = new System.Drawing.Size(309, 397);
			this.Name = "PictureEditor";
			this.ShowInTaskbar = false;
			this.Text = "Picture Editor";
			this.bodyPanel.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.bigPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void chooseButton_Click(object sender, EventArgs e) {
			using (var dialog = new OpenFileDialog()) {
				dialog.Filter = "Images|*.jpg;*.gif;*.bmp;*.png";
				// Assigning Image resets the canvas offset and zoom.
				if (dialog.ShowDialog() == DialogResult.OK) Image = Image.FromFile(dialog.FileName);
			}
		}

		private void okButton_Click(object sender, EventArgs e) {
			// Setting DialogResult closes the modal dialog with OK; Enter triggers it too, as this
			// is the accept button.
			DialogResult = DialogResult.OK;
		}
	}
}
