/*
 * Caches, per card file name, a card's formatted name, tags and the index of a 16-pixel thumbnail
 * in a shared ImageList, so callers need not load every card. Lookups go through GetEntry, which
 * builds missing entries with UpdateCache and rebuilds entries read from disk when the card was
 * written after the cache file. Save writes all thumbnails side by side into one strip image plus
 * one text line per entry, and Load reads both back, so a thumbnail's position in the strip is its
 * key.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace AddressBook.Models {
	public class VCardCache {
		const int THUMBNAIL_SIZE = 16;
		readonly ISource imageFile;
		readonly ISource entryFile;
		/// <summary>
		/// Shared with the name list as its small image list; an entry's key indexes Images, and -1
		/// means no photo.
		/// </summary>
		public ImageList ImageList = new ImageList();
        Dictionary<string,CacheEntry> cachedCards = new Dictionary<string, CacheEntry>();
		/// <summary>
		/// Write time of the entry file when it was loaded; MinValue before a load or after a
		/// failed one.
		/// </summary>
		DateTime lastWriteTime = DateTime.MinValue;

        public VCardCache(SourceFactory dir) {
            imageFile = dir.GetSource("cache/cachedImages.jpg");
            entryFile = dir.GetSource("cache/cachedEntries.txt");
            ImageList.ImageSize = new Size(THUMBNAIL_SIZE, THUMBNAIL_SIZE);
        }

        public int GetThumbnailKey(VCard card) {
            var entry = GetEntry(card);
            return entry.key;
        }

        public string GetFormattedName(VCard card) {
            var entry = GetEntry(card);
            return entry.name;
        }

        public StringList GetTags(VCard card) {
            var entry = GetEntry(card);
            return entry.tags;
        }

		/// <summary>
		/// Loads the card and replaces its entry; a card with a photo appends a fresh thumbnail
		/// whose index becomes the key, while one without keeps key -1.
		/// </summary>
		public void UpdateCache(VCard card) {
		    card.Load();
		    var entry = new CacheEntry();
		    entry.readFromDisk = false;
		    entry.name = card.FormattedName;
		    entry.tags = card.Tags;
			using(var photo = card.Photo) {
				if (photo != null) {
					var thumbnail = GenerateThumbnail(photo);
					entry.key = ImageList.Images.Count;
					ImageList.Images.Add(thumbnail);
				}
			}
            cachedCards[Key(card)] = entry;
		}

		/// <summary>
		/// For three thumbnails the strip is 48 by 16 pixels, thumbnail i drawn at x = i * 16; each
		/// text line is file name, key, name and tags joined by '|'.
		/// </summary>
		public void Save() {
			if (ImageList.Images.Count > 0) {
				var finalImage = new Bitmap(ImageList.Images.Count * ImageList.ImageSize.Width, ImageList.ImageSize.Height);
				var g = Graphics.FromImage(finalImage);
				for (int i = 0; i < ImageList.Images.Count; i++) {					
					ImageList.Draw(g, i * ImageList.ImageSize.Width, 0, i);
				}
				g.Dispose();
                using(var stream = imageFile.Stream) {
                    finalImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                }
				finalImage.Dispose();
			} else {
			    imageFile.Delete();
			}
            using(var writer = entryFile.Writer) {
                foreach(var key in cachedCards.Keys) {
                    var entry = cachedCards[key];
                    writer.WriteLine("{0}|{1}|{2}|{3}", key, entry.key, entry.name, entry.tags.ToString());
                }
            }
		}

		/// <summary>
		/// Any failure while reading clears images, entries and time, leaving an empty cache that
		/// GetEntry refills card by card.
		/// </summary>
		public void Load() {
		    try {
                if (imageFile.Exists) {
                    using(var stream = imageFile.Stream) {
                        // AddStrip cuts the strip back into 16-pixel-wide images in order, so each
                        // saved key points at its thumbnail again.
                        ImageList.Images.AddStrip(Image.FromStream(stream));
                    }
                }
                if (entryFile.Exists) {
                    using(var reader = entryFile.Reader) {
                        string line = null;
                        while(!String.IsNullOrEmpty(line = reader.ReadLine())) {
                            var pieces = line.Split('|');
                            var entry = new CacheEntry();
                            entry.readFromDisk = true;
                            entry.key = int.Parse(pieces[1]);
                            entry.name = pieces[2];
                            entry.tags = StringList.Parse(pieces[3]);
                            cachedCards[pieces[0]] = entry;
                        }
                    }
                    lastWriteTime = entryFile.LastWriteTime;
                }
		    }catch{
		        ImageList.Images.Clear();
                cachedCards.Clear();
                lastWriteTime = DateTime.MinValue;
		    }
		}

		bool IsCardNewerThanCache(VCard card) {
			return card.LastWriteTime > lastWriteTime;
		}

		string Key(VCard card) {
			return Path.GetFileName(card.Path);
		}

		Image GenerateThumbnail(Image photo) {
			double width = photo.Width;
			double height= photo.Height;
			// Scales the longer side to 16 pixels: a 64 by 32 photo gives ratio 0.25 and a 16 by 8
			// thumbnail.
			double ratio = THUMBNAIL_SIZE / Math.Max(height, width);
			return photo.GetThumbnailImage((int)(width*ratio), (int)(height*ratio), null, IntPtr.Zero);
		}

	    class CacheEntry {
	        public string name;
	        public int key = -1;
	        public StringList tags = StringList.NullList;
	        public bool readFromDisk = false;
	    }

        /// <summary>
        /// A null key gives a fresh, unstored entry with a null name, key -1 and the null tag list.
        /// Only entries read from disk are checked against the card's write time, and rebuilding
        /// clears that flag, so the check is not repeated for them.
        /// </summary>
        CacheEntry GetEntry(VCard card) {
            if (Key(card) == null) return new CacheEntry();
            if (! cachedCards.ContainsKey(Key(card))) UpdateCache(card);
			var entry = cachedCards[Key(card)];
			if (entry.readFromDisk && IsCardNewerThanCache(card)) UpdateCache(card);
            return cachedCards[Key(card)];
        }
	}
}
