using PelraTra.Constants;

namespace PelraTra.Entities
{
    /// <summary>
    /// The RESOLUTION setting's codes, 1 to 9, as the views switch on them.
    /// </summary>
    public enum Resolutions
    {
        _800 = Resolution._800_600_8_SLOTS,
        _1024 = Resolution._1024_768_8_SLOTS,
        _1280 = Resolution._1280_1024_8_SLOTS,
        _1366 = Resolution._1366_768_8_SLOTS,
        _1920 = Resolution._1920_1080_8_SLOTS,
        _1920_16 = Resolution._1920_1080_16_SLOTS,
        _1366_16 = Resolution._1366_768_16_SLOTS,
        _1280_16 = Resolution._1280_1024_16_SLOTS,
        _1920_32 = Resolution._1920_1080_32_SLOTS
    }
}
