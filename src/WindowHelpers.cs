/*
 * Finds the screen under a point and reads its size, using user32 calls together with the Windows
 * Forms Screen class. GetCursorPosition supplies a point, which CurrentScreen, CurrentScreenName
 * and CurrentScreenIndex map to a screen through Screen.FromPoint. ScreenRealRes reads the pixel
 * size of the current display mode by device name, and ScreenVirtualRes reads the Bounds size by
 * index into Screen.AllScreens.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using LoopCalc.Models;

namespace LoopCalc
{
    /// <summary>
    /// Interaction logic for child MULTI MONITOR windows
    /// </summary>
    public static class WindowHelpers
    {
        /// <summary>
        /// When passed as the mode number to EnumDisplaySettings, this value asks for the mode now
        /// in use rather than an entry from the list of supported modes.
        /// </summary>
        private const int ENUM_CURRENT_SETTINGS = -1;

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            /// <summary>
            /// Lets GetCursorPosition return the native struct directly as a WPF Point.
            /// </summary>
            public static implicit operator Point(POINT point)
            {
                return new Point(point.X, point.Y);
            }
        }

        // Get cursor position
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos(out POINT lpPoint);

        // Get curent display settings
        [DllImport("user32.dll")]
        public static extern bool EnumDisplaySettings(
            string lpszDeviceName,
            int iModeNum,
            ref DEVMODE lpDevMode
        );

        public static string CurrentScreen(int mouseX, int mouseY)
        {
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(mouseX, mouseY)).ToString();
        }

        public static string CurrentScreenName(int mouseX, int mouseY)
        {
            return System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(mouseX, mouseY)).DeviceName;
        }

        public static int CurrentScreenIndex(int mouseX, int mouseY)
        {
            int returnval = 0;
            string devname = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(mouseX, mouseY)).DeviceName;
            // Only the last character of the device name is read. A name ending in '2' gives 2 and
            // then index 1; a last character that is not in ModelHardware.Numbers counts as 1,
            // giving index 0.
            char numchar = devname[devname.Length - 1];

            if (!ModelHardware.Numbers.Contains(numchar)) returnval = 1;
            else returnval = numchar - '0';

            return returnval - 1;
        }

        // Get cursor position
        public static Point GetCursorPosition()
        {
            POINT lpPoint;
            // If GetCursorPos fails, the out struct is set to (0, 0), so callers still get a
            // point: the top-left corner of the primary screen.
            if (!GetCursorPos(out lpPoint))
            {
                lpPoint.X = 0;
                lpPoint.Y = 0;
            }
            return lpPoint;
        }

        public static POINT ScreenRealRes(string deviceName)
        {
            POINT monitorRes = new POINT();

            DEVMODE dm = new DEVMODE();
            // dmSize must hold the managed struct size before the call, because
            // EnumDisplaySettings reads it to learn how much of the structure it may fill.
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            //Enum display modes
            EnumDisplaySettings(deviceName, ENUM_CURRENT_SETTINGS, ref dm);

            monitorRes.X = dm.dmPelsWidth;
            monitorRes.Y = dm.dmPelsHeight;
            return monitorRes;
        }

        public static POINT ScreenVirtualRes(int deviceIndex)
        {
            // return value
            POINT monitorRes = new POINT();

            System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
            // deviceIndex must lie within AllScreens, or the array access throws
            // IndexOutOfRangeException.
            monitorRes.X = screens[deviceIndex].Bounds.Width;
            monitorRes.Y = screens[deviceIndex].Bounds.Height;

            return monitorRes;
        }

        /// <summary>
        /// Structure for storing display settings 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]    // For file  user32.dll ..
        public struct DEVMODE
        {
            /// <summary>
            /// The field order and sizes follow the native display-settings structure, and changing
            /// any field shifts every field after it. With CharSet.Ansi, each ByValTStr name takes
            /// 32 single-byte characters.
            /// </summary>
            private const int CCHDEVICENAME = 32;
            private const int CCHFORMNAME = 32;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHDEVICENAME)]
            public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;

            /// <summary>
            /// Position, orientation and fixed output sit where the native structure has the
            /// display variant of a union. ScreenOrientation is an int-sized enum, matching the
            /// native field's width.
            /// </summary>
            public int dmPositionX;
            public int dmPositionY;

            public System.Windows.Forms.ScreenOrientation dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = CCHFORMNAME)]
            public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }
    }   // END OF STATIC CLASS WindowHelpers
}   // END OF NAMESPACE LoopCalc
