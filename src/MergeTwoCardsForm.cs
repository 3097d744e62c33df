/*
 * Lets the user review and settle a Merge before its result is built. The constructor stacks one
 * Row for each field of merge.Fields in a scrolling top-down panel above OK and Cancel. Each Row
 * shows the field's status as a coloured circle, its label, and the left and right values as radio
 * buttons. Picking a side of a conflict calls merge.Choose at once, so the Merge is changed
 * whichever button then closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AddressBook.CardEditor;
using AddressBook.Models;

namespace AddressBook
{
    /// <summary>
    /// Shows two cards side by side, a row for each field with its merge status; a conflict row
    /// lets the user pick the side that the merged card keeps.
    /// </summary>
    public class MergeTwoCardsForm : Form
    {
        public MergeTwoCardsForm(Merge merge)
        {
            FlowLayoutPanel rows = new FlowLayoutPanel();
            rows.Dock = DockStyle.Fill;
            rows.FlowDirection = FlowDirection.TopDown;
            rows.WrapContents = false;
            rows.AutoScroll = true;
            // Fields lists only fields that at least one card holds, so every row has a status.
            foreach (FieldDef field in merge.Fields) rows.Controls.Add(new Row(merge, field));
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(400, 4);
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(481, 4);
            Panel buttonPanel = new Panel();
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 32;
            buttonPanel.Controls.Add(okButton);
            buttonPanel.Controls.Add(cancelButton);
            // The fill panel is added before the bottom-docked panel. The later control docks
            // first, so the buttons take the bottom strip and the rows fill what is left.
            Controls.Add(rows);
            Controls.Add(buttonPanel);
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = "Merge Cards";
            Font = Styles.NormalFont;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(560, 400);
        }

        /// <summary>
        /// Green means both cards agree, yellow means the left is kept, and gray means the right is
        /// kept. Every other status, such as CONFLICT, shows red.
        /// </summary>
        private static Image StatusImage(MergeStatus status)
        {
            switch (status)
            {
                case MergeStatus.SAME: return Properties.Resources.green_circle;
                case MergeStatus.LEFT: return Properties.Resources.yellow_circle;
                case MergeStatus.RIGHT: return Properties.Resources.gray_circle;
                default: return Properties.Resources.red_circle;
            }
        }

        /// <summary>
        /// Photos come as byte arrays and show as a placeholder. Addresses are flattened to one
        /// line, and an empty address shows as nothing.
        /// </summary>
        private static string Display(object value)
        {
            if (value is byte[]) return "(photo)";
            Address address = value as Address;
            if (address == null) return Convert.ToString(value);
            return address.IsEmpty() ? "" : address.Format().Replace("\n", " ");
        }

        /// <summary>
        /// One field: its status image, its label and both values; only a conflict can be changed.
        /// </summary>
        private class Row : Panel
        {
            public event StatusChangeHandler StatusChanged;

            public Row(Merge merge, FieldDef field)
            {
                Size = new Size(520, 22);
                PictureBox statusBox = new PictureBox();
                statusBox.Bounds = new Rectangle(2, 3, 16, 16);
                statusBox.Image = StatusImage(merge.Status(field));
                StatusChanged += delegate(MergeStatus status) { statusBox.Image = StatusImage(status); };
                // A field that is not in the default template falls back to its own Name.
                int index = Template.DefaultTemplate.Fields.IndexOf(field);
                Label label = new Label();
                label.Text = index >= 0 ? Template.DefaultTemplate.Labels[index] : field.Name;
                label.Bounds = new Rectangle(22, 3, 80, 18);
                // Read once: only rows that start as conflicts get enabled buttons. A chosen side
                // can still be switched, but SAME, LEFT and RIGHT rows stay fixed.
                bool conflict = merge.Status(field) == MergeStatus.CONFLICT;
                // Both buttons sit in the same Row panel, so they form one radio group per field.
                RadioButton left = Side(merge, field, MergeStatus.LEFT, merge.Left(field), 104, conflict);
                RadioButton right = Side(merge, field, MergeStatus.RIGHT, merge.Right(field), 312, conflict);
                Controls.AddRange(new Control[] { statusBox, label, left, right });
            }

            private RadioButton Side(Merge merge, FieldDef field, MergeStatus side, object value, int x, bool enabled)
            {
                RadioButton button = new RadioButton();
                button.Text = Display(value);
                button.Bounds = new Rectangle(x, 0, 204, 22);
                button.Enabled = enabled;
                // Checks the right button only when the status is RIGHT, and the left one
                // otherwise. For a conflict the left starts checked, but the handler is not
                // attached yet, so the status stays CONFLICT, which Result treats like LEFT.
                button.Checked = (merge.Status(field) == MergeStatus.RIGHT) == (side == MergeStatus.RIGHT);
                button.CheckedChanged += delegate
                {
                    // CheckedChanged fires both for the button losing its check and for the one
                    // gaining it; only the newly checked, enabled button records the choice.
                    if (!button.Checked || !enabled) return;
                    merge.Choose(field, side);
                    if (StatusChanged != null) StatusChanged(side);
                };
                return button;
            }
        }
    }
}
