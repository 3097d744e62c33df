/*
 * Edits the five visible parts of an Address in a stack of label and text box rows, and reports
 * focus through Activated. Value's setter keeps the whole Address so the getter can rebuild it
 * with the two parts that have no box; SetFocused puts the cursor in the street box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AddressBook.Models;
 
namespace AddressBook.CardEditor
{
    /// <summary>
    /// Edits an Address, a labelled line for each part.
    /// </summary>
    public class AddressBox : UserControl, IMappableControl
    {
        public event Activated Activated;
        private readonly TextBox[] parts = new TextBox[5];
        /// <summary>
        /// Starts as NullAddress rather than null, so Value's getter can read the hidden parts
        /// before any value has been set.
        /// </summary>
        private Address address = Address.NullAddress;
 
        public AddressBox()
        {
            // The order of these names must match the order of parts in Value's getter and setter:
            // index 0 is street through index 4, country.
            string[] names = { "street", "city", "state", "zip", "country" };
            // Each row takes 22 pixels, a 20-pixel box plus a 2-pixel gap, so five rows make the
            // control 110 pixels tall.
            Size = new Size(200, parts.Length * 22);
            for (int i = 0; i < parts.Length; i++)
            {
                Label label = new Label();
                label.Text = names[i];
                label.Font = Styles.NormalFont;
                label.Bounds = new Rectangle(0, i * 22, 50, 20);
                parts[i] = new TextBox();
                parts[i].Font = Styles.NormalFont;
                // The box starts to the right of the 50-pixel label plus Styles.Spacing and fills
                // the rest of the 200-pixel width; the right anchor then stretches it with the
                // control.
                parts[i].Bounds = new Rectangle(50 + Styles.Spacing, i * 22, Width - 50 - Styles.Spacing, 20);
                parts[i].Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                Controls.Add(label);
                Controls.Add(parts[i]);
            }
            // Enter and Leave fire for the user control as a whole.
            Enter += delegate { if (Activated != null) Activated(true); };
            Leave += delegate { if (Activated != null) Activated(false); };
        }
 
        /// <summary>
        /// The post office box and extended address are not shown and are kept as they were.
        /// </summary>
        public object Value
        {
            get
            {
                return new Address(address.PostOfficeAddress, address.ExtendedAddress, parts[0].Text,
                    parts[1].Text, parts[2].Text, parts[3].Text, parts[4].Text);
            }
            set
            {
                // Anything that is not an Address, null included, shows the parts of NullAddress.
                address = value as Address ?? Address.NullAddress;
                string[] values = { address.Street, address.City, address.State, address.Zip, address.Country };
                for (int i = 0; i < parts.Length; i++) parts[i].Text = values[i];
            }
        }
 
        public void SetFocused(bool focused)
        {
            if (focused) parts[0].Focus();
        }
    }
}
