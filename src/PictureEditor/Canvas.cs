/*
 * Crops an image to a fixed 128-pixel square: the image is drawn at imageOffset, scaled by
 * ImageScale percent, under a blue square centred in the control. Left-dragging pans the offset,
 * changing the scale keeps the point under the centre still, and reading Image renders what lies
 * inside the square to a new bitmap. Files dropped on the control load through ImageDrag.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AddressBook.PictureEditor {
	public class Canvas : UserControl {
		const int SIZE = 128;
	    protected Image image;
		PointF imageOffset;
		ImageDrag drag = new ImageDrag();
		int imageScale = 100;
	    Point dragPoint = Point.Empty;

		private static readonly Brush white = new SolidBrush(Color.White);
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;

		public Canvas() {
			InitializeComponent();
            AllowDrop = true;
            DragDrop += HandleDragDrop;
            DragEnter += new DragEventHandler(drag.HandleDragEnter);
            // Opaque user painting erases no background, so Canvas_Paint fills the whole area
            // itself.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            Paint += Canvas_Paint;
		    MouseMove += Canvas_MouseMove;
		    MouseDown += Canvas_MouseDown;
            MouseUp += Canvas_MouseUp;
		    Resize += Canvas_Resize;
		}

		public PointF ImageOffset {
			get { return imageOffset;  }
			set { imageOffset = value; }
		}

		public int ImageScale {
			get { return imageScale; }
			set {
				if (value == 0) throw new Exception("scale cannot be zero");
				// Rescales the offset about the centre: with centre (100, 100), offset (50, 50)
				// and scale 100 becoming 200, the offset goes to (0, 0), and the image point at
				// the centre stays 50 source pixels in from the left and top.
				float multiplier = value/(float)imageScale;
			    imageOffset = new PointF(
			        Center.X - (Center.X - imageOffset.X) * multiplier,
                    Center.Y - (Center.Y - imageOffset.Y) * multiplier);
				imageScale = value;
				Invalidate();
			}
		}

		Point Center { get { return new Point(Width/2, Height/2); } } 

		public Size ImageSize { get {
			// Integer percent: a 300-pixel side at scale 50 is 150 pixels.
			return new Size(image.Width * imageScale/100, image.Height * imageScale/100);
		}}

		void Reset() {
			// The scale is reset first, because its setter moves the offset, and the offset is
			// then overwritten to centre the image at natural size.
			ImageScale = 100;
		    imageOffset = image == null ? new Point() : new Point(Center.X - image.Width/2, Center.Y - image.Height/2);
		}

        void Canvas_Resize(object sender, EventArgs e) {
            Invalidate();
        }

        void Canvas_MouseUp(object sender, MouseEventArgs e) {
            dragPoint = Point.Empty;
		}

        void Canvas_MouseDown(object sender, MouseEventArgs e) {
			dragPoint = e.Location;
		}

        void Canvas_MouseMove(object sender, MouseEventArgs e) {
		    if (e.Button == MouseButtons.Left) {
		        // Delta from the last mouse point, which moves with each step, so panning follows
		        // the pointer from where the button went down.
		        Point delta = new Point(e.Location.X - dragPoint.X, e.Location.Y - dragPoint.Y);
                dragPoint = e.Location;
                imageOffset = new PointF(imageOffset.X + delta.X, imageOffset.Y + delta.Y);
                Invalidate();
            }
		}

        void Canvas_Paint(object sender, PaintEventArgs e) {
			var g = e.Graphics;
            g.FillRectangle(white, 0, 0, Size.Width, Size.Height);
		    if (image != null) {
		        DrawImage(g, imageOffset);
		    }
		    // Drawn after the image so the crop square stays on top.
		    using (var pen = new Pen(Color.Blue, 3)) g.DrawRectangle(pen, GetCroppingRectangle());
		}

		void DrawImage(Graphics g, PointF offset) {
		    var size = ImageSize;
            g.DrawImage(image, offset.X, offset.Y, size.Width, size.Height);
		}

		public Image Image {
			get {
				if (image == null) return null;
				var result = new Bitmap(SIZE, SIZE);
				var g = Graphics.FromImage(result);
			    var rectangle = GetCroppingRectangle();
			    var where = rectangle.Location;
				// Shifting by the square's top-left puts the crop area at the bitmap's origin;
				// each read returns a new bitmap.
				DrawImage(g, new PointF(imageOffset.X - where.X, imageOffset.Y - where.Y));
				g.Dispose();
				return result;
			}
			set {
				image = value;
				Reset();
			}
		}

	    Rectangle GetCroppingRectangle() {
	        return new Rectangle(Center.X - SIZE/2, Center.Y - SIZE/2, SIZE, SIZE);
	    }

        void HandleDragDrop(object sender, DragEventArgs e) {
		    var dropped = drag.Image;
		    if (dropped != null) {
                // The canvas releases its previous image before taking the dropped one.
                if (image != null) image.Dispose();
                Image = dropped;
                Invalidate();
            }
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			// The held image is released whether or not disposing is true.
			if (image != null) image.Dispose();
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// Canvas
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "Canvas";
			this.Size = new System.Drawing.Size(275, 275);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
