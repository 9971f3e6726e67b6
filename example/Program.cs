using System;
using System.Drawing;
using icDecLibAztec_Net;

namespace Example
{
    /// <summary>
    /// Decodes the picture named by the first argument and prints the result; the second argument
    /// is the code page of the text (65001 when none).
    /// </summary>
    class Program
    {
        static void Main(String[] args)
        {
            Int32 codePage = args.Length > 1 ? Int32.Parse(args[1]) : 65001;
            using (Bitmap image = new Bitmap(args[0]))
            using (icAztecPro decoder = new icAztecPro(image.Height, image.Width))
            {
                Int32 ret = decoder.DecodeImage(image);
                Console.WriteLine("DecodeImage: " + ret + ", Count: " + decoder.Count
                    + ", Rejection_Reason: " + decoder.Rejection_Reason);
                if (decoder.Count > 0)
                {
                    Console.WriteLine("Text: " + decoder.Info.GetDecodedString(codePage));
                    Console.WriteLine("Hex:" + decoder.Info.GetDecodedString(0));
                    foreach (PointF corner in decoder.Info.Corners)
                    {
                        Console.WriteLine("Corner: " + corner);
                    }
                }
            }
        }
    }
}
