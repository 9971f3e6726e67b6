/*
 * Pins down how icUtils.BitmapToArray turns a bitmap into one grey byte per pixel, row-major and
 * without stride padding. Each test builds a tiny picture in a given pixel format. It then
 * compares the output with Grey, the expected weighting, or with worked numbers for the palette
 * formats.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Xunit;

namespace icDecLibAztec_Net.Tests
{
    public class icUtilsTests
    {
        private static Byte Grey(Color c)
        {
            // Weights are 30, 59 and 11 percent, truncated. Red gives 255 * 30 / 100 = 76, the
            // value the palette tests expect, and (200, 100, 50) gives 124.
            return ((Byte)((c.R * 30 + c.G * 59 + c.B * 11) / 100));
        }

        private static Byte[] ToArray(Bitmap image)
        {
            Byte[] bytes = new Byte[image.Width * image.Height];
            jalsaVo.icUtils.BitmapToArray(image, bytes);
            return (bytes);
        }

        /// <summary>
        /// An indexed picture of one row, its raw bytes written as given, its palette set from colors.
        /// </summary>
        private static Bitmap Indexed(PixelFormat format, Int32 width, Byte[] row, params Color[] colors)
        {
            Bitmap image = new Bitmap(width, 1, format);
            ColorPalette palette = image.Palette;
            for (Int32 i = 0; i < colors.Length; i++)
            {
                palette.Entries[i] = colors[i];
            }
            // The getter hands out a copy, so the edited palette must be assigned back.
            image.Palette = palette;
            BitmapData bd = image.LockBits(new Rectangle(0, 0, width, 1), ImageLockMode.WriteOnly, format);
            // There is only one row, so stride does not matter and the bytes land exactly as the
            // format packs them.
            Marshal.Copy(row, 0, bd.Scan0, row.Length);
            image.UnlockBits(bd);
            return (image);
        }

        [Theory]
        [InlineData(PixelFormat.Format24bppRgb)]
        [InlineData(PixelFormat.Format32bppArgb)]
        public void RgbPixelsBecomeWeightedGreyRowByRowPastTheStridePadding(PixelFormat format)
        {
            // Width 3 leaves padding at the end of each 24 bit row.
            Color[] colors = { Color.FromArgb(200, 100, 50), Color.Red, Color.White,
                               Color.FromArgb(10, 20, 30), Color.Blue, Color.FromArgb(0, 255, 0) };
            // Stride is a multiple of 4: a 24-bit row takes 9 bytes padded to 12, and a 32-bit row
            // takes 12 with no padding.
            Bitmap image = new Bitmap(3, 2, format);
            for (Int32 i = 0; i < colors.Length; i++)
            {
                image.SetPixel(i % 3, i / 3, colors[i]);
            }
            Byte[] bytes = ToArray(image);
            for (Int32 i = 0; i < colors.Length; i++)
            {
                Assert.Equal(Grey(colors[i]), bytes[i]);
            }
        }

        [Fact]
        public void AlphaIsIgnored()
        {
            Bitmap image = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
            image.SetPixel(0, 0, Color.FromArgb(0, 200, 100, 50));
            Assert.Equal(Grey(Color.FromArgb(200, 100, 50)), ToArray(image)[0]);
        }

        [Fact]
        public void EightBitPixelsGoThroughThePalette()
        {
            Bitmap image = Indexed(PixelFormat.Format8bppIndexed, 3, new Byte[] { 2, 0, 1 },
                Color.Black, Color.FromArgb(200, 100, 50), Color.Red);
            // Index 2 is red (76), 0 is black, and 1 is the mixed color (124).
            Assert.Equal(new Byte[] { 76, 0, Grey(Color.FromArgb(200, 100, 50)) }, ToArray(image));
        }

        [Fact]
        public void FourBitPixelsReadTheHighNibbleFirst()
        {
            Bitmap image = Indexed(PixelFormat.Format4bppIndexed, 3, new Byte[] { 0x21, 0x00 },
                Color.Black, Color.White, Color.Red);
            // 0x21 gives red from its high nibble 2, then white from 1. 0x00 gives black.
            Assert.Equal(new Byte[] { 76, 255, 0 }, ToArray(image));
        }

        [Fact]
        public void OneBitPixelsReadTheMostSignificantBitFirst()
        {
            Bitmap image = Indexed(PixelFormat.Format1bppIndexed, 10, new Byte[] { 0x81, 0x40 },
                Color.Red, Color.White);
            // 0x81 is 1000 0001: white, six reds, then white. 0x40 continues with red, then white.
            Assert.Equal(new Byte[] { 255, 76, 76, 76, 76, 76, 76, 255, 76, 255 }, ToArray(image));
        }

        [Fact]
        public void TooSmallAnArrayIsRefused()
        {
            // A 3 by 2 picture needs 6 bytes. The test requires the plain Exception type exactly.
            Assert.Throws<Exception>(() => jalsaVo.icUtils.BitmapToArray(new Bitmap(3, 2), new Byte[5]));
        }

        [Fact]
        public void AnUnhandledPixelFormatIsRefusedAndTheBitmapUnlocked()
        {
            Bitmap image = new Bitmap(2, 2, PixelFormat.Format32bppPArgb);
            Assert.Throws<Exception>(() => ToArray(image));
            // Locking again would throw if the failed call had left the bitmap locked.
            image.UnlockBits(image.LockBits(new Rectangle(0, 0, 2, 2), ImageLockMode.ReadOnly, image.PixelFormat));
        }
    }
}
