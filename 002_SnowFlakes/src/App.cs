/*
 * Holds the snow simulation's shared settings as static fields on App, and defines Flake, one
 * falling snowflake image on the shared canvas CV. At startup App loads saved settings, registers
 * with Sett, spins a set of 24 tray icons with a timer, shows the snow window and runs the
 * dispatcher until shutdown. Flake reads App.Rand, App.CV, App.RandFlakeX and the wind area
 * fields, so Rand and CV must be set before any flake is created. Each call to Flake.Update moves
 * the flake down one gravity step, rotates it, and removes its image once it leaves the allowed
 * area.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Resources;
using Microsoft.Win32;
using PELRIMEX;
using Interface = PELRIMEX.Interface;
using static PELRIMEX.IO.Try;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

using WinForms = System.Windows.Forms;
using SnowFlakes.Properties;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;

namespace SnowFlakes
{
    public partial class App : Application
    {
        internal static Random RandFlakeX = new Random();
        internal static int UpdateInterval = 50;
        /// <summary>
        /// The upper bound on flakes grows with the virtual screen size, for example 1920 + 1080 =
        /// 3000 on a single full HD monitor.
        /// </summary>
        internal static int MaxFlakes = WinForms.SystemInformation.VirtualScreen.Width + WinForms.SystemInformation.VirtualScreen.Height;
        internal static double Gravity = 1;
        internal static double FlakeMass = 1;
        internal static double WindSpeed = 0.1;
        internal static double Opacity = 0.7;
        internal static double AreaLeft = 0;
        internal static double AreaRight = 0;
        internal static int FlakeCount = 0;
        internal static int DropRate = 1;
        internal static int WindCycle = 0;
        internal static WindType Wind = WindType.Random;
        internal WinForms.NotifyIcon NIcon = new WinForms.NotifyIcon();
        internal WindowSnow SnowWindow;

        internal static Random Rand { get; set; }
        internal static Canvas CV { get; set; }

        /// <summary>
        /// Builds a number from the clock's current millisecond instead of a Random, stepping it by
        /// the current second (at least 1) until it fits. For example, min 100, max 200, ms 40 and
        /// s 30 gives 40, 70, then 100.
        /// </summary>
        internal static int MsRand(int min, int max)
        {
            var now = DateTime.Now;
            int ms = now.Millisecond;
            int s = Math.Max(now.Second, 1);
            while (ms < min)
            {
                ms += s;
            }

            while (ms > max)
            {
                ms -= s;
            }

            // Stepping down can jump below min when the step is large. For example, min 100, max
            // 110, step 59 and ms 500 ends at 87, so min is returned instead.
            return ms < min ? min : ms;
        }

        /// <summary>
        /// Gives a uniform value in [min, max). For example, min 2, max 5 and NextDouble 0.5 gives
        /// 3.5.
        /// </summary>
        internal static double RandD(double min, double max)
        {
            return min + Rand.NextDouble() * (max - min);
        }

        internal static double RandD(Random rand, double min, double max)
        {
            return min + rand.NextDouble() * (max - min);
        }

        internal static BitmapImage BmpToBmpIm(Bitmap bmp)
        {
            // The stream stays open because the BitmapImage keeps it as its source.
            var stream = new System.IO.MemoryStream();
            bmp.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
            var image = new BitmapImage();
            image.BeginInit();
            // Save leaves the position at the end of the stream, so it is rewound before the image
            // reads from it.
            stream.Seek(0, SeekOrigin.Begin);
            image.StreamSource = stream;
            image.EndInit();
            return image;
        }

        internal static bool ReadSet()
        {
            // When the app is not licensed, nothing is read and the built-in defaults stay, yet
            // the method still reports success.
            if(Sett.Licensed)
            {
                try
                {
                    using BinaryReader s = BR(Sett.File($"{Sett.AppID}.dat"), out int f);

                    // Values are read only when BR reports a zero flag. Otherwise the defaults are
                    // kept and true is still returned. The field order must match WriteSet
                    // exactly.
                    if (f == 0)
                    {
                        Gravity = s.ReadDouble();
                        FlakeMass = s.ReadDouble();
                        WindSpeed = s.ReadDouble();
                        Opacity = s.ReadDouble();
                        FlakeCount = s.ReadInt32();
                        DropRate = s.ReadInt32();
                        Wind = (WindType)s.ReadByte();
                        WindCycle = s.ReadInt32();
                    }
                    return true;
                }
                catch (Exception e)
                {
                    // A read failure, such as a truncated file, is shown to the user, and false is
                    // returned.
                    Interface.UI.Say(e);
                }
                return false;
            }
            return true;
        }

        internal static bool WriteSet()
        {
            if (Sett.Licensed)
            {
                try
                {
                    using BinaryWriter bw = Data.BW;
                    // Writes the fields in the same order ReadSet reads them. Wind is written as a
                    // single byte to match its ReadByte.
                    return 
                        Write(
                            bw, 
                            () =>
                            {
                                bw.Write(Gravity);
                                bw.Write(FlakeMass);
                                bw.Write(WindSpeed);
                                bw.Write(Opacity);
                                bw.Write(FlakeCount);
                                bw.Write(DropRate);
                                bw.Write(Convert.ToByte(Wind));
                                bw.Write(WindCycle);
                            }, 
                            Sett.File($"{Sett.AppID}.dat"));
                }
                catch (Exception e)
                {
                    Interface.UI.Say(e);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passed to Sett.Set as a callback; sets up the "Start" IPC channel that the watcher below
        /// reacts to.
        /// </summary>
        internal static void CreateIpcFiles()
        {
            CreateIpcFilesCon("Start");
        }

        internal App()
        {
            // The handlers are attached here; startup work runs only when the Startup event fires.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            Startup += App_Startup;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Sett.Run takes the run path for the first instance. A later instance takes the no
            // path, which signals the running instance and exits.
            Sett.Run
            (
                appIcon: SnowFlakes.Properties.Resources.icon64,
                run: () =>
                {
                    ReadSet();
                    Sett.Set(
                        SnowFlakes.Properties.Resources.ResourceManager,
                        false,
                        CreateIpcFiles,
                        (object s, FileSystemEventArgs e) =>
                        {
                            // A "Start" signal from a second launch opens the settings form in
                            // this instance.
                            if (IPC.Is(e, "Start"))
                                ShowSet();
                        });

                    var resourceManager = new ResourceManager(typeof(Resources));
                    Icon[] Icons = new Icon[24];
                    // Resources named like icon64x..._N are placed at index N. int.Parse or the
                    // array index throws if the suffix is not a number from 0 to 23.
                    foreach(System.Collections.DictionaryEntry res in resourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentUICulture, true, true))
                    {
                        string s = res.Key.ToString();
                        if (s.StartsWith("icon64x"))
                            Icons[int.Parse(s.Split('_')[1])] = (Icon)res.Value;
                    }

                    // State captured by the timer lambda: the spin direction, the current frame
                    // and the number of ticks left in this spin.
                    bool clockwise = false;
                    int IconIndex = 0;
                    int spins = 10;
                    DispatcherTimer timerIcon = new DispatcherTimer() { Interval = TimeSpan.FromMilliseconds(100) };
                    timerIcon.Tick += (object s, EventArgs e) =>
                    {
                        if(clockwise)
                        {
                            // Frames wrap around, so the 24 icons loop as one rotation in either
                            // direction.
                            if (++IconIndex > 23)
                                IconIndex = 0;
                        }
                        else
                        {
                            if (--IconIndex < 0)
                                IconIndex = 23;
                        }
                        NIcon.Icon = Icons[IconIndex];
                        // When a spin ends, a new direction and a length of 10–49 ticks are
                        // chosen. An interval of 150–199 (50 of the 150 possible values) stops the
                        // spinning until the mouse next moves over the icon, and the interval is
                        // reset to 100 ms for that restart.
                        if (--spins == 0)
                        {
                            clockwise = Rand.Next(2) == 0;
                            spins = Rand.Next(10, 50);
                            int interval = Rand.Next(50, 200);
                            if (interval < 150)
                                timerIcon.Interval = TimeSpan.FromMilliseconds(interval);
                            else
                            {
                                timerIcon.Stop();
                                timerIcon.Interval = TimeSpan.FromMilliseconds(100);
                            }
                        }
                    };
                    NIcon.Text = Sett.Product;

                    NIcon.MouseClick += NIcon_MouseClick;
                    NIcon.Icon = Icons[0];
                    NIcon.Visible = true;
                    // Hovering over the tray icon restarts the spin animation if it had stopped.
                    NIcon.MouseMove += (object s, WinForms.MouseEventArgs e) =>
                    {
                        timerIcon.Start();
                    };
                    timerIcon.Start();

                    SnowWindow = new WindowSnow(this);
                    SnowWindow.Closed += SnowWindow_Closed;
                    SnowWindow.Show();
                    SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
                    // Sett.Run releases the single-instance lock and unhooks the events as soon
                    // as this returns, so the dispatcher runs here until the program shuts down.
                    Dispatcher.Run();
                },
                no: () =>
                {
                    IPC.SendAppRuns();
                    Environment.Exit(0);
                },
                remEvents: () =>
                {
                    SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
                }
            );
        }

        internal void SetWindType(WindType wind)
        {
            // Assigns Wind and widens the spawn range by 100 px on the windward side, which
            // Flake's constructor adds to the canvas bounds.
            if ((Wind = wind) == WindType.Left)
            { 
                AreaLeft = -100;
                AreaRight = 0;
            }
            else if (Wind == WindType.Right)
            {
                AreaLeft = 0;
                AreaRight = 100;
            }
            else
            {
                AreaLeft = AreaRight = 0;
            }
        }

        internal void ShowAbout(bool showHelp = false) => Interface.UI.ShowAbout(showHelp);

        internal void ShowSet()
        {
            Type t = typeof(FormSet);
            // A new settings form is made only when an existing one could not be activated and
            // none is open. The modal form is disposed after it closes.
            if (!Interface.Forms.Activate(t) && !Interface.Forms.IsOpen(t))
            {
                FormSet f = new FormSet(this);
                using (f) f.ShowDialog(); 
            }
        }

        internal void Quit()
        {
            SnowWindow?.Close();
            // Disposing the tray icon removes it from the notification area before the process
            // exits.
            NIcon?.Dispose();
            Environment.Exit(0);
        }

        private void NIcon_MouseClick(object sender, WinForms.MouseEventArgs e) => ShowSet();

        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e) => SnowWindow.Update(true);

        private void SnowWindow_Closed(object sender, EventArgs e) => SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // The static SystemEvents handler is removed first, so it cannot fire on a window that
            // is shutting down. The app then exits with code 1.
            SystemEvents.DisplaySettingsChanged -= SystemEvents_DisplaySettingsChanged;
            MessageBox.Show(e.Exception.Message + Environment.NewLine + e.Exception.StackTrace);
            Shutdown(1);
        }
    }

    class Flake
    {
        public double X;
        public double Y;
        public double ImMiddle;
        public double RotationAngle;
        public int RotationSteps;
        public bool Tiny;
        public bool Big;
        public bool FarFlake;
        public bool RotateClockwise;
        public bool SideMove;
        public bool Rotate;
        public System.Windows.Controls.Image Im;
        /// <summary>
        /// Each flake has its own Random, used to pick new rotation step counts.
        /// </summary>
        public Random Rand;
        /// <summary>
        /// Every story is stepped once per Update, before the flake falls.
        /// </summary>
        public List<IStory> Stories = new List<IStory>();

        public Flake(BitmapImage im)
        {
            Rand = new Random();

            // Image height sets the flake class: under 9 is tiny, exactly 15 is big. Eight of nine
            // tiny flakes become far flakes and are drawn at App.Opacity.
            Tiny = im.Height < 9;
            FarFlake = Tiny && App.Rand.Next(9) != 0;
            Big = im.Height == 15;
            RotationSteps = Rand.Next(15, 90);
            RotateClockwise = App.Rand.Next(2) == 1;
            ImMiddle = im.Height * 0.5;
            Im = new System.Windows.Controls.Image
            {
                Source = im,
                Opacity = FarFlake ? App.Opacity : 1
            };
            // The flake starts one image height above the top edge, so it slides in from
            // off-screen.
            Y = im.Height * -1;
            // The left bound adds the negative start Y to AreaLeft. For example, height 8, left
            // wind and width 1920 gives Next(-108, 1920). Next throws if the lower bound exceeds
            // the upper.
            X = App.RandFlakeX.Next((int)(Y + App.AreaLeft), (int)(App.CV.ActualWidth + App.AreaRight));
            
            Canvas.SetLeft(Im, X);
            Canvas.SetTop(Im, Y);
            App.CV.Children.Add(Im);
        }

        public bool Update()
        {
            // The flake counts as alive while it is above the bottom edge and X lies in a range
            // widened by the wind: -115 to width+100 for random wind, -115 to width for left, -15
            // to width+100 for right, and -15 to width otherwise.
            bool InArea()
            {
                if (Y < App.CV.ActualHeight)
                {
                    if (App.Wind == WindType.Random)
                    {
                        if (X > -115 && X < App.CV.ActualWidth + 100)
                            return true;
                    }
                    else if (App.Wind == WindType.Left)
                    {
                        if (X > -115 && X < App.CV.ActualWidth)
                            return true;
                    }
                    else if (App.Wind == WindType.Right)
                    {
                        if (X > -15 && X < App.CV.ActualWidth + 100)
                            return true;
                    }
                    else if (X > -15 && X < App.CV.ActualWidth)
                        return true;
                }
                return false;
            }

            for (int i = 0, l = Stories.Count; i < l; i++)
                Stories[i].Step();

            // The flake falls Gravity pixels on every call, so its speed depends on the update
            // interval.
            Y += App.Gravity;
            if (Rotate)
            {
                RotationAngle += RotateClockwise ? 1 : -1;

                // When a rotation run ends, the direction flips, a new run of 15–89 steps is
                // chosen, and Rotate is cleared. The next call only sets Rotate again, so there is
                // one tick without rotation between runs.
                if(--RotationSteps < 0)
                {
                    RotateClockwise = !RotateClockwise;
                    RotationSteps = Rand.Next(15, 90);
                    Rotate = false;
                }
                else
                {
                    // The rotation centre is (ImMiddle, ImMiddle), built from the height alone, so
                    // it is the image centre only for square images.
                    Im.RenderTransform = new System.Windows.Media.RotateTransform(RotationAngle, ImMiddle, ImMiddle);
                }
            }
            else Rotate = true;


            if (InArea())
            {
                // The image is moved only while X is between -15 and the canvas width. Outside
                // that band the flake is still tracked, but its image stays where it was last
                // drawn.
                if (X > -15 && X < App.CV.ActualWidth)
                {
                    Canvas.SetLeft(Im, X);
                    Canvas.SetTop(Im, Y);
                }
                return true;
            }

            // The image is removed from the canvas, and false tells the caller this flake is
            // finished.
            App.CV.Children.Remove(Im);
            return false;
        }
    }
}
