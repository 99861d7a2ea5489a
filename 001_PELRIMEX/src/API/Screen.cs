using PELRIMEX.Library;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace PELRIMEX.API
{
    /// <summary>
    /// Static wrappers over user32 and gdi32 for monitor queries, monitor power, and screen pixel
    /// reads on the desktop device context.
    /// </summary>
    public sealed class Screen
    {
        private static System.IntPtr HDC;
        private static uint Pixel;

        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        private static readonly IntPtr SC_MONITORPOWER = new IntPtr(0xF170);
        private static readonly uint WM_DISPLAYCHANGE = 126u;
        private static readonly uint WM_SYSCOMMAND = 274u;

        private const int MONITOR_DEFAULTTONEAREST = 0x00000002;

        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
        static extern System.IntPtr MonitorFromWindow(System.IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "GetMonitorInfo", SetLastError = true)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfo lpmi);
        [DllImport("User32.dll", EntryPoint = "GetMonitorInfo", CharSet = CharSet.Auto)]
        static extern bool GetMonitorInfo(HandleRef hMonitor,
            [In, Out] MonitorInfoExClass info);
        [DllImport("user32.dll", EntryPoint = "GetMonitorInfo")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MonitorInfoEx lpmi);
        [DllImport("User32.dll", EntryPoint = "MonitorFromPoint", ExactSpelling = true)]
        private static extern IntPtr MonitorFromPoint(POINTSTRUCT pt, int flags);
        [DllImport("user32.dll", EntryPoint = "EnumDisplayMonitors")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessage(IntPtr hWnd, uint wMsg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);


        public class ScreenInfo
        {
            public string Availability { get; set; }
            public string ScreenHeight { get; set; }
            public string ScreenWidth { get; set; }
            public Rect ScreenArea { get; set; }
            public Rect WorkArea { get; set; }
        }

        public class ScreenInfoCollection : System.Collections.Generic.List<ScreenInfo>
        { }

        private enum MonitorState
        {
            ON = -1, OFF = 2, STANDBY = 1
        }

        private static IntPtr ActiveMonitorHandle()
        {
            // Nearest-monitor lookup always yields a monitor, even when the active window spans
            // screens or lies off-screen.
            return MonitorFromWindow(Windows.GetActiveWind(), Screen.MONITOR_DEFAULTTONEAREST);
        }

        public static void TurnMonitorOff(IntPtr windowHandle)
        {
            // PostMessage returns without waiting for the window to handle it.
            Screen.PostMessage(windowHandle, WM_SYSCOMMAND, SC_MONITORPOWER, new IntPtr((int)MonitorState.OFF));
        }
        public static void TurnMonitorOff()
        {
            // SendMessage needs a real window; reading Handle forces the new Form to create one.
            // This call blocks until the message is handled, and the form is disposed after.
            using (Form f = new Form())
                Screen.SendMessage(f.Handle, WM_SYSCOMMAND, SC_MONITORPOWER, new IntPtr((int)MonitorState.OFF));
        }


        public static int ActiveMonitorHeight()
        {
            MonitorInfo monitorInfo = new MonitorInfo();
            // The size field must be set before GetMonitorInfo, which uses it to decide how much
            // of the structure to fill.
            monitorInfo.Size = Marshal.SizeOf(monitorInfo);
            if (GetMonitorInfo(ActiveMonitorHandle(), ref monitorInfo))
            {
                return monitorInfo.Monitor.Bottom - monitorInfo.Monitor.Top;
            }
            throw new Exception(Marshal.GetLastWin32Error().ToString());
        }

        public static Rectangle ActiveMonitorBounds()
        {
            MonitorInfo monitorInfo = new MonitorInfo();
            monitorInfo.Size = Marshal.SizeOf(monitorInfo);
            if (GetMonitorInfo(ActiveMonitorHandle(), ref monitorInfo))
            {
                return Rectangle.FromLTRB(monitorInfo.Monitor.Left, monitorInfo.Monitor.Top, monitorInfo.Monitor.Right, monitorInfo.Monitor.Bottom);
            }
            throw new Exception(Marshal.GetLastWin32Error().ToString());
        }

        public static void PostDisplayChanged()
        {
            // This broadcast reaches every top-level window, with both parameters zero.
            PostMessage(HWND_BROADCAST, WM_DISPLAYCHANGE, IntPtr.Zero, IntPtr.Zero);
        }
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,
        }
        public static Rectangle PrimaryScreenBounds()
        {
            foreach (ScreenInfo item in GetScreens())
            {
                // Availability holds the monitor flags as a string, and a flag value of 1 marks
                // the primary monitor. If no monitor has that flag, an empty rectangle is
                // returned.
                if (item.Availability == "1")
                {
                    return new Rectangle(item.ScreenArea.Left, item.ScreenArea.Top, item.ScreenArea.Right, item.ScreenArea.Bottom);
                }
            }
            return new Rectangle();
        }

        public static ScreenInfoCollection GetScreens()
        {
            ScreenInfoCollection col = new ScreenInfoCollection();
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                delegate (IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData)
                {
                    MonitorInfo mi = new MonitorInfo();
                    mi.Size = Marshal.SizeOf(mi);
                    bool success = GetMonitorInfo(hMonitor, ref mi);
                    if (success)
                    {
                        ScreenInfo sc = new ScreenInfo();
                        sc.ScreenWidth = (mi.Monitor.Right - mi.Monitor.Left).ToString();
                        sc.ScreenHeight = (mi.Monitor.Bottom - mi.Monitor.Top).ToString();
                        sc.ScreenArea = mi.Monitor;
                        sc.WorkArea = mi.WorkArea;
                        sc.Availability = mi.Flags.ToString();
                        col.Add(sc);
                    }
                    // Returning true keeps the enumeration going. A monitor whose info cannot be
                    // read is left out of the list instead of stopping it.
                    return true;
                }, IntPtr.Zero);
            return col;
        }

        public static int GetScreenCount()
        {
            return GetScreens().Count;
        }
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        private static extern IntPtr GetDC(IntPtr hwnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

        [DllImport("gdi32.dll", EntryPoint = "GetPixel")]
        private static extern uint GetPixel(IntPtr hdc, int nXPos, int nYPos);

        public static Color GetPixelColorAt(int x, int y)
        {
            Screen.HDC = Screen.GetDC(IntPtr.Zero);
            Screen.Pixel = Screen.GetPixel(Screen.HDC, x, y);
            // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the low byte; for
            // example 0x00336699 gives R=0x99, G=0x66, B=0x33.
            int R = (int)(Screen.Pixel & 255);
            int G = (int)((Screen.Pixel & 65280) >> 8);
            int B = (int)((Screen.Pixel & 16711680) >> 16);

            ReleaseDC(IntPtr.Zero, HDC);
            return System.Drawing.Color.FromArgb(R, G, B);
        }
        public static ulong UInt64Hash(Rectangle area, int jump)
        {
            HDC = GetDC(IntPtr.Zero);
            ulong hash = 0;
            int width = area.Width;
            int height = area.Height;
            // The step is forced to at least 2. Sampling starts one step inside the area, so the
            // first row and column are never read; a 100x100 area with jump 10 reads X and Y from
            // 10 to 90, which is 81 pixels.
            if (jump < 2) jump = 2;
            for (int X = area.X + jump; X < area.X + width; X = X + jump)
                for (int Y = area.Y + jump; Y < area.Y + height; Y = Y + jump)
                    hash = hash + GetPixel(HDC, X, Y);

            ReleaseDC(IntPtr.Zero, HDC);

            return hash;
        }

        public static float GetScreenScalingFactor()
        {
            using Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            int LogicalScreenHeight = GetDeviceCaps(desktop,
                (int)Screen.DeviceCap.VERTRES);
            int PhysicalScreenHeight = GetDeviceCaps(desktop,
                (int)Screen.DeviceCap.DESKTOPVERTRES);
            g.ReleaseHdc(desktop);

            // This is physical lines divided by logical lines; for example 1080 / 720 gives 1.5.
            // If the logical height is 0, the float division returns Infinity or NaN rather than
            // throwing.
            return (float)PhysicalScreenHeight / LogicalScreenHeight;
        }
    }
}
