/*
 * Converts a Bitmap into one grey byte per pixel, written row by row into a caller array of at
 * least width×height bytes. Grey is (30·R + 59·G + 11·B)/100. For indexed formats this is worked
 * out once per palette entry into a lookup table, and for 24- and 32-bit formats it is worked out
 * per pixel. The bits are locked in the bitmap's own format so each case can read its raw layout,
 * and they are unlocked in a finally block even when an unsupported format throws.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace jalsaVo
{
    public class icUtils
    {
        /// <summary>
        /// Распаковывает Bitmap в монохромный массив.
        /// </summary>
        /// <param name="image">Исходный Bitmap.</param>
        /// <param name="array">Массив байт. Размером не менее w*h.</param>
        public static unsafe void BitmapToArray(Bitmap image, Byte[] array)
        {
            int w = image.Width;
            int h = image.Height;
            // A larger array is allowed, and bytes past w*h are left untouched.
            if (array.Length < w * h)
            {
                throw new Exception("Размер массива слишком мал.");
            }
            PixelFormat sch = image.PixelFormat;
            Rectangle rect = new Rectangle(0, 0, w, h);
            BitmapData bd = image.LockBits(rect, ImageLockMode.ReadWrite, sch);
            try
            {
                // 256 entries cover the largest 8-bit palette. Entries past the palette's length
                // stay 0.
                Byte[] pal = new Byte[256];
                switch (sch)
                {
                    case PixelFormat.Format1bppIndexed:
                    case PixelFormat.Format4bppIndexed:
                    case PixelFormat.Format8bppIndexed:
                        ColorPalette p = image.Palette;
                        for (int i = 0; i < p.Entries.Length; i++)
                        {
                            Color c = p.Entries[i];
                            // Pure red (255,0,0) gives 7650/100, and integer division yields 76.
                            pal[i] = (Byte)(
                                      (c.R * 30 +
                                       c.G * 59 +
                                       c.B * 11) / 100
                                     );
                        }
                        break;
                    case PixelFormat.Format24bppRgb:
                    case PixelFormat.Format32bppRgb:
                    case PixelFormat.Format32bppArgb:
                        // No table is needed, because these formats are converted per pixel below.
                        break;
                    default:
                        throw new Exception("цветовая схема " + image.PixelFormat.ToString() + " не поддерживается!");
                }
                fixed (Byte* p = &array[0])
                {
                    for (int i = 0; i < h; i++)
                    {
                        // Rows start Stride bytes apart, since a row can be padded past its pixel
                        // data.
                        Byte* l = (Byte*)bd.Scan0 + bd.Stride * i;
                        for (int j = 0; j < w; j++)
                        {
                            Byte b;
                            switch (sch)
                            {
                                case PixelFormat.Format24bppRgb:
                                    // Pixels are stored blue, green, red in memory, so offset 2 is
                                    // red and offset 0 is blue.
                                    b = (Byte)(
                                            (l[j * 3 + 2] * 30 +
                                             l[j * 3 + 1] * 59 +
                                             l[j * 3 + 0] * 11) / 100
                                         );
                                    break;
                                case PixelFormat.Format32bppRgb:
                                case PixelFormat.Format32bppArgb:
                                    // The fourth byte of each pixel is not used in the grey value.
                                    b = (Byte)(
                                            (l[j * 4 + 2] * 30 +
                                             l[j * 4 + 1] * 59 +
                                             l[j * 4 + 0] * 11) / 100
                                         );
                                    break;
                                case PixelFormat.Format8bppIndexed:
                                    b = pal[l[j]];
                                    break;
                                case PixelFormat.Format4bppIndexed:
                                    // Two pixels share a byte, with the even pixel in the high
                                    // nibble. Pixel j=5 uses the low nibble of byte 2.
                                    if ((j & 1) == 1)
                                        b = pal[l[j >> 1] & 0x0F];
                                    else
                                        b = pal[l[j >> 1] >> 4];
                                    break;
                                case PixelFormat.Format1bppIndexed:
                                    // The leftmost pixel is the most significant bit. Pixel j=10
                                    // reads byte 1, bit 5.
                                    int bit = 7 - (j & 7);
                                    int idx = j >> 3;
                                    b = pal[(l[idx] >> bit) & 1];
                                    break;
                                default:
                                    throw new Exception("цветовая схема " + image.PixelFormat.ToString() + " не поддерживается!");
                            }
                            // Output is row-major, so with w=100 the pixel at row 2, column 3
                            // lands at index 203.
                            p[w * i + j] = b;
                        }
                    }
                }
            }
            finally
            {
                image.UnlockBits(bd);
            }
        }
    }
}
