using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalvoTra.WinGuiConsole
{
	/// <summary>
	/// Images shared by the console's forms.
	/// </summary>
	public class CxImages
	{
		/// <summary>
		/// Fills an image list with the validation status icons in the size of the list: image 0
		/// for an error (red circle), image 1 for a warning (yellow triangle).
		/// </summary>
		public static void LoadObjectStatusImages(ImageList imageList)
		{
			imageList.Images.Clear();
			imageList.Images.Add(DrawStatusImage(imageList.ImageSize, Brushes.Red, false));
			imageList.Images.Add(DrawStatusImage(imageList.ImageSize, Brushes.Gold, true));
		}

		private static Bitmap DrawStatusImage(Size size, Brush brush, bool triangle)
		{
			Bitmap bitmap = new Bitmap(size.Width, size.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.Magenta);
				int w = size.Width - 1, h = size.Height - 1;
				if (triangle)
					g.FillPolygon(brush, new Point[] { new Point(w / 2, 0), new Point(w, h), new Point(0, h) });
				else
					g.FillEllipse(brush, 0, 0, w, h);
				g.DrawLine(triangle ? Pens.Black : Pens.White, w / 2, h / 4, w / 2, h * 2 / 3);
				g.DrawLine(triangle ? Pens.Black : Pens.White, w / 2, h - 2, w / 2, h - 1);
			}
			return bitmap;
		}
	}
}
