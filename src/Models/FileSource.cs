/*
 * Reads and writes one card file, either at a plain path or at a name inside a FileSourceFactory's
 * folder. Every member goes through FullPath, which has the factory root the name. Renaming
 * therefore moves the file before it updates the name. Writers and streams create the folder
 * first, and a file that is not there reads as empty text.
 */
using System;
using System.IO;
 
namespace AddressBook.Models
{
    /// <summary>
    /// One file. A missing file reads as empty; writing creates it and its folder.
    /// </summary>
    public class FileSource : ISource
    {
        private readonly FileSourceFactory factory;
        private string name;
 
        /// <summary>
        /// With no factory the path is used as given, relative to the current directory if it is
        /// not rooted.
        /// </summary>
        public FileSource(string path) : this(null, path)
        {
        }
 
        public FileSource(FileSourceFactory factory, string name)
        {
            this.factory = factory;
            this.name = name;
        }
 
        private string FullPath
        {
            get { return Rooted(name); }
        }
 
        private string CreateFolder()
        {
            // Creates the parent folder of the full path, and does nothing if it already exists.
            string folder = Path.GetDirectoryName(Path.GetFullPath(FullPath));
            Directory.CreateDirectory(folder);
            return FullPath;
        }
 
        public TextReader Reader
        {
            get { return Exists ? (TextReader)new StreamReader(FullPath) : new StringReader(""); }
        }
 
        public TextWriter Writer
        {
            // false means overwrite: an existing file is truncated, not appended to.
            get { return new StreamWriter(CreateFolder(), false); }
        }
 
        public Stream Stream
        {
            // OpenOrCreate opens the file as it stands, or makes an empty one, without truncating
            // it.
            get { return new FileStream(CreateFolder(), FileMode.OpenOrCreate, FileAccess.ReadWrite); }
        }
 
        public string Contents
        {
            get
            {
                using (TextReader reader = Reader) return reader.ReadToEnd();
            }
            set
            {
                using (TextWriter writer = Writer) writer.Write(value);
            }
        }
 
        /// <summary>
        /// Setting the name moves the file; a name that another file holds gets a number, so no
        /// other file is overwritten.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                string newName = value;
                // Tries the requested name, then "stem 2.ext", "stem 3.ext" and so on until a free
                // name is found. For example, renaming to "Ann.vcf" when that file exists gives
                // "Ann 2.vcf". The loop also stops when a candidate equals the current name.
                for (int i = 2; newName != name && File.Exists(Rooted(newName)); i++)
                {
                    newName = Path.GetFileNameWithoutExtension(value) + " " + i + Path.GetExtension(value);
                }
                if (newName == name) return;
                // A source that was never written has no file to move, so only its name changes.
                if (Exists) File.Move(FullPath, Rooted(newName));
                name = newName;
            }
        }
 
        private string Rooted(string other)
        {
            return factory == null ? other : factory.FullName(other);
        }
 
        public DateTime LastWriteTime
        {
            get { return File.GetLastWriteTime(FullPath); }
        }
 
        public bool Exists
        {
            get { return File.Exists(FullPath); }
        }
 
        public Uri Uri
        {
            get { return new Uri(Path.GetFullPath(FullPath)); }
        }
 
        public SourceFactory Factory
        {
            get { return factory; }
        }
 
        public void Delete()
        {
            if (Exists) File.Delete(FullPath);
        }
    }
}
