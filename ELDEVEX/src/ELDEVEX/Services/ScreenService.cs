/*
 * Wraps the primary display's pixel size in a Win32 DEVMODE record and exposes user32's
 * ChangeDisplaySettings, which takes such a record by reference to switch the mode. The struct
 * mirrors the native ANSI record field for field, so it marshals straight into that call.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ELDEVEX.Services
{
    /// <summary>
    /// Reads the display's size and switches its mode when the program scales its window.
    /// </summary>
    public static class ScreenService
    {
        /// <summary>
        /// The primary display's current width and height.
        /// </summary>
        public static DEVMODE GetCurrentSettings()
        {
            // Only the size, width and height are filled; every other field keeps its zero
            // default. A 1920 by 1080 primary screen gives dmPelsWidth 1920 and dmPelsHeight 1080.
            var bounds = Screen.PrimaryScreen.Bounds;
            return new DEVMODE()
            {
                dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)),
                dmPelsWidth = (uint)bounds.Width,
                dmPelsHeight = (uint)bounds.Height
            };
        }

        /// <summary>
        /// Returns one of Windows' DISP_CHANGE codes, zero meaning the change succeeded.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);
    }

    /// <summary>
    /// Win32's display mode record, in its native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct DEVMODE
    {
        /// <summary>
        /// With the Ansi charset each 32-character name is stored inline as 32 bytes, and the
        /// fields must keep this order for the native layout to line up.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        public int dmPositionX;
        public int dmPositionY;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public uint dmBitsPerPel;
        public uint dmPelsWidth;
        public uint dmPelsHeight;
        public uint dmDisplayFlags;
        public uint dmDisplayFrequency;
        public uint dmICMMethod;
        public uint dmICMIntent;
        public uint dmMediaType;
        public uint dmDitherType;
        public uint dmReserved1;
        public uint dmReserved2;
        public uint dmPanningWidth;
        public uint dmPanningHeight;
    }
}
