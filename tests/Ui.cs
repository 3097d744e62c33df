/*
 * Harness for the window tests: each instance owns a unique temporary folder, writes fixture cards
 * into it, opens a Model and MainForm on it as Program.Main does and deletes it on Dispose. Get
 * and Call reach private fields and methods by reflection, walking up the base types. OnModal,
 * Answer and Confirm queue a callback on a Windows Forms timer that acts on the next modal window.
 * A failing callback's exception is kept in a static field and rethrown by Dispose, so test
 * parallelization is turned off for the assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AddressBook.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AddressBook.Tests
{
    /// <summary>
    /// Opens a data folder as Program.Main does and reaches into the window as a user would.
    /// </summary>
    public class Ui : IDisposable
    {
        /// <summary>
        /// Unique per instance, so tests never share files.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "ab-" + Guid.NewGuid());
        public Model Model;
        public MainForm Form;

        /// <summary>
        /// Each argument becomes one .vcf file through Write.
        /// </summary>
        public Ui(params string[] cards)
        {
            Directory.CreateDirectory(Folder);
            foreach (string card in cards) Write(card);
        }

        /// <summary>
        /// "First Last|FIELD:value|..." becomes First Last.vcf.
        /// </summary>
        public string Write(string card)
        {
            // The first part must hold at least two words split on a space: "Ann Lee" gives
            // "N:Lee;Ann;;;" and "FN:Ann Lee", and every later part is copied as its own line.
            string[] parts = card.Split('|');
            string[] name = parts[0].Split(' ');
            string text = "BEGIN:VCARD\nN:" + name[1] + ";" + name[0] + ";;;\nFN:" + parts[0] + "\n";
            for (int i = 1; i < parts.Length; i++) text += parts[i] + "\n";
            string path = Path.Combine(Folder, parts[0] + ".vcf");
            File.WriteAllText(path, text + "END:VCARD\n");
            return path;
        }

        public Ui Open()
        {
            // Open may run again after the form is disposed; it builds a new Model and form on the
            // same folder.
            Model = new Model(new FileSourceFactory(Folder));
            Form = new MainForm(Model);
            Form.Show();
            // The window loads the cards on a thread of its own, as the program starts it.
            for (int i = 0; i < 500 && (i < 20 || Model.AllCards().Count < Files().Length); i++)
            {
                // The loop pumps messages for at least 20 passes, about 200 ms, then until the
                // model holds as many cards as there are files, giving up after 500 passes, about
                // five seconds.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return this;
        }

        public string[] Files()
        {
            // Only top-level .vcf names, sorted, so the cache subfolder never counts.
            string[] files = Directory.GetFiles(Folder, "*.vcf");
            for (int i = 0; i < files.Length; i++) files[i] = Path.GetFileName(files[i]);
            Array.Sort(files);
            return files;
        }

        public string Text(string file)
        {
            return File.ReadAllText(Path.Combine(Folder, file));
        }

        public T Get<T>(string field)
        {
            return Get<T>(Form, field);
        }

        public static T Get<T>(object owner, string field)
        {
            // Private fields of a base class are not found from a derived type, so the search
            // climbs the base types; none found throws MissingFieldException.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null) return (T)info.GetValue(owner);
            }
            throw new MissingFieldException(field);
        }

        public static object Call(object owner, string method, params object[] args)
        {
            // Same climb for methods; a name with overloads at one level makes GetMethod throw
            // AmbiguousMatchException.
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (info != null) return info.Invoke(owner, args);
            }
            throw new MissingMethodException(method);
        }

        public GroupPane Tags { get { return Get<GroupPane>("groupPane"); } }
        public NamePane Names { get { return Get<NamePane>("namePane"); } }
        public CardEditor.CardEditorPane Pane { get { return Get<CardEditor.CardEditorPane>("cardEditorPane"); } }
        public string Status { get { return Get<Label>("statusBar").Text; } }

        /// <summary>
        /// Sorted copies, so assertions do not depend on the list's display order.
        /// </summary>
        public static string[] Items(ListPane pane)
        {
            string[] items = new string[pane.ListView.Items.Count];
            for (int i = 0; i < items.Length; i++) items[i] = pane.ListView.Items[i].Text;
            Array.Sort(items);
            return items;
        }

        public void SelectTag(string name)
        {
            // Only adds to the selection; an unknown name changes nothing.
            foreach (ListViewItem item in Tags.ListView.Items) if (item.Text == name) item.Selected = true;
        }

        public void SelectNames(params string[] names)
        {
            // Every row is set, so rows not named lose their selection.
            foreach (ListViewItem item in Names.ListView.Items) item.Selected = Array.IndexOf(names, item.Text) >= 0;
        }

        /// <summary>
        /// Clicks an item of the window's menu, such as "&File", "New &Card".
        /// </summary>
        public void Menu(string top, string item)
        {
            // Texts match exactly, ampersands included; an unmatched name does nothing.
            foreach (ToolStripMenuItem menu in Get<MenuStrip>("menuStrip").Items)
            {
                if (menu.Text != top) continue;
                foreach (ToolStripItem entry in menu.DropDownItems) if (entry.Text == item) entry.PerformClick();
            }
        }

        /// <summary>
        /// Presses a key as it reaches the window: menu shortcuts first, then the form's KeyDown.
        /// </summary>
        public void Key(Keys key)
        {
            // 0x100 is the Win32 WM_KEYDOWN message, carrying only the key code, while the
            // modifiers travel in the keyData argument; OnKeyDown runs only when no shortcut took
            // the key.
            object[] args = { Message.Create(Form.Handle, 0x100, (IntPtr)(key & Keys.KeyCode), IntPtr.Zero), key };
            if (!(bool)Call(Form, "ProcessCmdKey", args)) Call(Form, "OnKeyDown", new KeyEventArgs(key));
        }

        /// <summary>
        /// Acts on the next modal window once it shows.
        /// </summary>
        public static void OnModal(Action<Form> act)
        {
            // A Windows Forms timer ticks on the UI thread, so it also fires inside a modal
            // dialog's message loop and acts on the first modal form it finds.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (!form.Modal) continue;
                    // Disposed before acting, so the callback runs once.
                    timer.Dispose();
                    try
                    {
                        act(form);
                    }
                    catch (Exception e)
                    {
                        // The exception is kept for Dispose, and closing the form lets ShowDialog
                        // return instead of leaving the test blocked.
                        failure = e;
                        form.Close();
                    }
                    return;
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Types the answer into AskDialog and presses OK, or Cancel when it is null.
        /// </summary>
        private static Exception failure;

        public static void Answer(string text)
        {
            OnModal(form =>
            {
                // A null answer presses Cancel and types nothing.
                if (text == null)
                {
                    ((Button)form.CancelButton).PerformClick();
                    return;
                }
                // Only text boxes among the form's direct controls receive the answer.
                foreach (Control control in form.Controls) if (control is TextBox) control.Text = text;
                ((Button)form.AcceptButton).PerformClick();
            });
        }

        public static void Confirm()
        {
            // Setting DialogResult on a modal form closes it with that result.
            OnModal(form => form.DialogResult = DialogResult.Yes);
        }

        public void Dispose()
        {
            // The form is disposed before its folder is deleted.
            if (Form != null) Form.Dispose();
            Directory.Delete(Folder, true);
            // The failure is cleared before rethrowing so it cannot leak into the next test.
            Exception e = failure;
            failure = null;
            if (e != null) throw new Exception("in a modal window", e);
        }
    }
}
