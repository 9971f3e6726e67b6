/*
 * Wraps a native Aztec decoder library through P/Invoke. The constructor connects a decoder handle
 * sized by maximum row and column counts. A native options handle is built lazily from a managed
 * copy of the mode structure: property setters edit that structure and mark it changed, and the
 * next DecodeImage rebuilds the options. DecodeImage then turns the bitmap into a
 * one-byte-per-pixel array and decodes it, and on success Count and Info expose one result.
 * Dispose or the finalizer frees the options first and then disconnects the decoder.
 */
using System;
using System.Runtime.InteropServices;

namespace icDecLibAztec_Net
{
    public partial class icAztecPro : IDisposable
    {
        #region Декодер Azec функции и структуры
        private const string DLL_Name = @"icDecLibAZ.dll";
         
        /// <summary>
        /// Returns the native decoder handle that every options handle is created from, so it must
        /// be connected before any decoding.
        /// </summary>
        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr Connect_AZ_Decoder(
            [In]Int32 maxRow, [In] Int32 maxCol);

        /// <summary>
        /// The handle is passed by ref so the native side can update the caller's variable.
        /// </summary>
        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern void Disconnect_AZ_Decoder(ref IntPtr decoder);

        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 Decode_AZ_Bits(
                                [In] IntPtr options,
                                [In] Int32 rowcount,
                                [In] Int32 colcount,
                                [In] IntPtr pbits
                                );

        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern Int32 Get_AZ_DebugProp(
                                [In] IntPtr options,
                                [In] Int32 PropIndex,
                                [In] Int32 Row,
                                [In] Int32 Col);

        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr Get_AZ_Info(
                                [In] IntPtr options,
                                [In] Int32 InfoIndex);

        /// <summary>
        /// The native side reads this structure field by field, so the order of the nine Int32
        /// fields and the 4-byte packing must stay as declared.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TAZ_OptMode
        {
            public Int32 maxAZCount;
            public Int32 speedMode;
            public Int32 qualityMask;
            public Int32 labelMode;
            public Int32 cellColor;
            public Int32 timeOut;
            public Int32 filterMode;
            public Int32 symbology;
            public Int32 qzMode;
        };

        /// <summary>
        /// Holds the same twelve floats, in the same order, as the quality block that starts at sc
        /// in TAztec_Info_Internal.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        internal struct TAZ_Quality_Internal
        {
            float sc;
            float an;
            float gn;
            float uec;
            float scG;
            float anG;
            float gnG;
            float uecG;
            float modG;
            float fpdG;
            float deG;
            float scanG;
        };

        /// <summary>
        /// Has no StructLayout attribute, but C# structs are laid out sequentially by default, so
        /// field order still matters.
        /// </summary>
        internal struct TAztec_Info_Internal
        {
            public float RowCols0;
            public float RowCols1;
            public float RowCols2;
            public float RowCols3;
            public float RowCols4;
            public float RowCols5;
            public float RowCols6;
            public float RowCols7;
            public Int32 pchlen;
            /// <summary>
            /// A pointer field makes the struct usable only in code compiled with unsafe blocks
            /// enabled.
            /// </summary>
            public unsafe Byte* pch;
            public Int32 RSErrorCount;
            // TAZ_Quality
            public Int32 Dim;
            public Int32 Rune_AZS;
            public Int32 Layers;
            public float sc;
            public float an;
            public float gn;
            public float uec;
            public float scG;
            public float anG;
            public float gnG;
            public float uecG;
            public float modG;
            public float fpdG;
            public float deG;
            public float scanG;
            public Int32 MSGLen;
        }

        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr Create_AZ_Options(
                                [In] IntPtr pDecoder,
                                [In] ref TAZ_OptMode optmode);

        [DllImport(DLL_Name, CallingConvention = CallingConvention.StdCall)]
        internal static extern void Delete_AZ_Options(ref IntPtr pOptions);
        #endregion

        public Int32 timeOut;
        // Параметры декодера Azec
        private TAZ_OptMode optmode;

        /// <summary>
        /// Holds 0 or 1, because DecodeImage sets it to 1 only when it stores a single Info.
        /// </summary>
        private Int32 FCount = 0;
        private IntPtr FOptions = IntPtr.Zero;
        private IntPtr FDecoder = IntPtr.Zero;

        /// <summary>
        /// Starts true, so the first CreateOptions call always builds an options handle, even if no
        /// property was set.
        /// </summary>
        private Boolean optmode_Changed = true;

        /// <summary>
        /// Stays AZ_DISCONNECTED until the first DecodeImage resets it.
        /// </summary>
        private AZ_REJECTION_REASONS FRejectionReason = AZ_REJECTION_REASONS.AZ_DISCONNECTED;
        // Результат
        private TAztec_Info FInfo = null;

        /// <summary>
        /// Connects the decoder and fills optmode with defaults (one symbol, all other modes 0). No
        /// options handle exists until the first DecodeImage.
        /// </summary>
        public icAztecPro(Int32 MaxRowQ, Int32 MaxColQ)
        {
            FDecoder = Connect_AZ_Decoder(MaxRowQ, MaxColQ);
            this.optmode.maxAZCount = 1;
            this.optmode.speedMode = 0;
            this.optmode.cellColor = 0;
            this.optmode.qualityMask = 0;
            this.optmode.labelMode = 0;
            this.optmode.timeOut=0;
            this.optmode.filterMode = 0;
            this.optmode.symbology = 0;
            this.optmode.qzMode = 0;
        }

        #region IDisposable methods

        public void Dispose()
        {
            // Dispose of the managed and unmanaged resources
            Dispose(true);

            // Tell the garbage collector that this type has already been Disposed
            // by calling SuppressFinalize...
            GC.SuppressFinalize(this);
        }

