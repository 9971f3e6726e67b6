/*
 * Checks that decoder options, the debug probe and disposal behave as set, using symbols drawn by
 * AztecTests.Draw and small blank bitmaps.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Xunit;

namespace icDecLibAztec_Net.Tests
{
    public class OptionsTests
    {
        private static readonly Byte[] Content = { 65, 122, 116, 101, 99 };

        [Fact]
        public void CellColorTakesEffectAtTheNextDecode()
        {
            Int32 size;
            Bitmap image = AztecTests.Draw(Content, Color.White, Color.Black, out size);
            using (icAztecPro decoder = new icAztecPro(1000, 1000))
            {
                // With the default cell color, white ink on black is not found. The test reads the
                // negative return as the rejection reason itself.
                Assert.Equal(AZ_REJECTION_REASONS.AZ_NotFound_Error, (AZ_REJECTION_REASONS)decoder.DecodeImage(image));
                decoder.CellColor = AZ_CELL_COLOR.WHITEONBLACK;
                Assert.Equal(1, decoder.DecodeImage(image));
                // ANY must find the symbol in either polarity.
                decoder.CellColor = AZ_CELL_COLOR.ANY;
                Assert.Equal(1, decoder.DecodeImage(image));
            }
        }

        [Fact]
        public void QualityMaskAllMeasuresTheSymbolContrast()
        {
            Int32 size;
            Bitmap image = AztecTests.Draw(Content, Color.FromArgb(80, 80, 80), Color.FromArgb(200, 200, 200), out size);
            using (icAztecPro decoder = new icAztecPro(1000, 1000))
            {
                decoder.QualityMask = AZ_QUALITY_MASK.ALL;
                Assert.Equal(AZ_QZ_MODE.STANDARD, decoder.QzMode);
                Assert.Equal(1, decoder.DecodeImage(image));
                // Contrast is the grey difference as a percent of 255: 200 - 80 = 120 gives about
                // 47.06, which the test expects to be grade 2.
                Assert.Equal(120 / 255.0f * 100, decoder.Info.Quality.symbol_contrast, 3);
                Assert.Equal(2, decoder.Info.Quality.symbol_contrast_grade);
                decoder.QualityMask = AZ_QUALITY_MASK.NO;
                Assert.Equal(1, decoder.DecodeImage(image));
                // With quality turned off, the record is all zeros.
                Assert.Equal(new TAZ_Quality(), decoder.Info.Quality);
            }
        }

        [Fact]
        public void DebugPropertyZeroReadsTheGreyLevelOfTheLastPicture()
        {
            Bitmap image = new Bitmap(3, 2, PixelFormat.Format24bppRgb);
            image.SetPixel(2, 1, Color.FromArgb(200, 100, 50));
            Byte[] bytes = new Byte[6];
            jalsaVo.icUtils.BitmapToArray(image, bytes);
            using (icAztecPro decoder = new icAztecPro(1000, 1000))
            {
                // The arguments are property, row and column: index 5 of the 3-wide row-major
                // array is row 1, column 2. Before any decode, and for row 2 of a 2-row picture,
                // the probe gives -1.
                Assert.Equal(-1, decoder.GetDebugProperty(0, 1, 2));
                decoder.DecodeImage(image);
                Assert.Equal(bytes[5], decoder.GetDebugProperty(0, 1, 2));
                Assert.Equal(-1, decoder.GetDebugProperty(0, 2, 1));
            }
        }

        [Fact]
        public void DisposeMayRunTwiceAfterADecode()
        {
            icAztecPro decoder = new icAztecPro(1000, 1000);
            decoder.DecodeImage(new Bitmap(3, 2, PixelFormat.Format24bppRgb));
            // A second Dispose after a decode must not throw.
            decoder.Dispose();
            decoder.Dispose();
        }
    }
}
