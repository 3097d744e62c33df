/*
 * Remembers the event arguments of the last drag-enter and allows a copy only for one dropped file
 * with an image extension; Image then loads the picture from those arguments on demand.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AddressBook.PictureEditor {
	public class ImageDrag {
		const string FileName = "FileName";
		DragEventArgs e;

		delegate Image ImageLoader();

		public Image Image { get { return LoadImage(e); }}

		public void HandleDragEnter(object sender, DragEventArgs e) {
			this.e = e;
			if (CanDrop(e)) {
				this.e.Effect = DragDropEffects.Copy;
			} else {
				this.e.Effect = DragDropEffects.None;
			}
		}
		
		protected bool CanDrop(DragEventArgs e) {
		    if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy) {
		        if (e.Data.GetDataPresent(FileName)) {
		            var files = (string[]) e.Data.GetData(FileName);
		            // Extensions match as lowercase suffixes, so Photo.JPG counts.
		            return files.Length == 1 && HasExtension(files[0], ".jpg", ".gif", "bmp", ".png");
		        }
			}
			return false;
		}

		/// <summary>
		/// Tries the dropped file's path first, then bitmap data; a loader that throws or returns
		/// null falls through to the next, and if neither succeeds a message is shown and null
		/// returned.
		/// </summary>
		Image LoadImage(DragEventArgs e) {
			var loaders = new ImageLoader[] {
					delegate {
									var paths = (string[]) e.Data.GetData(FileName);
									return Image.FromFile(paths[0]);
								},
					delegate {
									return (Image) e.Data.GetData(DataFormats.Bitmap);
								}	
			};

		    foreach (var loader in loaders) {
		        try {
		            var image = loader();
		            if (image != null) {
		                return image;
		            }
		        } catch {}
		    }

		    MessageBox.Show("couldn't load image");
		    return null;
		}

		bool HasExtension(string candidate, params string[] extensions) {
		    candidate = candidate.ToLower();
		    foreach (var extension in extensions) {
		        if (candidate.EndsWith(extension.ToLower())) return true;
		    }
		    return false;
		}
	}
}
