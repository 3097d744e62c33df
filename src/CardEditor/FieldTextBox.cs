using System;
using System.Windows.Forms;
using AddressBook.Models;
 
namespace AddressBook.CardEditor
{
    /// <summary>
    /// Edits a string, BirthDate or StringList field as text.
    /// </summary>
    public class FieldTextBox : TextBox, IMappableControl
    {
        public event Activated Activated;
        private readonly Type fieldType;
 
        public FieldTextBox(Type fieldType)
        {
            this.fieldType = fieldType;
            Font = Styles.NormalFont;
            Enter += delegate { if (Activated != null) Activated(true); };
            Leave += delegate { if (Activated != null) Activated(false); };
        }
 
        /// <summary>
        /// Empty text is no value; a birthday must be a date BirthDate.Parse reads.
        /// </summary>
        public object Value
        {
            get
            {
                if (fieldType == typeof(StringList)) return StringList.Parse(Text);
                if (Text.Length == 0) return null;
                if (fieldType == typeof(BirthDate)) return BirthDate.Parse(Text);
                return Text;
            }
            set { Text = Convert.ToString(value); }
        }
 
        public void SetFocused(bool focused)
        {
            if (focused) Focus();
        }
    }
}
