// Stand-in for the native Aztec decoder icDecLibAZ.dll, which can't be had: the same seven C
// exports that icAztecPro imports, with the decoding handed to zxing-cpp (1.4).
// Left out: zxing-cpp 1.4 reads one symbol near the middle of the picture, whatever maxAZCount
// allows; what it does not report stays 0 in each record (RSErrorCount, Dim, Rune_AZS, Layers).
// Of the quality figures only the symbol contrast and its grade are measured (when qualityMask is
// not 0): the others need a grading that no served package does, and stay 0. speedMode, labelMode,
// filterMode, symbology, qzMode and timeOut are kept with the options and not used.
#include <algorithm>
#include <cstdint>
#include <vector>
#include <ZXing/ReadBarcode.h>

struct TAZ_OptMode
{
    int32_t maxAZCount, speedMode, qualityMask, labelMode, cellColor, timeOut, filterMode,
        symbology, qzMode;
};

// Laid out as icAztecPro.TAztec_Info_Internal.
struct TAztec_Info
{
    float RowCols[8];
    int32_t pchlen;
    const uint8_t* pch;
    int32_t RSErrorCount, Dim, Rune_AZS, Layers;
    float sc, an, gn, uec, scG, anG, gnG, uecG, modG, fpdG, deG, scanG;
    int32_t MSGLen;
};

struct TDecoder
{
    int32_t maxRow, maxCol;
};

struct TOptions
{
    TDecoder* decoder;
    TAZ_OptMode mode;
    // The last decode: its symbols, whose bytes the records point into, and the records.
    ZXing::Results results;
    std::vector<TAztec_Info> infos;
    // The last picture decoded, for Get_AZ_DebugProp.
    std::vector<uint8_t> picture;
    int32_t rows, cols;
};

enum { AZ_NotFound_Error = -1, AZ_Data_RS_Error = -8, AZ_NOMEMORY = -99 };
enum { BLACKONWHITE = 0, WHITEONBLACK = 1, ANY = 2 };

static ZXing::Results Read(const TOptions* o, const std::vector<uint8_t>& pixels)
{
    ZXing::DecodeHints hints;
    hints.setFormats(ZXing::BarcodeFormat::Aztec);
    hints.setMaxNumberOfSymbols(o->mode.maxAZCount);
    hints.setReturnErrors(true);
    return (ZXing::ReadBarcodes(ZXing::ImageView(pixels.data(), o->cols, o->rows, ZXing::ImageFormat::Lum), hints));
}

// Symbol contrast, in percent, from the grey levels inside the symbol's corners.
static float SymbolContrast(const TOptions* o, const ZXing::Position& p)
{
    int32_t lowest = 255, highest = 0;
    for (int32_t row = 0; row < o->rows; row++)
    {
        for (int32_t col = 0; col < o->cols; col++)
        {
            int sides = 0;
            for (int i = 0; i < 4; i++)
            {
                ZXing::PointI a = p[i], b = p[(i + 1) % 4];
                long cross = (long)(b.x - a.x) * (row - a.y) - (long)(b.y - a.y) * (col - a.x);
                sides += (cross > 0) - (cross < 0);
            }
            if (sides == 4 || sides == -4)
            {
                lowest = std::min<int32_t>(lowest, o->picture[(size_t)row * o->cols + col]);
                highest = std::max<int32_t>(highest, o->picture[(size_t)row * o->cols + col]);
            }
        }
    }
    return (highest < lowest ? 0 : (highest - lowest) / 255.0f * 100);
}

static bool AnyValid(const ZXing::Results& results)
{
    for (const ZXing::Result& r : results)
    {
        if (r.isValid())
            return (true);
    }
    return (false);
}

extern "C"
{
    void* Connect_AZ_Decoder(int32_t maxRow, int32_t maxCol)
    {
        return (new TDecoder{maxRow, maxCol});
    }

    void Disconnect_AZ_Decoder(void** decoder)
    {
        delete (TDecoder*)*decoder;
        *decoder = nullptr;
    }

    void* Create_AZ_Options(void* decoder, const TAZ_OptMode* optmode)
    {
        return (new TOptions{(TDecoder*)decoder, *optmode});
    }

    void Delete_AZ_Options(void** options)
    {
        delete (TOptions*)*options;
        *options = nullptr;
    }

    int32_t Decode_AZ_Bits(void* options, int32_t rows, int32_t cols, const uint8_t* bits)
    {
        TOptions* o = (TOptions*)options;
        o->results.clear();
        o->infos.clear();
        if (rows > o->decoder->maxRow || cols > o->decoder->maxCol)
            return (AZ_NOMEMORY);
        o->picture.assign(bits, bits + (size_t)rows * cols);
        o->rows = rows;
        o->cols = cols;
        ZXing::Results found;
        if (o->mode.cellColor != WHITEONBLACK)
            found = Read(o, o->picture);
        if (o->mode.cellColor == WHITEONBLACK || (o->mode.cellColor == ANY && !AnyValid(found)))
        {
            std::vector<uint8_t> inverted(o->picture);
            for (uint8_t& v : inverted)
                v = 255 - v;
            found = Read(o, inverted);
        }
        bool rsError = false;
        for (ZXing::Result& r : found)
        {
            if (r.isValid())
                o->results.push_back(std::move(r));
            else if (r.error().type() == ZXing::Error::Checksum)
                rsError = true;
        }
        for (const ZXing::Result& r : o->results)
        {
            TAztec_Info info = {};
            for (int i = 0; i < 4; i++)
            {
                info.RowCols[2 * i] = r.position()[i].y;
                info.RowCols[2 * i + 1] = r.position()[i].x;
            }
            info.pch = r.bytes().data();
            info.pchlen = info.MSGLen = (int32_t)r.bytes().size();
            if (o->mode.qualityMask != 0)
            {
                info.sc = SymbolContrast(o, r.position());
                info.scG = info.sc >= 70 ? 4 : info.sc >= 55 ? 3 : info.sc >= 40 ? 2 : info.sc >= 20 ? 1 : 0;
            }
            o->infos.push_back(info);
        }
        if (o->infos.empty())
            return (rsError ? AZ_Data_RS_Error : AZ_NotFound_Error);
        return ((int32_t)o->infos.size());
    }

    void* Get_AZ_Info(void* options, int32_t index)
    {
        TOptions* o = (TOptions*)options;
        if (index < 0 || index >= (int32_t)o->infos.size())
            return (nullptr);
        return (&o->infos[index]);
    }

    int32_t Get_AZ_DebugProp(void* options, int32_t PropIndex, int32_t Row, int32_t Col)
    {
        TOptions* o = (TOptions*)options;
        if (o == nullptr || PropIndex != 0 || Row < 0 || Col < 0 || Row >= o->rows || Col >= o->cols)
            return (-1);
        return (o->picture[(size_t)Row * o->cols + Col]);
    }
}
