/*
 * Animates falling snow in a borderless window that spans the whole virtual screen and stays at
 * the bottom of the Z order. Three dispatcher timers drive it: TimerUpdate moves every flake and
 * tops up the flake list, TimerCycle picks a new wind type, and TimerSendToBack keeps the window
 * at the back each second. Each flake carries one StoryDown for falling and one StorySide for
 * sideways drift. Each story changes its own speed at random intervals while the flake's Y is
 * inside its [Start, End) band.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using PELRIMEX.Interface;
using PELRIMEX.Threads;
using Application = System.Windows.Application;
using Forms = System.Windows.Forms;
using Timer = System.Windows.Threading.DispatcherTimer;

namespace SnowFlakes
{
	/// <summary>
	/// Moves a flake sideways, either in one wind direction or in a zigzag. The zigzag is used
	/// whenever ZigLen is above zero, and the second constructor is the one that sets ZigLen.
	/// </summary>
	internal class StorySide : IStory
	{
		public Flake Flake {get; private set;}
		public double Start {get; set;}
		public double End {get; set;}
		public double Speed {get; set;}
		public double MinSpeed {get; set;}
		public double HalfSpeed {get; set;}
		public double MaxSpeed {get; set;}
		public int ChangeSpeedAfterSteps {get; set;}
		public WindType Wind {get; set;}
		public int ZigLen {get; set;}
        /// <summary>
        /// Moves left in the current zigzag run; reset to ZigLen when the run ends.
        /// </summary>
        int ZLen;
		bool Zig = true;
		int StepCount;
		int Steps;
		
		public StorySide(Flake flake, double start, double end, WindType wind, double minSpeed, double maxSpeed, int changeSpeedAfterSteps)
		{
			Flake = flake;
            Start = start;
			End = end;
			MinSpeed = minSpeed;
			MaxSpeed = maxSpeed;
			// Starts at the midpoint of the range, e.g. min 2 and max 3 give a starting Speed of
			// 2.5.
			Speed = HalfSpeed = (minSpeed + maxSpeed) * 0.5;
			Steps = ChangeSpeedAfterSteps = changeSpeedAfterSteps;
			Wind = wind;
		}
        public StorySide(Flake flake, double start, double end, int zigLen, double minSpeed, double maxSpeed, int changeSpeedAfterSteps)
        {
			Flake = flake;
            Start = start;
			End = end;
			MinSpeed = minSpeed;
			MaxSpeed = maxSpeed;
			Speed = HalfSpeed = (minSpeed + maxSpeed) * 0.5;
			Steps = ChangeSpeedAfterSteps = changeSpeedAfterSteps;
            ZLen = ZigLen = zigLen;
        }
        public void Step()
		{
			if (Flake.Y >= Start && Flake.Y < End)
			{
                // After Steps ticks, the speed shifts one level up or down (Min, Half, Max),
                // clamped at the ends. Exact double comparison works because Speed is only ever
                // assigned one of these three values. The next interval is drawn from
                // [ChangeSpeedAfterSteps, 2*ChangeSpeedAfterSteps).
                if (++StepCount > Steps)
                {
                    Steps = Flake.Rand.Next(ChangeSpeedAfterSteps, ChangeSpeedAfterSteps * 2);
                    StepCount = 0;
                    if (Flake.Rand.Next(2) == 1) Speed = Speed == MinSpeed ? HalfSpeed : MaxSpeed;
                    else Speed = Speed == MaxSpeed ? HalfSpeed : MinSpeed;
                }

                if (ZigLen > 0)
                {
                    // A tick with SideMove false only sets it back to true without moving. This
                    // gives a one-tick pause after each finished run of ZigLen moves, before the
                    // direction flips.
                    if (Flake.SideMove)
                    {
                        Flake.X = Zig ? Flake.X - Speed : Flake.X + Speed;
                        if (--ZLen == 0)
                        {
                            ZLen = ZigLen; Zig = !Zig;
                            Flake.SideMove = false;
                        }
                    }
                    else Flake.SideMove = true;
                }
                else Flake.X = Wind == WindType.Right ? Flake.X - Speed : Flake.X + Speed;
            }
		}
	}
    /// <summary>
    /// Moves a flake down by Speed each tick while its Y is in [Start, End), using the same
    /// three-level random speed change as StorySide.
    /// </summary>
    internal class StoryDown : IStory
    {
		public Flake Flake {get; private set;}
		public double Start {get; set;}
		public double End {get; set;}
		public double Speed {get; set;}
		public double MinSpeed {get; set;}
		public double HalfSpeed {get; set;}
		public double MaxSpeed {get; set;}
		public int ChangeSpeedAfterSteps {get; set;}
		int Steps;
		int StepCount;
        
		public StoryDown(Flake flake, double start, double end, double minSpeed, double maxSpeed, int changeSpeedAfterSteps)
        {
            Flake = flake;
            Start = start;
            End = end;
			MinSpeed = minSpeed;
            MaxSpeed = maxSpeed;
            Speed = HalfSpeed = (minSpeed + maxSpeed) * 0.5;
            Steps = ChangeSpeedAfterSteps = changeSpeedAfterSteps;
        }
        public void Step()
        {
			if (Flake.Y >= Start && Flake.Y < End)
			{
                if (++StepCount > Steps)
                {
                    Steps = Flake.Rand.Next(ChangeSpeedAfterSteps, ChangeSpeedAfterSteps * 2);
                    StepCount = 0;
                    if (Flake.Rand.Next(2) == 1) Speed = Speed == MinSpeed ? HalfSpeed : MaxSpeed;
                    else Speed = Speed == MaxSpeed ? HalfSpeed : MinSpeed;
                }
				Flake.Y += Speed;
			}
        }
    }
	
	public static class WindowHelper
	{
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_NOACTIVATE = 0x0010;
        const int WS_EX_TRANSPARENT = 0x20;
        const int GWL_EXSTYLE = -20;
        static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        /// <summary>
        /// The Win32 calls use user32 directly because WPF exposes neither HWND_BOTTOM ordering nor
        /// extended window styles.
        /// </summary>
        [DllImport("user32.dll")] static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll")] public static extern int GetWindowLong(IntPtr hwnd, int index);
		[DllImport("user32.dll")] public static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);
        public static void SendToBack(Window window)
        {
            // NOMOVE and NOSIZE make the zero coordinates ignored, and NOACTIVATE keeps focus
            // where it is. Only the Z order changes, to the bottom.
            SetWindowPos(new WindowInteropHelper(window).Handle, HWND_BOTTOM, 0, 0, 0, 0, SWP_NOACTIVATE | SWP_NOMOVE | SWP_NOSIZE);
        }
		/// <summary>
		/// Adds WS_EX_TRANSPARENT to the existing extended style so mouse input passes through the
		/// window. It needs a window handle, so it must run after the source is initialized.
		/// </summary>
		public static void SetWindowExTransparent(Window window)
		{
		    var hwnd = new WindowInteropHelper(window).Handle;
		    var extendedStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            SetWindowLong(hwnd, GWL_EXSTYLE, extendedStyle | WS_EX_TRANSPARENT);
		}
	}
	
	public partial class WindowSnow : Window
	{
        #region GET

		readonly App App;
        /// <summary>
        /// App here is the App type, not the field, because a field initializer cannot read
        /// instance members.
        /// </summary>
        readonly Timer TimerUpdate = new Timer(DispatcherPriority.Render) {Interval = TimeSpan.FromMilliseconds(App.UpdateInterval)};
		public readonly Timer TimerCycle = new Timer();
		readonly Timer TimerSendToBack = new Timer {Interval = TimeSpan.FromSeconds(1)};
		LinkedList<Flake> Flakes = new LinkedList<Flake>();
		readonly List<BitmapImage> FlakeIm = new List<BitmapImage>();
		readonly int FlakeImCount;
        
		public WindowSnow(App app)
		{
			App = app;
			InitializeComponent();
			
			Update(false);
			
			// Every resource whose key starts with "F" becomes a flake image. Images shorter than
			// 9 pixels are listed twice, which doubles their chance of being picked in AddFlakes.
			foreach (DictionaryEntry i in new ResourceManager(typeof(Properties.Resources)).GetResourceSet(CultureInfo.CurrentUICulture, true, true))
			{
				if (i.Key.ToString().StartsWith("F"))
				{
					var f = App.BmpToBmpIm((Bitmap)i.Value);
					FlakeIm.Add(f);
					if (f.Height < 9) FlakeIm.Add(f);
				}
			}
			FlakeImCount = FlakeIm.Count;
		}
		
        #endregion
        #region required

		/// <summary>
		/// With false, it only sizes the window and sets a default flake count. With true, it stops
		/// the timers, resizes, drops all flakes, and restarts the timers.
		/// </summary>
		internal void Update(bool displaySettingsChanged)
		{
			if (displaySettingsChanged)
			{
				TimerSendToBack.Stop();
				// TimerCycle is stopped and restarted only when WindCycle is positive. With
				// WindCycle at zero it stays as it was.
				if (App.WindCycle > 0 && TimerCycle.IsEnabled) TimerCycle.Stop();
                TimerUpdate.Stop();
                Th.Wait(100);
			}
            
			Left = Forms.SystemInformation.VirtualScreen.Left;
			Top = Forms.SystemInformation.VirtualScreen.Top;
			Width = Forms.SystemInformation.VirtualScreen.Width;
			Height = Forms.SystemInformation.VirtualScreen.Height;
            
			if (displaySettingsChanged)
			{
				CV.Children.Clear();
				Flakes = new LinkedList<Flake>();
				TimerUpdate.Start();
                if (App.WindCycle > 0) TimerCycle.Start();
                TimerSendToBack.Start();
			}
			else
			{
				// Defaults to 20% of MaxFlakes, e.g. 500 gives 100.
				if (App.FlakeCount == 0) App.FlakeCount = (int)(App.MaxFlakes * 0.2);
			}
		}
        
        internal void ClearFlakes()
        {
            // TimerSendToBack runs only after Window_Loaded, so this does nothing before the
            // window has loaded.
            if (TimerSendToBack.IsEnabled)
            {
                TimerUpdate.Stop();
                if (App.WindCycle > 0 && TimerCycle.IsEnabled) TimerCycle.Stop();
                Th.Wait(100);
                CV.Children.Clear();
                Flakes = new LinkedList<Flake>();
                if (App.WindCycle > 0) TimerCycle.Start();
                TimerUpdate.Start();
            }
        }
        
        /// <summary>
        /// OnSourceInitialized is the earliest point where a window handle exists for the style
        /// change.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            WindowHelper.SetWindowExTransparent(this);
        }
        
        private void Window_Activated(object sender, EventArgs e) { WindowHelper.SendToBack(this); }
		
        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// App.Rand must be set here before the first TimerUpdate tick, because AddFlakes draws
			// from it.
			App.Rand = new Random();
			App.CV = CV;
            
			TimerSendToBack.Tick += TimerSendToBack_Tick;
            TimerSendToBack.Start();
            TimerUpdate.Tick += TimerUpdate_Tick;
            TimerUpdate.Start();
			// The handler is attached even when WindCycle is zero, so starting TimerCycle later
			// still works.
			TimerCycle.Tick += TimerCycle_Tick;
            if (App.WindCycle > 0)
            {
                // WindCycle counts tens of seconds, e.g. 3 gives a new wind every 30 seconds.
                TimerCycle.Interval = TimeSpan.FromSeconds(App.WindCycle * 10);
                TimerCycle.Start();
            }
		}
        
		private void AddFlakes()
		{
			// A whole batch of DropRate flakes is added once the list is below FlakeCount. The
			// total can overshoot FlakeCount by up to DropRate minus 1.
			if (Flakes.Count < App.FlakeCount)
			{
				for (int i = 0, c = App.DropRate; i < c; ++i)
				{
					var flake = new Flake(FlakeIm[App.Rand.Next(0, FlakeImCount)]);
					// Stories are active from Y = -15, just above the top, down to the window
					// height. k and kf are speed-change intervals for near and far flakes.
					int sy = -15, k, kf;
					k = flake.Rand.Next(20, 60);
					kf = flake.Rand.Next(10, 30);
                    if (flake.FarFlake)
                    {
                        // Far flakes fall at 0.1 to 0.3 of FlakeMass, e.g. mass 2 gives 0.2 to
                        // 0.6. Near big flakes get one chance in nine to fall one unit faster.
                        flake.Stories.Add(new StoryDown(flake, sy, Height, App.FlakeMass * 0.1, App.FlakeMass * 0.3, kf));
                    }
                    else
                    {
                        if (flake.Big && App.Rand.Next(9) == 0)
                        {
                            flake.Stories.Add(new StoryDown(flake, sy, Height, App.FlakeMass + 1, App.FlakeMass + 2, k));
                        }
                        else
                        {
                            flake.Stories.Add(new StoryDown(flake, sy, Height, App.FlakeMass, App.FlakeMass + 1, k));
                        }
                    }
                    double minWind = App.WindSpeed * 0.2;
                    double maxWind = App.WindSpeed * 0.5;
                    void AddWindLeft()
                    {
                        if (flake.FarFlake)
                        {
                            flake.Stories.Add(new StorySide(flake, sy, Height, WindType.Left, minWind, maxWind, kf));
                        }
                        else
                        {
                            flake.Stories.Add(new StorySide(flake, sy, Height, WindType.Left, App.WindSpeed, App.WindSpeed + 1, k));
                        }
                    }
                    void AddWindRight()
                    {
                        if (flake.FarFlake)
                        {
                            flake.Stories.Add(new StorySide(flake, sy, Height, WindType.Right, minWind, maxWind, kf));
                        }
                        else
                        {
                            flake.Stories.Add(new StorySide(flake, sy, Height, WindType.Right, App.WindSpeed, App.WindSpeed + 1, k));
                        }
                    }
                    // Fresh intervals are drawn so the sideways speed changes do not line up with
                    // the falling speed changes.
                    k = flake.Rand.Next(20, 60);
					kf = flake.Rand.Next(10, 30);
                    if (App.Wind == WindType.Random)
                    {
                        // Random wind makes every flake zigzag: far flakes use runs of 10 to 30
                        // steps at reduced speed, near flakes runs of 20 to 100.
                        if (flake.FarFlake)
                        {
                            flake.Stories.Add(new StorySide(flake, sy, Height, App.Rand.Next(10, 30), minWind, maxWind, kf));
                        }
                        else
                        {
                            flake.Stories.Add(new StorySide(flake, sy, Height, App.Rand.Next(20, 100), App.WindSpeed, App.WindSpeed + 0.5, k));
                        }
                    }
                    else
                    {
                        if (App.Wind == WindType.Center)
                        {
                            if (flake.FarFlake && flake.Rand.Next(9) == 0)
                            {
                                flake.Stories.Add(new StorySide(flake, sy, Height, App.Rand.Next(10, 30), minWind, maxWind, kf));
                            }
                            else
                            {
                                // Flakes more than 100 pixels right of center get a Left story and
                                // those more than 100 left get a Right story. Flakes inside that
                                // 200-pixel band get either one at random.
                                double center = Width * 0.5;
                                if (flake.X > center + 100) AddWindLeft();
                                else if (flake.X < center - 100) AddWindRight();
                                else
                                {
                                    if (App.Rand.Next(2) == 0) AddWindLeft();
                                    else AddWindRight();
                                }
                            }
                        }
                        else if (App.Wind == WindType.Left) AddWindLeft();
                        else if (App.Wind == WindType.Right) AddWindRight();
                    }
					Flakes.AddLast(flake);
				}
			}
		}
		
        void TimerSendToBack_Tick(object sender, EventArgs e)
        {
            WindowHelper.SendToBack(this);
        }
        
        void TimerCycle_Tick(object sender, EventArgs e)
        {
			// When WindCycle has been set to zero, the first tick turns the timer off.
			if (App.WindCycle == 0)
			{
				TimerCycle.IsEnabled = false;
				return;
			}
            // A draw equal to the current wind value becomes 0. If the current value is 2, for
            // example, drawing 2 gives 0, so 0 comes up twice as often.
            var w = App.Rand.Next(4);
            var wind = (WindType)(w == (int)App.Wind ? 0 : w);
			// The new wind goes through FormSet when that form is open, and through App otherwise.
			if (PELRIMEX.Interface.Forms.IsOpen(typeof(FormSet), out Forms.Form f)) ((FormSet)f).SetWindType(wind);
			else App.SetWindType(wind);
		}
        
		void TimerUpdate_Tick(object sender, EventArgs e)
		{
            // Dispatcher processing is suspended while the whole list is updated and refilled in
            // one pass.
            using (Dispatcher.DisableProcessing())
            {
                var node = Flakes.First;
                LinkedListNode<Flake> next;
                while (node != null)
                {
                    // The next node is saved first, because removing the current node detaches it
                    // and clears its Next.
                    next = node.Next;
                    // A flake whose Update returns false is dropped from the list.
                    if (!node.Value.Update()) Flakes.Remove(node);
                    node = next;
                }
				AddFlakes();
            }
		}

        #endregion
	}
}
