using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AddressBook.Models;
using AddressBook.PictureEditor;
 
namespace AddressBook.CardEditor
{
    /// <summary>
    /// Shows the model's selected card, a row for each template field under its photo. In edit
    /// mode the fields and the photo can be changed; CommitChanges saves them, CancelChanges drops
    /// them.
    /// </summary>
    public class CardEditorPane : Panel
    {
        private Model model;
        private Template template;
        private VCard card;
        private bool editing;
        private readonly PictureBox photoBox = new PictureBox();
        private readonly List<IMappableControl> fields = new List<IMappableControl>();
 
        public void Init(Model model, Template template)
        {
            this.model = model;
            this.template = template;
            AutoScroll = true;
            photoBox.Bounds = new Rectangle(Styles.Spacing, Styles.Spacing, 64, 64);
            photoBox.SizeMode = PictureBoxSizeMode.Zoom;
            photoBox.BorderStyle = BorderStyle.FixedSingle;
            photoBox.Click += delegate { if (editing && card != null) EditPhoto(); };
            Controls.Add(photoBox);
            int y = photoBox.Bottom + Styles.Spacing;
            for (int i = 0; i < template.Fields.Count; i++)
            {
                Label label = new Label();
                label.Text = template.Labels[i];
                label.Font = Styles.BoldFont;
                label.TextAlign = ContentAlignment.MiddleRight;
                label.Bounds = new Rectangle(Styles.Spacing, y, 80, 20);
                Control control = template.Fields[i].FieldType == typeof(Address)
                    ? (Control)new AddressBox() : new FieldTextBox(template.Fields[i].FieldType);
                control.Bounds = new Rectangle(label.Right + Styles.Spacing, y,
                    ClientSize.Width - label.Right - 4 * Styles.Spacing - SystemInformation.VerticalScrollBarWidth, control.Height);
                control.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                Controls.Add(label);
                Controls.Add(control);
                y = control.Bottom + Styles.Spacing;
                IMappableControl field = (IMappableControl)control;
                field.Activated += delegate(bool active) { if (active) ScrollControlIntoView(control); };
                fields.Add(field);
            }
            model.SelectedCardChanged += ShowCard;
            model.CardChanged += delegate(VCard changed) { if (changed == card && !editing) ShowCard(changed); };
            ShowCard(null);
        }
 
        /// <summary>
        /// Edit mode makes the fields writable and puts the focus in the first one.
        /// </summary>
        public bool Editing
        {
            get { return editing; }
            set
            {
                editing = value;
                SetReadOnly(this, !value);
                if (value) fields[0].SetFocused(true);
            }
        }
 
        private void SetReadOnly(Control parent, bool readOnly)
        {
            foreach (Control control in parent.Controls)
            {
                TextBox box = control as TextBox;
                if (box != null)
                {
                    box.ReadOnly = readOnly;
                    box.BackColor = Color.White;
                }
                else SetReadOnly(control, readOnly);
            }
        }
 
        /// <summary>
        /// Shows the card, loaded once, or empty fields when there is none; edit mode ends.
        /// </summary>
        private void ShowCard(VCard card)
        {
            this.card = card;
            if (card != null && !card.IsLoaded) card.Load();
            for (int i = 0; i < fields.Count; i++)
            {
                fields[i].Value = card == null ? null : card.GetValue(template.Fields[i]);
            }
            photoBox.Image = card == null ? null : card.Photo;
            Editing = false;
        }
 
        /// <summary>
        /// Sets the fields that changed on the card and saves it through the model.
        /// </summary>
        public void CommitChanges()
        {
            if (!editing) return;
            Editing = false;
            if (card == null) return;
            for (int i = 0; i < fields.Count; i++)
            {
                object value = fields[i].Value;
                if (Convert.ToString(value) != Convert.ToString(card.GetValue(template.Fields[i])))
                {
                    card.SetValue(template.Fields[i], value);
                }
            }
            model.Save(card);
        }
 
        public void CancelChanges()
        {
            if (editing) ShowCard(card);
        }
 
        /// <summary>
        /// A new card is saved first, so that it joins the model before its file exists.
        /// </summary>
        private void EditPhoto()
        {
            using (PictureEditorForm form = new PictureEditorForm())
            {
                form.Image = card.Photo;
                if (form.ShowDialog() != DialogResult.OK) return;
                Image image = form.Image;
                if (image == null) return;
                if (card.IsNew) model.Save(card);
                card.Photo = image;
                model.Save(card);
                photoBox.Image = image;
            }
        }
    }
}
