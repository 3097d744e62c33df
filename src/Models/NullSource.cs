/*
 * Implements ISource for a card that has no file. Reads give empty text, and writes go to the null
 * writer or stream and are dropped. It reports no name, no URI and no factory, and that it does
 * not exist.
 */
using System;
using System.IO;
 
namespace AddressBook.Models
{
    /// <summary>
    /// The source of a card that belongs to no file: it reads as empty and keeps nothing.
    /// </summary>
    public class NullSource : ISource
    {
        public TextReader Reader
        {
            get { return new StringReader(""); }
        }
 
        public TextWriter Writer
        {
            get { return TextWriter.Null; }
        }
 
        public Stream Stream
        {
            get { return Stream.Null; }
        }
 
        public string Contents
        {
            get { return ""; }
            set { }
        }
 
        public string Name
        {
            get { return null; }
            set { }
        }
 
        public DateTime LastWriteTime
        {
            // MinValue makes it older than the write time of any real file.
            get { return DateTime.MinValue; }
        }
 
        public bool Exists
        {
            get { return false; }
        }
 
        public Uri Uri
        {
            get { return null; }
        }
 
        public SourceFactory Factory
        {
            get { return null; }
        }
 
        public void Delete()
        {
        }
    }
}
