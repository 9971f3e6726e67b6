using System;

namespace icDecLibAztec_Net
{
    public partial class icAztecPro
    {
        /// <summary>
        /// Decodes one grey byte a pixel, row by row. A negative return becomes the rejection
        /// reason, a positive one AZ_OK; 0 leaves the reason that DecodeImage set.
        /// </summary>
        private unsafe Int32 DecodeArray2(Byte[] bits, Int32 rowcount, Int32 colcount)
        {
            Int32 ret;
            fixed (Byte* p = bits)
            {
                ret = Decode_AZ_Bits(FOptions, rowcount, colcount, new IntPtr(p));
            }
            if (ret < 0)
                FRejectionReason = (AZ_REJECTION_REASONS)ret;
            else if (ret > 0)
                FRejectionReason = AZ_REJECTION_REASONS.AZ_OK;
            return (ret);
        }

        /// <summary>
        /// The InfoIndex-th symbol of the last decode, or null when the decoder has none.
        /// </summary>
        private unsafe TAztec_Info Get_AZ_Info(Int32 InfoIndex)
        {
            IntPtr p = Get_AZ_Info(FOptions, InfoIndex);
            if (p == IntPtr.Zero)
                return (null);
            return (new TAztec_Info(this, (TAztec_Info_Internal*)p));
        }
    };
}
