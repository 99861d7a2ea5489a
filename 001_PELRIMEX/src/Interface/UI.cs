/*
 * Static helper hub for a WinForms app: it shows message, question and retry dialogs through
 * FormSay, formats exceptions into dialog text and can save that text to a file, and opens the
 * settings and about windows. It also loads and saves theme files, keeps fonts matched to each
 * screen's DPI, and reads and writes the clipboard. Other helpers wire drag-to-move and
 * drag-and-drop handlers onto forms. Shared state is the cached primary scaling factor, the screen
 * count, the last scaled form and the font, theme and language held in Sett. UpdateTheme and
 * Update store a name in Sett only after it loads, then push the change out through UpdateColors,
 * UpdateFonts or UpdateTexts.
 */
using PELRIMEX.IO;
using PELRIMEX.Translate;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace PELRIMEX.Interface
{
    public static class UI
    {
        internal static readonly object Lock = new object();
        /// <summary>
        /// One tray icon shared by the whole app. SetNIcon falls back to Sett's icon and product
        /// name for any null argument, and makes the icon visible on every call.
        /// </summary>
        public static readonly NotifyIcon NIcon = new NotifyIcon();
        public static void SetNIcon(Icon icon = null, string text = null)
        {
            NIcon.Icon = icon ?? Sett.AppIcon;
            NIcon.Text = text ?? Sett.Product;
            NIcon.Visible = true;
        }
        /// <summary>
        /// Form and factor from the last UpdateFormToDPI rescale. A call with the same pair is
        /// skipped.
        /// </summary>
        internal static Form LastScaledForm;
        /// <summary>
        /// Its tick handler disables it first, so each time it is enabled it leads to one refresh
        /// of form locations and fonts.
        /// </summary>
        internal static Timer TimerUpdateUI;
        internal static bool ThemeEdited { get; set; } = false;
        private static Form _EmptyForm = null;
        /// <summary>(Lazy creation)</summary>
        public static Form EmptyForm
        {
            get
            {
                // Hidden form created on first access. It supplies a Graphics for the DPI query
                // and receives Sett.Font in UpdateFonts.
                return _EmptyForm ?? (_EmptyForm = new Form());
            }
        }
        private static float _PrimaryScreenScalingFactor = 0f;
        /// <summary>(Lazy creation)</summary>
        public static float PrimaryScreenScalingFactor
        {
            get
            {
                // Zero means not yet measured. Setting it back to 0 through the internal setter
                // makes the next read measure again.
                if (_PrimaryScreenScalingFactor > 0f) return _PrimaryScreenScalingFactor;

                // Horizontal DPI over the 96 DPI baseline, for example 144 / 96 = 1.5. The first
                // read creates EmptyForm if it does not exist yet.
                using (Graphics g = EmptyForm.CreateGraphics())
                    return _PrimaryScreenScalingFactor = g.DpiX / 96f;
            }
            internal set
            {
                _PrimaryScreenScalingFactor = value;
            }
        }
        private static float _LastScalingFactor = 0f;
        internal static float LastScalingFactor
        {
            get
            {
                if (_LastScalingFactor > 0f) return _LastScalingFactor;
                // Until a rescale stores a value, the last factor is taken to be the primary
                // screen's.
                return _LastScalingFactor = PrimaryScreenScalingFactor;
            }
            set
            {
                _LastScalingFactor = value;
            }
        }
        private static int _ScreenCount = 0;
        public static int ScreenCount
        {
            get
            {
                if (_ScreenCount > 0) return _ScreenCount;
                // Cached after the first read, so a later monitor change shows only after the
                // internal setter resets or replaces the value.
                return _ScreenCount = SystemInformation.MonitorCount;
            }
            internal set { _ScreenCount = value; }
        }

        public static bool Say(bool silent, string text, bool critical = false, bool waitForInput = true, bool coverParent = false)
        {
            // Returns false when nothing is shown. True means a dialog was shown, or, when not
            // waiting, that its thread was started.
            if (silent || Str.IsEmpty(text))
                return false;

            if (waitForInput)
            {
                ShowRunnable();
            }
            else
            {
                // The dialog runs modally on its own thread, so the caller continues and gets true
                // before the user closes it.
                new Thread(ShowRunnable).Start();
            }

            return true;



            void ShowRunnable()
            {
                using (FormSay fs = new FormSay(text, critical, critical, true, coverParent))
                {
                    // TopMost is set only for critical messages.
                    fs.TopMost = critical; // for some reason FormBorderStyle.FixedToolWindow's TopMost is wrong
                    fs.ShowDialog();
                }
            }
        }
        public static bool Say(string text, bool critical = false, bool waitForInput = true, bool coverParent = false)
        {
            return Say(false, text, critical, waitForInput, coverParent);
        }

        public static bool Say(bool silent, Exception ex, string topText, bool waitForInput = true, string fileToSaveErrorTo = null)
        {
            if (silent)
                return false;

            // Layout is the optional top text and a separator, then the exception message, a
            // separator and the stack trace. The exception must not be null, because its Message
            // is read directly.
            StringBuilder sb = new StringBuilder(Str.NotEmpty(topText) ? topText : Str.Empty);
            if (Str.NotEmpty(topText)) sb.Append(Str.NLL);
            sb.Append(ex.Message);
            sb.Append(Str.NLL);
            sb.Append(ex.StackTrace);

            // The file gets the text built so far. The saved-to note is appended only after a
            // successful write, so the note itself is not in the file.
            if (Str.NotEmpty(fileToSaveErrorTo) && Files.WriteText(fileToSaveErrorTo, sb.ToString(), false, true))
            {
                sb.Append(Str.NLL);
                sb.Append(Trans.Get("Error saved to") + Str.SP);
                sb.Append(fileToSaveErrorTo);
            }

            // Exception messages are always shown as critical and never cover the parent.
            return Say(sb.ToString(), true, waitForInput, false);
        }
        public static bool Say(bool silent, Exception ex, bool waitForInput = true, string fileToSaveErrorTo = null)
        {
            return Say(silent, ex, null, waitForInput, fileToSaveErrorTo);
        }
        public static bool Say(Exception ex, string topText, bool waitForInput = true, string fileToSaveErrorTo = null)
        {
            return Say(false, ex, topText, waitForInput, fileToSaveErrorTo);
        }
        public static bool Say(Exception ex, bool waitForInput = true, string fileToSaveErrorTo = null)
        {
            return Say(false, ex, null, waitForInput, fileToSaveErrorTo);
        }
        internal static void SayDataProcessingIssue(bool silent, Exception ex, string file)
        {
            if (silent)
                return;

            // Only the file name, not its directory, goes into the message. The call uses the
            // non-silent overload, so the silent check above is what suppresses it.
            Say(ex, Trans.Get("Data processing issue:") + " " + Paths.GetName(file));
        }
        internal static void SayDataProcessingIssue(Exception ex, string file)
        {
            SayDataProcessingIssue(false, ex, file);
        }

        /// <summary>
        /// True only when the dialog closes with OK. Any other result counts as no.
        /// </summary>
        public static bool Ask(string text, bool critical = false, bool coverParent = false, string okBtnText = null)
        {
            using (FormSay fs = new FormSay(text, critical, true, false, coverParent, okBtnText))
                return fs.ShowDialog() == DialogResult.OK;
        }
        public static bool Ask(Exception ex, string topText = null)
        {
            // Builds the same top text, message and stack trace layout as the exception overload
            // of Say, then asks as critical.
            StringBuilder sb = new StringBuilder(Str.NotEmpty(topText) ? topText : Str.Empty);
            if (Str.NotEmpty(topText)) sb.Append(Str.NLL);
            sb.Append(ex.Message);
            sb.Append(Str.NLL);
            sb.Append(ex.StackTrace);

            return Ask(sb.ToString(), true);
        }
        /// <summary>
        /// On OK the picked color is written back through the ref argument. On cancel the value the
        /// caller passed is left unchanged.
        /// </summary>
        public static bool AskColor(ref Color selected)
        {
            using (ColorDialog colorPopup = new ColorDialog())
            {
                colorPopup.SolidColorOnly = true;
                colorPopup.AnyColor = true;
                colorPopup.AllowFullOpen = true;
                colorPopup.FullOpen = true;
                colorPopup.Color = selected;

                if (colorPopup.ShowDialog() == DialogResult.OK)
                {
                    selected = colorPopup.Color;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns true for every result except No. For example, a dialog closed with Cancel still
        /// counts as a request to retry.
        /// </summary>
        public static bool Retry(string text, bool coverParent = false, string okBtnText = "Try again")
        {
            using (FormSay fs = new FormSay(text, true, true, false, coverParent, okBtnText))
                return fs.ShowDialog() != DialogResult.No;
        }
        public static bool Retry(Exception ex, string topText = null, bool coverParent = false)
        {
            // Only the exception message is used here, without the stack trace.
            StringBuilder sb = new StringBuilder(Str.NotEmpty(topText) ? topText : Str.Empty);
            if (Str.NotEmpty(topText)) sb.Append(Str.NL);
            sb.Append(ex.Message);

            return Retry(sb.ToString(), coverParent);
        }

        /// <summary>
        /// When Sett.Licensed is false, nothing is read or shown and the result is true. It is
        /// false only when the settings form is closed without OK.
        /// </summary>
        public static bool ShowSettings(bool silent = false)
        {
            if (Sett.Licensed)
            {
                bool read = Sett.ReadSettings(silent);
                // When not silent, the form opens if reading the settings failed, or if the app
                // already has an active form. A failed read with silent set shows nothing and
                // still returns true.
                if (!silent && (!read || Form.ActiveForm != null))
                {
                    using (FormUI s = new FormUI())
                    {
                        if (s.ShowDialog() == DialogResult.OK)
                        {
                            // Settings are written only after OK, with errors not silenced.
                            Sett.WriteSettings(false);
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        public static void ShowAboutDelayed(int msDelay = 300, bool showHelp = false)
        {
            // A Windows Forms timer raises Tick on the UI thread, so a message loop must be
            // running for the about window to appear.
            Timer tm = new Timer() { Interval = msDelay, Enabled = true };
            tm.Tick += (sender, e) =>
            {
                // Disabled on the first tick so the about window opens once.
                tm.Enabled = false;
                ShowAbout(showHelp);
            };
        }

        /// <summary>
        /// Try to activate a form - if doesn't exist or can't activate, then show it
        /// </summary>
        public static void ShowAbout(bool showHelp = false)
        {
            // ShowDialog blocks until the about window closes. When an existing about window is
            // activated instead, the call returns at once.
            if (!Forms.Activate(typeof(FormAbout)))
                using (FormAbout frm = new FormAbout(showHelp))
                    frm.ShowDialog();
        }

        public static bool SayAppRuns(bool silent)
        {
            if (silent)
                return false;

            // An informational dialog, not critical, that waits for the user and does not cover
            // the parent.
            return Say(Trans.Get("Another instance is already running."), false, true, false);
        }
        public static bool SayAppRuns()
        {
            return SayAppRuns(false);
        }
        public static bool SayAppRunsElsewhere(bool silent)
        {
            if (silent)
                return false;

            return Say(Trans.Get("App is already running, from a different directory."), false, true, false);
        }
        public static bool SayAppRunsElsewhere()
        {
            return SayAppRunsElsewhere(false);
        }

        internal static bool LoadTheme(string theme, bool silent = false)
        {
            // An empty name resets all six color sets to their defaults, with no file read, and
            // counts as success.
            if (Str.IsEmpty(theme))
            {
                BtnColors.Reset();
                CBtnColors.Reset();
                FormColors.Reset();
                GridColors.Reset();
                LabColors.Reset();
                MenuColors.Reset();
            }
            else
            {
                using (BinaryReader br = Try.BR(Str.Join(Sett.ThemesPath, theme, ".dat"), out int status, 0, silent, "Theme", null))
                {
                    // Status 0 means the file opened. The six sets are read in the same fixed
                    // order SaveTheme writes them, and changing either order breaks every saved
                    // theme.
                    if (status == 0)
                    {
                        BtnColors.Read(br);
                        CBtnColors.Read(br);
                        FormColors.Read(br);
                        GridColors.Read(br);
                        LabColors.Read(br);
                        MenuColors.Read(br);
                    }
                    else
                    {
                        // Only a missing file triggers the fallback. It tells the user (unless
                        // silent), switches to the default theme through UpdateTheme and saves the
                        // settings so the missing name is not kept. Other failures just return
                        // false.
                        if (Try.FileMissing(status))
                        {
                            Say(silent, Str.Join(Trans.Get("File missing:"), Str.NL, theme, ".dat"), true, true, false);
                            UpdateTheme(Str.Empty /* SET DEFAULT */);
                            Sett.WriteSettings(silent);
                        }

                        return false;
                    }
                }
            }
            return true;
        }
        internal static bool SaveTheme(string theme, bool alwaysOverride = false)
        {
            if (Str.IsEmpty(theme))
                return false;

            string fileName = theme + ".dat";
            // Plain concatenation, so the file name follows Sett.ThemesPath directly.
            string filePath = Sett.ThemesPath + fileName;

            // Short-circuit order means the overwrite question is asked only when the file exists
            // and alwaysOverride is false. Declining returns false and leaves the file as it was.
            if (!File.Exists(filePath) || alwaysOverride || Ask(Trans.Get("File already exists:") + " " + fileName + Str.NL + Trans.Get("Override?")))
            {
                using (BinaryWriter bw = Data.BW)
                    return Try.Write(bw, () =>
                    {
                        // Same order as the reads in LoadTheme.
                        BtnColors.Write(bw);
                        CBtnColors.Write(bw);
                        FormColors.Write(bw);
                        GridColors.Write(bw);
                        LabColors.Write(bw);
                        MenuColors.Write(bw);
                    }, filePath, 0, false, 4, "Theme", EncryptionType.None, null, false);
            }
            else
            {
                return false;
            }
        }

        private static Font GetScaledFont(float scalingFactor)
        {
            // Converts Sett.Font's size from primary-screen scale to the target scale. For
            // example, 12 pt at primary 1.5 moved to a 1.0 screen gives 12 / 1.5 * 1.0 = 8 pt.
            // Each call returns a new Font.
            return new Font(Sett.Font.FontFamily, (Sett.Font.SizeInPoints / PrimaryScreenScalingFactor) * scalingFactor, Sett.Font.Style);
        }
        private static Font GetDpiFont(Form f)
        {
            // With one screen, or when the form's screen matches the primary factor, the shared
            // Sett.Font instance itself is returned and not a copy.
            if (ScreenCount > 1)
            {
                float factor = API.ScreenWork.GetScreenScalingFactor(f);
                if (factor != PrimaryScreenScalingFactor)
                {
                    return GetScaledFont(factor);
                }
                else
                {
                    return Sett.Font;
                }
            }
            else
            {
                return Sett.Font;
            }
        }


        internal static void UpdateFormToDPI(Form f)
        {
            // Does nothing on single-screen systems. The per-screen factor of the form decides
            // whether a rescale is needed.
            if (ScreenCount > 1)
            {
                float factor = API.ScreenWork.GetScreenScalingFactor(f);
                if (LastScaledForm != f || LastScalingFactor != factor)
                {
                    LastScalingFactor = factor;
                    LastScaledForm = f;

                    // Setting a form's Font can autoscale the form, so its size is saved first and
                    // put back afterwards. The grid and menu fonts are updated in between so they
                    // follow the new form font.
                    Size formSizeToRestore = f.Size;
                    f.Font = GetScaledFont(factor);

                    Grid.UpdateFonts(f);
                    MenuX.UpdateFonts(f);

                    f.Size = formSizeToRestore;
                }
            }
        }
        internal static void UpdateFormsLocation()
        {
            foreach (Form frame in Application.OpenForms)
                Forms.UpdateLocation(frame);
        }
        internal static void TimerUpdateUI_Tick(object sender, EventArgs e)
        {
            TimerUpdateUI.Enabled = false;
            UpdateFormsLocation();
            UpdateFonts();
        }

        internal static void UpdateFonts()
        {
            // Touching EmptyForm here also creates it if it does not exist yet.
            EmptyForm.Font = Sett.Font;

            foreach (Form frame in Application.OpenForms)
            {
                // Each open form gets a font for the screen it is on, so forms on a secondary
                // monitor may get a scaled copy instead of Sett.Font.
                frame.Font = GetDpiFont(frame);
                Grid.UpdateFonts(frame);
            }

            MenuX.UpdateFonts();
        }
        internal static void UpdateColors()
        {
            // Pushes the colors loaded by LoadTheme out to each control family.
            Forms.UpdateColors();
            Grid.UpdateColors();
            TBox.UpdateColors();
            RTBox.UpdateColors();
            Lab.UpdateColors();
            Btn.UpdateColors();
            CBtn.UpdateColors();
        }
        internal static void UpdateTexts()
        {
            MenuX.UpdateTexts();
            TKeys.UpdateTexts();
            Grid.UpdateTexts();
            Lab.UpdateTexts();
            Btn.UpdateTexts();
            CBtn.UpdateTexts();
        }
        /// <param name="theme">if null, doesn't change Sett.Theme, only applies it</param>
        internal static bool UpdateTheme(string theme = null)
        {
            // A null name reapplies the current colors. The current name skips the file read and
            // reapplies. Any other name must load first, and on failure Sett.Theme is left
            // unchanged and false is returned.
            if (theme == null || theme == Sett.Theme || LoadTheme(theme))
            {
                if (theme != null)
                    Sett.Theme = theme;

                UpdateColors();

                return true;
            }

            return false;
        }
        internal static void Update(Font font, string lang, string theme, bool silent = false)
        {
            // The three steps are independent. A theme or language that fails to load is skipped
            // without undoing the others, and nothing here writes the settings.
            if (font != Sett.Font)
            {
                Sett.Font = font;
                UpdateFonts();
            }
            if (theme != Sett.Theme && LoadTheme(theme, silent)) //Set App theme Only if All OK
            {
                Sett.Theme = theme;
                UpdateColors();
            }
            if (lang != Sett.Lang && Trans.Init(Sett.LangsPath, lang, silent)) //Set App lang Only if All OK
            {
                Sett.Lang = lang;
                UpdateTexts();
            }
        }

        /// <summary>
        /// Tries to return given font, if not available then tries to return default windows font, finally tries to return the system messagebox font. Should never return null.
        /// </summary>
        public static Font TryGetFont(string fontFamilyName, float sizeInPoints, FontStyle fontStyle)
        {
            Font Get(string name)
            {
                try
                {
                    // When the family lacks the requested style, the font is made in its regular
                    // style. Any exception, such as an unknown family name, becomes null so the
                    // next fallback is tried.
                    if (new FontFamily(name).IsStyleAvailable(fontStyle))
                        return new Font(name, sizeInPoints, fontStyle);
                    else
                        return new Font(name, sizeInPoints);
                }
                catch { return null; }
            }

            // The second fallback keeps the requested size in the message box font's family. The
            // last one is the message box font as it is, with its own size and style.
            return Get(fontFamilyName) ?? Get(SystemFonts.MessageBoxFont.FontFamily.Name) ?? SystemFonts.MessageBoxFont;
        }
        /// <summary>
        /// Tries to return given font in bold, if not available then tries to return default windows font in bold, finally tries to return the system messagebox font. Should never return null.
        /// </summary>
        public static Font TryGetFontBold(string fontFamilyName, float sizeInPoints)
        {
            Font Get(string name)
            {
                try
                {
                    // Same fallback rule as TryGetFont, with the style fixed to Bold.
                    if (new FontFamily(name).IsStyleAvailable(FontStyle.Bold))
                        return new Font(name, sizeInPoints, FontStyle.Bold);
                    else
                        return new Font(name, sizeInPoints);
                }
                catch { return null; }
            }

            return Get(fontFamilyName) ?? Get(SystemFonts.MessageBoxFont.FontFamily.Name) ?? SystemFonts.MessageBoxFont;
        }
        /// <summary>
        /// Tries to return the default windows font in bold, finally tries to return the system messagebox font. Should never return null.
        /// </summary>
        public static Font TryGetFontBold(float sizeInPoints)
        {
            Font Get(string name)
            {
                try
                {
                    if (new FontFamily(name).IsStyleAvailable(FontStyle.Bold))
                        return new Font(name, sizeInPoints, FontStyle.Bold);
                    else
                        return new Font(name, sizeInPoints);
                }
                catch { return null; }
            }

            // Skips any requested family and starts at the message box font's family.
            return Get(SystemFonts.MessageBoxFont.FontFamily.Name) ?? SystemFonts.MessageBoxFont;
        }

        /// <summary>
        /// A control without a parent, such as a top-level form, has its Bounds used as is.
        /// </summary>
        public static bool IsMouseOver(Control c)
        {
            // A zero-sized rectangle at the cursor works as a point test. Bounds are relative to
            // the parent, so they are put in screen coordinates, as MousePosition is.
            return (c.Parent?.RectangleToScreen(c.Bounds) ?? c.Bounds).IntersectsWith(new Rectangle(Control.MousePosition, new Size(0, 0)));
        }

        public static bool GetClipboardText(out string text, int maxLen)
        {
            if (Clipboard.ContainsText())
            {
                // A positive maxLen truncates and adds "...", so the result can be maxLen + 3
                // characters long. For example, "abcdefgh" with maxLen 5 becomes "abcde...". A
                // value of 0 or below means no limit.
                if (maxLen > 0 && Clipboard.GetText().Length > maxLen)
                    text = Clipboard.GetText().Substring(0, maxLen) + "...";
                else
                    text = Clipboard.GetText();

                return true;
            }

            // With no text on the clipboard the out value is Str.Empty and the result is false.
            text = Str.Empty;
            return false;
        }
        public static bool GetClipboardText(out string text)
        {
            return GetClipboardText(out text, 0);
        }
        public static string GetClipboardText(int maxLen)
        {
            GetClipboardText(out string text, maxLen);
            return text;
        }
        public static string GetClipboardText()
        {
            return GetClipboardText(0);
        }
        /// <summary>
        /// Can be called from any thread, because the clipboard work always happens on the STA
        /// thread created here.
        /// </summary>
        public static void SetClipboardText(string text)
        {
            // The clipboard needs an STA thread, so the text is set on a dedicated STA thread.
            // Join makes the call finish before returning, and its error is thrown to the caller.
            Exception error = null;
            Thread staThread = new Thread(() => { try { Clipboard.SetText(text); } catch (Exception e) { error = e; } });
            staThread.SetApartmentState(ApartmentState.STA);
            staThread.Start();
            staThread.Join();
            if (error != null) throw error;
        }

        public static void SetMoveForm(Form f, params Control[] controls)
        {
            // The form itself always gets the handler, so pressing its bare client area hands the
            // mouse event to API.FormWork.Move.
            f.MouseDown += (sender, e) => API.FormWork.Move(f, e);

            foreach (Control con in controls)
            {
                // Only the listed controls are wired, without recursion. A SplitContainer is
                // handled through its two panels. Controls of any type other than the four checked
                // here are ignored.
                if (con is SplitContainer)
                {
                    SplitContainer sc = con as SplitContainer;

                    sc.Panel1.MouseDown += (sender, e) => API.FormWork.Move(f, e);
                    sc.Panel2.MouseDown += (sender, e) => API.FormWork.Move(f, e);
                }
                else if (con is Label)
                {
                    con.MouseDown += (sender, e) => API.FormWork.Move(f, e);
                }
                else if (con is Panel || con is TableLayoutPanel)
                {
                    con.MouseDown += (sender, e) => API.FormWork.Move(f, e);
                }
            }
        }
        public static void SetMoveFormRecursive(Form f, params Control[] controls)
        {
            // Walks down only through SplitContainer panels and Panel or TableLayoutPanel
            // children. A control of any other type, for example a GroupBox, is skipped together
            // with everything inside it.
            void AddMouseEvent(Control con)
            {
                if (con is SplitContainer)
                {
                    SplitContainer sc = con as SplitContainer;

                    sc.Panel1.MouseDown += (sender, e) => API.FormWork.Move(f, e);
                    sc.Panel2.MouseDown += (sender, e) => API.FormWork.Move(f, e);

                    foreach (Control c in sc.Panel1.Controls)
                        AddMouseEvent(c);

                    foreach (Control c in sc.Panel2.Controls)
                        AddMouseEvent(c);
                }
                else if (con is Label)
                {
                    con.MouseDown += (sender, e) => API.FormWork.Move(f, e);
                }
                else if (con is Panel || con is TableLayoutPanel)
                {
                    con.MouseDown += (sender, e) => API.FormWork.Move(f, e);

                    foreach (Control c in con.Controls)
                        AddMouseEvent(c);
                }
            };

            f.MouseDown += (sender, e) => API.FormWork.Move(f, e);

            // With no controls given, the walk starts from all of the form's own controls.
            if (controls.Length == 0)
            {
                foreach (Control con in f.Controls)
                    AddMouseEvent(con);
            }
            else
            {
                foreach (Control con in controls)
                    AddMouseEvent(con);
            }
        }

        public static void SetMoveForm(Form f, MethodInvoker doBefore, params Control[] controls)
        {
            f.MouseDown += (sender, e) =>
            {
                // doBefore may be null. When it is set, it runs before the move on every mouse
                // press.
                if (doBefore != null) doBefore();
                API.FormWork.Move(f, e);
            };

            foreach (Control con in controls)
            {
                if (con is SplitContainer)
                {
                    SplitContainer sc = con as SplitContainer;

                    sc.Panel1.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };
                    sc.Panel2.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };
                }
                else if (con is Label)
                {
                    con.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };
                }
                else if (con is Panel || con is TableLayoutPanel)
                {
                    con.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };
                }
            }
        }
        public static void SetMoveFormRecursive(Form f, MethodInvoker doBefore, params Control[] controls)
        {
            // Same walk as the recursive overload above, with doBefore run before each move.
            void AddMouseEvent(Control con)
            {
                if (con is SplitContainer)
                {
                    SplitContainer sc = con as SplitContainer;

                    sc.Panel1.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };
                    sc.Panel2.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };

                    foreach (Control c in sc.Panel1.Controls)
                        AddMouseEvent(c);

                    foreach (Control c in sc.Panel2.Controls)
                        AddMouseEvent(c);
                }
                else if (con is Label)
                {
                    con.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };
                }
                else if (con is Panel || con is TableLayoutPanel)
                {
                    con.MouseDown += (sender, e) =>
                    {
                        if (doBefore != null) doBefore();
                        API.FormWork.Move(f, e);
                    };

                    foreach (Control c in con.Controls)
                        AddMouseEvent(c);
                }
            };

            f.MouseDown += (sender, e) =>
            {
                if (doBefore != null) doBefore();
                API.FormWork.Move(f, e);
            };

            if (controls.Length == 0)
            {
                foreach (Control con in f.Controls)
                    AddMouseEvent(con);
            }
            else
            {
                foreach (Control con in controls)
                    AddMouseEvent(con);
            }
        }

        /// <summary>
        /// Each control and all of its descendants accept drops and get both handlers. Calling this
        /// twice on the same controls attaches the handlers twice.
        /// </summary>
        public static void SetDragDrop(DragEventHandler dragEnter, DragEventHandler dragDrop, params Control[] controls)
        {
            foreach (Control con in controls)
            {
                con.AllowDrop = true;
                con.DragEnter += dragEnter;
                con.DragDrop += dragDrop;

                SetDragDrop(con.Controls, dragEnter, dragDrop);
            }
        }
        public static void SetDragDrop(Control.ControlCollection cc, DragEventHandler dragEnter, DragEventHandler dragDrop)
        {
            foreach (Control con in cc)
            {
                con.AllowDrop = true;
                con.DragEnter += dragEnter;
                con.DragDrop += dragDrop;

                // Recursion goes to any depth. Handlers are attached to each child before its own
                // children are visited.
                SetDragDrop(con.Controls, dragEnter, dragDrop);
            }
        }
    }
}
