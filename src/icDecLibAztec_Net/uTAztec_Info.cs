/*
 * Copies the results of one Aztec decode out of a native info record, namely the layer count, four
 * corner points, dimension, RSErr count and quality values, and keeps a pointer plus length for
 * the decoded bytes. The bytes themselves stay in native memory and are only read when
 * GetDecodedString runs, so that memory must still be valid then. GetDecodedString turns the bytes
 * into text with a given code page, or hands off to GetDecodedStringHex when the code page is 0.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

namespace icDecLibAztec_Net
{
    public enum AZ_CELL_COLOR { BLACKONWHITE=0, WHITEONBLACK=1, ANY=2 }
    public enum AZ_DECODER_SPEED { ROBUST=0 }
    public enum AZ_FILTER_MODE { NON, AUTO }
    public enum AZ_LABEL_MODE { NORMAL }
    public enum AZ_QUALITY_MASK { NO=0x0000, ALL=0x7FFF }
    public enum AZ_QZ_MODE { STANDARD, SMALL }
    public enum AZ_REJECTION_REASONS {
        AZ_OK = 0,
        AZ_NotFound_Error = -1,
        AZ_Mode_RS_Error = -7,
        AZ_Data_RS_Error = -8,
        AZ_CharEncodation_Error = -9,
        AZ_Geometry_Error = -13,
        AZ_NOMEMORY = -99,
        AZ_UNKNOWN = -100,
        AZ_DISCONNECTED = -200
    }
    public enum AZ_SYMBOL_MODE { NORMAL, RUNES }

    public partial struct TAZ_Quality {
        public float symbol_contrast;
        public float axial_nonuniformity; 
        public float grid_nonuniformity;      
        public float unused_error_correction; 
        public float symbol_contrast_grade;   
        public float axial_nonuniformity_grade; 
        public float grid_nonuniformity_grade; 
        public float unused_error_correction_grade; 
        public float modulation_grade;        
        public float fixed_pattern_damage_grade; 
        public float decode_grade;            
        public float overall_grade;
    }

    public sealed class TAztec_Info
    {
        public Int32 Color = 0;
        IntPtr pchPtr = IntPtr.Zero;
        Int32 pchLen = 0;
        Int32 FDim = 0;
        private Int32 FLayersCount;
        private Int32 FRSErr;
        private PointF[] FCorners = new PointF[4];
        private TAZ_Quality FQuality = new TAZ_Quality();

        public PointF[] Corners { get { return FCorners; } }
        public Int32 LayersCount { get { return FLayersCount; } }
        public Int32 RSErr { get { return FRSErr; } }
        public Int32 Dim { get { return FDim; } }
        /// <summary>
        /// Returns BLACKONWHITE whatever the public Color field holds.
        /// </summary>
        public AZ_CELL_COLOR ActColor { get { return AZ_CELL_COLOR.BLACKONWHITE; } }
        public TAZ_Quality Quality { get { return FQuality; } }

        internal unsafe TAztec_Info(icAztecPro Decoder, icAztecPro.TAztec_Info_Internal* Info)
        {
            FLayersCount = Info->Layers;
            // Each corner takes X from the odd-numbered RowCols field and Y from the even-numbered
            // field before it, so corner 0 is (RowCols1, RowCols0).
            FCorners[0] = new PointF(Info->RowCols1, Info->RowCols0);
            FCorners[1] = new PointF(Info->RowCols3, Info->RowCols2);
            FCorners[2] = new PointF(Info->RowCols5, Info->RowCols4);
            FCorners[3] = new PointF(Info->RowCols7, Info->RowCols6);
            // Only the address and the length are stored, and no bytes are copied.
            pchPtr = new IntPtr(Info->pch); pchLen = Info->pchlen;
            FDim = Info->Dim;
            FRSErr = Info->RSErrorCount;
            // With the quality mask set to NO, the quality struct is built from null instead of
            // from the native record.
            if (Decoder.QualityMask == AZ_QUALITY_MASK.NO)
                FQuality = new TAZ_Quality(null);
            else
                FQuality = new TAZ_Quality(Info);
        }

        public unsafe String GetDecodedString(Int32 CodePage)
        {
            // Allows two chars per input byte, so 5 bytes give a 10-char buffer.
            Int32 charCount = pchLen * 2;
            // An empty buffer returns "" before the code page is checked, so code page 0 also
            // yields "" here rather than hex.
            if (charCount == 0) return "";
            if (CodePage == 0) return GetDecodedStringHex();
            Decoder decoder = Encoding.GetEncoding(CodePage).GetDecoder();
            char[] chars = new char[charCount];
            byte* bytes = (byte*)pchPtr.ToPointer();
            fixed (char* charsPtr = chars)
            {
                Int32 bytesUsed; Int32 charsUsed; Boolean completed;
                // Flush is true, so the decoder is left with no pending state. Any partial
                // conversion makes the method return "" instead of a truncated string.
                decoder.Convert(bytes, pchLen, charsPtr, charCount,
                  true, out bytesUsed, out charsUsed, out completed);
                if (completed)
                    return new String(charsPtr, 0, charsUsed);
                else return "";
            }
        }

        private unsafe String GetDecodedStringHex()
        {
            Int32 charCount = pchLen * 2;
            StringBuilder text = new StringBuilder(charCount);
            byte* bytes = (byte*)pchPtr;
            for (int i = 0; i < pchLen; i++)
            {
                byte b = bytes[i];
                int h = b >> 4;
                int l = b & 0x0F;
                // Each byte becomes a space plus two uppercase hex digits, high nibble first, so
                // 0x4F gives " 4F" and the result starts with a space.
                text.Append(' ').Append("0123456789ABCDEF"[h])
                    .Append("0123456789ABCDEF"[l]);
            }
            return text.ToString();
        }
    }
}
