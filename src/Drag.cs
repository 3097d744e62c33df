/*
 * Checks whether a drag carries exactly one file with an accepted extension and keeps the outcome
 * for the caller. HandleDragEnter is meant to handle a control's DragEnter event: it runs
 * GetFilename, stores the name and whether it passed, and sets the drop effect, so FileName and
 * IsValid describe the most recent drag that entered.
 */
using System;
using System.Windows.Forms;

namespace AddressBook
{
    public class Drag
    {
        private readonly string[] acceptableFileExtensions;
        private string fileName;
        private bool isValid;

        public Drag(params string[] acceptableFileExtensions)
        {
            this.acceptableFileExtensions = acceptableFileExtensions;
        }

        public string FileName { get { return fileName; } }

        public bool IsValid { get { return isValid; } }

        public void HandleDragEnter(object sender, DragEventArgs e)
        {
            fileName = GetFilename(e);
            if (fileName != null)
            {
                isValid = true;
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                isValid = false;
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Returns null unless Copy is allowed and the file-drop list holds exactly one name.
        /// Path.GetExtension keeps the dot and the result is lowercased before the exact
        /// comparison, so "A.TXT" becomes ".txt" and matches only an entry written as ".txt".
        /// </summary>
        protected string GetFilename(DragEventArgs e)
        {
            if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
            {
                string[] names = (string[]) e.Data.GetData(DataFormats.FileDrop);
                if (names != null)
                {
                    if (names.Length == 1)
                    {
                        string filename = names[0];
                        string extension = System.IO.Path.GetExtension(filename).ToLower();

                        foreach (string fileExtension in acceptableFileExtensions)
                        {
                            if (extension.ToLower() == fileExtension)
                            {
                                return filename;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