        ~icAztecPro()
        {
            // Call Dispose pattern, but tell it I don't deal with managed resources...
            Dispose(false);
        }

        //this is the underlying method that does the dirty work.
        protected virtual void Dispose(Boolean disposing)
        {
            // Options are released before the decoder they were created from. The decoder handle
            // is zeroed after disconnecting, so a second Dispose call skips the disconnect.
            DeleteOption();
            if (FDecoder != IntPtr.Zero)
            {
                Disconnect_AZ_Decoder(ref FDecoder);
                FDecoder = IntPtr.Zero;
            }
            // Both native handles are released even when called from the finalizer. That is safe
            // only because they are plain IntPtr values and not managed objects.
            if (disposing)
            {
            }
            //и очистим все для сбора мусора
            FInfo = null;
        }
        private void DeleteOption()
        {
            if (FOptions != IntPtr.Zero)
            {
                Delete_AZ_Options(ref FOptions);
            }
        }
        #endregion IDisposable methods
        public Int32 MaxAZCount
        {
            get
            {
                return this.optmode.maxAZCount;
            }
            set
            {
                // Every setter marks the options as changed, so the new value reaches the native
                // side only when the next DecodeImage rebuilds the options handle.
                optmode.maxAZCount = value;
                optmode_Changed = true;
            }
        }
        public AZ_DECODER_SPEED SpeedMode
        {
            get
            {
                return (AZ_DECODER_SPEED)this.optmode.speedMode;
            }
            set
            {
                this.optmode.speedMode = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_LABEL_MODE LabelMode
        {
            get
            {
                return (AZ_LABEL_MODE)this.optmode.labelMode;
            }
            set
            {
                this.optmode.labelMode = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_CELL_COLOR CellColor
        {
            get
            {
                return (AZ_CELL_COLOR)this.optmode.cellColor;
            }
            set
            {
                this.optmode.cellColor = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_FILTER_MODE FilterMode
        {
            get
            {
                return (AZ_FILTER_MODE)this.optmode.filterMode;
            }
            set
            {
                this.optmode.filterMode = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_SYMBOL_MODE Symbology
        {
            get
            {
                return (AZ_SYMBOL_MODE)this.optmode.symbology;
            }
            set
            {
                this.optmode.symbology = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_QUALITY_MASK QualityMask
        {
            get
            {
                // Any nonzero stored mask reads back as ALL. For example, setting a mask whose
                // value is 2 returns ALL from the getter.
                return (this.optmode.qualityMask == 0 ? AZ_QUALITY_MASK.NO : AZ_QUALITY_MASK.ALL);
            }
            set
            {
                this.optmode.qualityMask = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_QZ_MODE QzMode
        {
            get
            {
                return ((AZ_QZ_MODE)this.optmode.qzMode);
            }
            set
            {
                this.optmode.qzMode = (Int32)value;
                optmode_Changed = true;
            }
        }
        public AZ_REJECTION_REASONS Rejection_Reason
        {
            get { return (FRejectionReason); }
        }
        // Число декодированных Штрихкодов
        public Int32 Count
        {
            get { return (FCount); }
        }
        // Декодированный штрихкод
        public TAztec_Info Info
        {
            get { return (FInfo); }
        }
        /// <summary>
        /// Returns the decoder's result code, with Count and Info filled only when that code is
        /// greater than 0.
        /// </summary>
        public Int32 DecodeImage(System.Drawing.Bitmap image)
        {
            if (!CreateOptions())
                return ((Int32)AZ_REJECTION_REASONS.AZ_UNKNOWN);
            Int32 height = image.Height;
            Int32 width = image.Width;
            // One byte per pixel. For example, a 640x480 image gives 307200 bytes, and height and
            // width are later passed along with the array.
            byte[] bitmap = new byte[height * width];
            // установить в массив уровней информацию 
            // из картинки с учетом размера
            jalsaVo.icUtils.BitmapToArray(image, bitmap);
            // Resets the previous result first, so a failed decode never leaves the earlier
            // image's Info or Count visible.
            FInfo = null;
            FCount = 0;
            FRejectionReason = AZ_REJECTION_REASONS.AZ_NotFound_Error;
            Int32 ret = DecodeArray2(bitmap, height, width);
            if (ret>0)
            {
                // Only the first result, index 0, is fetched, even when MaxAZCount is greater than
                // 1.
                FInfo = this.Get_AZ_Info(0);
                FCount = 1;
            }
            return (ret);
        }
         #region Debug Properties
        /// <summary>
        /// Reads through FOptions, which stays IntPtr.Zero until a DecodeImage call has built the
        /// options. The result therefore reflects the last decode run with the current options.
        /// </summary>
        public Int32 GetDebugProperty(Int32 PropIndex, Int32 Row, Int32 Col)
        {
                return (Get_AZ_DebugProp(FOptions, PropIndex, Row, Col));
        }
        #endregion
        // Дескриптор параметров декодера
        private Boolean CreateOptions()
        {
            if (optmode_Changed)
            {
                // The old native options are freed before a new set is created from the updated
                // optmode.
                DeleteOption();
                // Clearing FOptions is what makes the check below fall through to Create_AZ_Options
                // after a change.
                FOptions = IntPtr.Zero;
            }
            // When nothing changed, the existing handle is reused, and repeated decodes create no
            // new native options.
            if (FOptions != IntPtr.Zero)
                return (true);
            // The native options are built from a copy of optmode and tied to FDecoder, so FDecoder
            // must be connected first.
            FOptions = Create_AZ_Options(FDecoder, ref optmode);
            // The flag is cleared only after Create_AZ_Options has run, so the rebuild happens
            // just once per batch of property changes.
            optmode_Changed = false;
            return (true);
        }
    };
}
