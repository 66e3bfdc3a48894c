/*
 * Turns a 240×160 image file into two bit planes of 9600 bytes in total. ConvertImage loads the
 * file, rejects any other size, and packs each column into bytes of eight vertical pixels, with
 * bit 0 at the top. Each pixel is placed by comparing its packed ARGB value with middle gray. The
 * planes are then flattened plane by plane, byte row by byte row, column by column. If the file
 * cannot be loaded, the method returns false instead of throwing, and once a bitmap is loaded it
 * is disposed on every exit.
 */
using System.Drawing;

namespace Syvilin.Bat1.Library
{
    public class Logo
    {
        //middle gray color
        static readonly Color middleGrayColor = Color.FromArgb(127, 127, 127);

        /// <summary>
        /// Returns true only for a 240×160 image; on any false return, data stays null.
        /// </summary>
        public static bool ConvertImage(string fileName, out byte[] data)
        {
            data = null;

            Bitmap bitmap;
            try
            {
                bitmap = new Bitmap(fileName);
            }
            catch
            {
                return false;
            }

            try
            {
                if ((bitmap.Size.Width != 240) || (bitmap.Size.Height != 160))
                {
                    return false;
                }

                var byteData = new byte[2, 20, 240];
                for (int x = 0; x < 240; x++)
                {
                    for (int y = 0; y < 160; y++)
                    {
                        Color c = bitmap.GetPixel(x, y);

                        // Each byte holds eight vertical pixels, so y = 13 goes to byte row 1, bit
                        // 5.
                        int index = y / 8;
                        byte currentBit = (byte)(1 << (y % 8));

                        var colorValue = c.ToArgb();
                        if (colorValue != Color.White.ToArgb())
                        {
                            // The test uses the signed packed ARGB value, so at full alpha lighter
                            // shades compare higher. For example, 0xFFC0C0C0 goes to plane 0 and
                            // 0xFF404040 to plane 1. Black is set in both planes and white in
                            // neither.
                            if ((colorValue == Color.Black.ToArgb()) || (colorValue >= middleGrayColor.ToArgb()))
                            {
                                byteData[0, index, x] |= currentBit;
                            }

                            if ((colorValue == Color.Black.ToArgb()) || (colorValue < middleGrayColor.ToArgb()))
                            {
                                byteData[1, index, x] |= currentBit;
                            }
                        }
                    }
                }

                // The flattened layout is plane, byte row, column, so element [1, 2, 10] lands at
                // 1*4800 + 2*240 + 10 = 4810.
                data = new byte[byteData.Length];

                var pos = 0;
                for (int i = 0; i < 2; i++)
                {
                    for (int j = 0; j < 20; j++)
                    {
                        for (int k = 0; k < 240; k++)
                        {
                            data[pos] = byteData[i, j, k];
                            pos++;
                        }
                    }
                }
                return true;
            }
            finally
            {
                bitmap.Dispose();
            }
        }
    }
}
