/*
 * Abstracts a named storage location for card text that can be read and written as text or as a
 * stream, and that reports whether it exists and which factory made it. VCard treats a source that
 * doesn't exist yet as a new card, and Save renames the source.
 */
using System;
using System.IO;
 
namespace AddressBook.Models
{
    public interface ISource
    {
        TextReader Reader
        {
            get;
        }
 
        TextWriter Writer
        {
            get;
        }
 
        Stream Stream
        {
            get;
        }
 
        string Contents
        {
            get;
            set;
        }
 
        string Name
        {
            get;
            set;
        }
 
        DateTime LastWriteTime
        {
            get;
        }
 
        bool Exists
        {
            get;
        }
 
        Uri Uri
        {
            get;
        }
 
        SourceFactory Factory
        {
            get;
        }
 
        void Delete();
    }
}
