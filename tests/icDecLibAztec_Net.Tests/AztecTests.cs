/*
 * Checks decoding end to end on pictures drawn from Aztec symbols encoded with ZXing. Draw places
 * the matrix at a known offset and scale, so each test knows in advance the text, hex dump,
 * corners, count and rejection reason to expect. OptionsTests also uses Draw.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using Xunit;
using ZXing.Aztec;
using ZXing.Common;

namespace icDecLibAztec_Net.Tests
{
    public class AztecTests
    {
        /// <summary>
        /// Pixels per module, which is also the corner tolerance. Left and Top differ, so corners
        /// with X and Y swapped would fail the checks.
        /// </summary>
        private const Int32 Scale = 4;
        private const Int32 Left = 16;
        private const Int32 Top = 40;

        /// <summary>
        /// An Aztec symbol of the given bytes, Scale pixels a module, ink on paper, at (Left, Top).
        /// </summary>
        internal static Bitmap Draw(Byte[] content, Color ink, Color paper, out Int32 size)
        {
            // ISO-8859-1 carries each byte into the symbol as it is.
            BitMatrix m = new AztecWriter().encode(Encoding.GetEncoding(28591).GetString(content), ZXing.BarcodeFormat.AZTEC, 0, 0);
            // Pixel side of the symbol without margins: a 15-module matrix gives 60, so the bitmap
            // is 92 wide and 140 high.
            size = m.Width * Scale;
            Bitmap image = new Bitmap(size + 2 * Left, size + 2 * Top, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(image))
            using (Brush brush = new SolidBrush(ink))
            {
                g.Clear(paper);
                for (Int32 y = 0; y < m.Height; y++)
                {
                    for (Int32 x = 0; x < m.Width; x++)
                    {
                        if (m[x, y])
                            g.FillRectangle(brush, Left + x * Scale, Top + y * Scale, Scale, Scale);
                    }
                }
            }
            return (image);
        }

        [Fact]
        public void ASymbolDecodesToItsTextHexDumpAndCorners()
        {
            // These are single-byte 1251 bytes, so they read back as the text only with page 1251.
            // Page 0 gives a space and two upper-case hex digits for each byte.
            Byte[] content = Encoding.GetEncoding(1251).GetBytes("Привет, мир");
            Int32 size;
            using (icAztecPro decoder = new icAztecPro(1000, 1000))
            {
                Assert.Equal(1, decoder.DecodeImage(Draw(content, Color.Black, Color.White, out size)));
                Assert.Equal(1, decoder.Count);
                Assert.Equal(AZ_REJECTION_REASONS.AZ_OK, decoder.Rejection_Reason);
                Assert.Equal("Привет, мир", decoder.Info.GetDecodedString(1251));
                Assert.Equal(" CF F0 E8 E2 E5 F2 2C 20 EC E8 F0", decoder.Info.GetDecodedString(0));
                // Corners run clockwise from the top left, and each may be off by up to one module
                // either way.
                PointF[] expected = { new PointF(Left, Top), new PointF(Left + size, Top),
                                      new PointF(Left + size, Top + size), new PointF(Left, Top + size) };
                for (Int32 i = 0; i < 4; i++)
                {
                    Assert.InRange(decoder.Info.Corners[i].X, expected[i].X - Scale, expected[i].X + Scale);
                    Assert.InRange(decoder.Info.Corners[i].Y, expected[i].Y - Scale, expected[i].Y + Scale);
                }
            }
        }

        [Fact]
        public void APictureWithoutASymbolReportsNoneAfterAGoodOne()
        {
            Int32 size;
            using (icAztecPro decoder = new icAztecPro(1000, 1000))
            {
                Assert.Equal(1, decoder.DecodeImage(Draw(new Byte[] { 65 }, Color.Black, Color.White, out size)));
                // A blank new bitmap holds no symbol. The failed decode must clear the count and
                // Info left by the good one.
                Assert.True(decoder.DecodeImage(new Bitmap(200, 100, PixelFormat.Format24bppRgb)) <= 0);
                Assert.Equal(0, decoder.Count);
                Assert.Null(decoder.Info);
                Assert.Equal(AZ_REJECTION_REASONS.AZ_NotFound_Error, decoder.Rejection_Reason);
            }
        }

        [Fact]
        public void APictureOverTheLimitsIsRefused()
        {
            using (icAztecPro decoder = new icAztecPro(100, 100))
            {
                // The picture is 150 wide against a limit of 100, so decoding is refused as out of
                // memory. Only the reason is checked, not the return value.
                decoder.DecodeImage(new Bitmap(150, 80, PixelFormat.Format24bppRgb));
                Assert.Equal(AZ_REJECTION_REASONS.AZ_NOMEMORY, decoder.Rejection_Reason);
            }
        }
    }
}
