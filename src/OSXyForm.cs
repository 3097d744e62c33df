using System;
using System.Drawing;
using System.Windows.Forms;

namespace AddressBook
{
    /// <summary>
    /// A window without the system frame: derived forms put their content in bodyPanel, the
    /// registered background controls move the window and resizeButton resizes it.
    /// </summary>
    public class OSXyForm : Form
    {
        protected Panel bodyPanel;
        protected Button resizeButton;
        private Point pressedAt;
        private Point startLocation;
        private Size startSize;

        public OSXyForm()
        {
            bodyPanel = new Panel();
            bodyPanel.BackColor = Color.Transparent;
            bodyPanel.Location = new Point(4, 4);
            bodyPanel.Name = "bodyPanel";
            resizeButton = new Button();
            resizeButton.FlatStyle = FlatStyle.Flat;
            resizeButton.Image = Properties.Resources.resize_button;
            resizeButton.Size = new Size(16, 16);
            resizeButton.Cursor = Cursors.SizeNWSE;
            resizeButton.Name = "resizeButton";
            resizeButton.MouseDown += Pressed;
            resizeButton.MouseMove += delegate(object sender, MouseEventArgs e)
            {
                if (e.Button == MouseButtons.Left) Size = startSize + Moved;
            };
            FormBorderStyle = FormBorderStyle.None;
            Controls.Add(bodyPanel);
            Controls.Add(resizeButton);
            RegisterDraggableBackground(new Control[] { this, bodyPanel });
        }

        /// <summary>
        /// The derived InitializeComponent has placed both parts by now, so they are anchored from
        /// where they stand.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            bodyPanel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            resizeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            base.OnLoad(e);
        }

        /// <summary>
        /// Dragging any of these controls moves the window.
        /// </summary>
        public void RegisterDraggableBackground(Control[] controls)
        {
            foreach (Control control in controls)
            {
                control.MouseDown += Pressed;
                control.MouseMove += delegate(object sender, MouseEventArgs e)
                {
                    if (e.Button == MouseButtons.Left) Location = startLocation + Moved;
                };
            }
        }

        private void Pressed(object sender, MouseEventArgs e)
        {
            pressedAt = MousePosition;
            startLocation = Location;
            startSize = Size;
        }

        private Size Moved
        {
            get { return new Size(MousePosition.X - pressedAt.X, MousePosition.Y - pressedAt.Y); }
        }
    }
}
