/*
 * Builds cursors at run time by rendering a WPF element to a PNG, wrapping that PNG in a one-image
 * .cur stream and loading the stream as a Cursor. Every cursor made is kept in a shared list,
 * locked on every use. DeleteCursor and ShutDown therefore dispose only cursors made here, and
 * each of them only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A cursor of the skin's resources; the static members make cursors from drawn elements and
    /// free them again.
    /// </summary>
    public class CursorHelper
    {
        public Cursor Cursor { get; set; }

        private static readonly List<Cursor> s_Cursors = new List<Cursor>();

        /// <summary>
        /// Renders the element at its desired size into a cursor whose hot spot is (hotX, hotY).
        /// </summary>
        public static Cursor CreateCursor(UIElement element, int hotX, int hotY, bool keepSize)
        {
            // Measuring with infinite space gives the element's natural size, and arranging it at
            // that size lays it out so that Render has something to draw.
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Size size = element.DesiredSize;
            element.Arrange(new Rect(size));
            // Each side is limited to 1..256 pixels, so an element 300 wide keeps only its left
            // 256 pixels.
            int width = Math.Max(1, Math.Min(256, (int)Math.Ceiling(size.Width)));
            int height = Math.Max(1, Math.Min(256, (int)Math.Ceiling(size.Height)));
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create((BitmapSource)bitmap));
            MemoryStream png = new MemoryStream();
            encoder.Save(png);
            byte[] image = png.ToArray();

            // A .cur file of one PNG image.
            MemoryStream cur = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(cur);
            writer.Write((short)0);
            // These three values form the 6-byte header: reserved 0, type 2 for a cursor, and one
            // image.
            writer.Write((short)2);
            writer.Write((short)1);
            // The width and height fields are one byte each, so a side of 256 is written as 0.
            writer.Write((byte)(width == 256 ? 0 : width));
            writer.Write((byte)(height == 256 ? 0 : height));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((short)hotX);
            writer.Write((short)hotY);
            writer.Write(image.Length);
            // The image starts after the 6-byte header and one 16-byte directory entry, at offset
            // 22.
            writer.Write(22);
            writer.Write(image);
            writer.Flush();
            cur.Position = 0;
            Cursor cursor = new Cursor(cur);
            lock (s_Cursors)
            {
                s_Cursors.Add(cursor);
            }
            return cursor;
        }

        public static void DeleteCursor(Cursor cursor)
        {
            if (cursor == null)
            {
                return;
            }
            lock (s_Cursors)
            {
                // A cursor not in the list, because it was never made here or was already freed,
                // is left alone, so a second call does nothing.
                if (!s_Cursors.Remove(cursor))
                {
                    return;
                }
            }
            cursor.Dispose();
        }

        /// <summary>
        /// Frees every cursor made here.
        /// </summary>
        public static void ShutDown()
        {
            Cursor[] cursors;
            lock (s_Cursors)
            {
                cursors = s_Cursors.ToArray();
                s_Cursors.Clear();
            }
            foreach (Cursor cursor in cursors)
            {
                cursor.Dispose();
            }
        }
    }
}
