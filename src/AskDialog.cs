/*
 * Shows a small modal window with a question label, a text box and OK and Cancel buttons, and
 * hands back the trimmed answer. Callers go through the static Ask method: the private constructor
 * lays out the controls, and Ask shows the dialog, reads the text box and disposes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AddressBook
{
    /// <summary>
    /// Asks for one line of text.
    /// </summary>
    public class AskDialog : Form
    {
        private readonly TextBox answer = new TextBox();

        /// <summary>
        /// Private, so Ask is the only way to show the dialog and it always disposes it.
        /// </summary>
        private AskDialog(string title, string question)
        {
            Label label = new Label();
            label.Text = question;
            label.Location = new Point(8, 8);
            label.Size = new Size(284, 20);
            answer.Location = new Point(8, 32);
            answer.Width = 284;
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.Location = new Point(136, 64);
            Button cancelButton = new Button();
            cancelButton.Text = "Cancel";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Location = new Point(217, 64);
            Controls.AddRange(new Control[] { label, answer, okButton, cancelButton });
            // Enter presses OK and Escape presses Cancel, and each button's DialogResult closes
            // the form with that result, so no click handlers are needed.
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 96);
        }

        /// <summary>
        /// The typed text, or null when the dialog is cancelled or the text is empty.
        /// </summary>
        public static string Ask(string title, string question)
        {
            using (AskDialog dialog = new AskDialog(title, question))
            {
                // The text is trimmed, so an answer of only spaces counts as empty; for example "
                // Bob " becomes "Bob". It is read before the using block disposes the form.
                string text = dialog.ShowDialog() == DialogResult.OK ? dialog.answer.Text.Trim() : "";
                return text.Length > 0 ? text : null;
            }
        }
    }
}
