/*
 * Integer codes, each pairing a screen size with a slot count of 8, 16 or 32.
 */
namespace PelraTra.Constants
{
    public static class Resolution
    {
        public const int _800_600_8_SLOTS = 1;
        public const int _1024_768_8_SLOTS = 2;
        public const int _1280_1024_8_SLOTS = 3;

        public const int _1366_768_8_SLOTS = 4;
        public const int _1920_1080_8_SLOTS = 5;

        /// <summary>
        /// Codes do not follow size order: 6 to 8 list the 16-slot layouts from largest to smallest
        /// screen.
        /// </summary>
        public const int _1920_1080_16_SLOTS = 6;
        public const int _1366_768_16_SLOTS = 7;
        public const int _1280_1024_16_SLOTS = 8;

        public const int _1920_1080_32_SLOTS = 9;
    }
}
