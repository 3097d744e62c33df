using System;
using System.Collections.Generic;
using System.IO;
 
namespace AddressBook.Models
{
    /// <summary>
    /// Hands out the sources that cards and the cache are read from and written to.
    /// </summary>
    public abstract class SourceFactory
    {
        /// <summary>
        /// A source under a fresh name; nothing is written until it is saved.
        /// </summary>
        public abstract ISource GetNewSource();
 
        public abstract ISource GetSource(string name);
 
        public abstract IEnumerable<ISource> AllSources();
    }
 
    /// <summary>
    /// The sources are the files of one folder; their names are relative to it.
    /// </summary>
    public class FileSourceFactory : SourceFactory
    {
        private readonly string folder;
 
        public FileSourceFactory(string folder)
        {
            this.folder = folder;
        }
 
        public override ISource GetNewSource()
        {
            return GetSource(Guid.NewGuid() + ".vcf");
        }
 
        public override ISource GetSource(string name)
        {
            return new FileSource(this, name);
        }
 
        public override IEnumerable<ISource> AllSources()
        {
            foreach (string path in Directory.GetFiles(folder))
            {
                yield return GetSource(Path.GetFileName(path));
            }
        }
 
        public string FullName(string name)
        {
            return Path.Combine(folder, name);
        }
    }
}
