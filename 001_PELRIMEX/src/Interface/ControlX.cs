/*
 * Context menus are built here from text lists or prebuilt items, and each menu is kept in a
 * shared registry so that later language, font and cleanup passes can reach it. A factory call
 * creates a MenuX, fills its items, translates them or runs a supplied updater, and then adds the
 * menu to Menus under UI.Lock. UpdateTexts, UpdateFonts and Cleanup walk that list and use each
 * menu's ParentForm and ItemsText. One timer shared by all menus is armed whenever a menu closes
 * and disarmed on its first tick, and the ShowOn* helpers refuse to open a menu while it runs.
 * RTBox and TBox keep similar registries of text boxes that are recolored from GridColors and
 * dropped once they have no parent.
 */
using PELRIMEX.Translate;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// The constructor is private, so instances come only from the Get, GetSlim, Init, InitSlim and
    /// InitSuspend helpers, and each of those gives the menu a ParentForm.
    /// </summary>
    public class MenuX : ContextMenuStrip
    {
        /// <summary>Prevents reopening menu for short period of time</summary>
        internal static Timer TimerMenu = null;

        /// <summary>
        /// Cleanup removes the menu from Menus once this form is disposed, and UpdateFonts copies
        /// its font. A null parent passed to SetItems or InitSuspend is replaced by UI.EmptyForm,
        /// so this is not null for menus built by those helpers.
        /// </summary>
        public Form ParentForm;                 //parent of the menu: remove menu when parent is disposed
        /// <summary>
        /// Untranslated source texts, indexed like Items. The string overload stores the caller's
        /// array, separator entries included. The ToolStripMenuItem overload leaves null at
        /// separator positions. UpdateTexts, ItemText and ItemIntID read it.
        /// </summary>
        internal string[] ItemsText;            //saves items text for some operations
        /// <summary>
        /// When set, SetItems skips translation and calls this instead, and UpdateTexts calls it in
        /// place of retranslating from ItemsText.
        /// </summary>
        internal MethodInvoker Updater;         //Gives access to update menu on language change

        /// <summary>
        /// A single renderer instance is shared by every themed menu.
        /// </summary>
        public static readonly ToolStripProfessionalRenderer Rend = new ToolStripProfessionalRenderer(new MenuColors());
        public static readonly Padding Pad = new Padding(0, 2, 0, 2);
        /// <summary>
        /// Registry of live menus. It is read and changed only inside lock (UI.Lock).
        /// </summary>
        internal static List<MenuX> Menus = new List<MenuX>();
        #region MakeMenu

        /// <summary>
        /// Theme colors and the renderer are applied unless Sett.UseThemes is false. Hooking
        /// Closing here makes every MenuX arm TimerMenu when it closes.
        /// </summary>
        private MenuX(bool showCheckMargin)
        {
            Font = Sett.Font;
            ShowImageMargin = false;
            ShowCheckMargin = showCheckMargin;
            if (Sett.UseThemes != false)
            {
                ForeColor = MenuColors.ForeColor; Renderer = Rend;
            }
            // Called on each construction, but it creates the timer only the first time.
            SetTimer();
            Closing += menu_Closing;
        }

        ///<summary>Items = text for menu items; empty string adds separator</summary>
        public static MenuX Get(Form parent, params string[] items)
        {
            // The check margin is shown; the Slim variants pass false and hide it.
            var m = new MenuX(true);
            SetItems(m, parent, items);
            return m;
        }
        ///<summary>Items = text for menu items; empty string adds separator</summary>
        public static MenuX GetSlim(Form parent, params string[] items)
        {
            var m = new MenuX(false);
            SetItems(m, parent, items);
            return m;
        }
        ///<summary>Items = text for menu items; empty string adds separator</summary>
        public static void Init(ref MenuX menu, Form parent, params string[] items)
        {
            // The new menu is assigned through ref first, so the caller's variable is already set
            // while SetItems fills it.
            SetItems(menu = new MenuX(true), parent, items);
        }
        ///<summary>Items = text for menu items; empty string adds separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, params string[] items)
        {
            SetItems(menu = new MenuX(false), parent, items);
        }
        ///<summary>Items = text for menu items; empty string adds separator</summary>
        public static void Init(ref MenuX menu, Form parent, ToolStripItemClickedEventHandler e, params string[] items)
        {
            SetItems(menu = new MenuX(true), parent, items);
            // The click handler is attached after the items exist; a null handler is skipped.
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items = text for menu items; empty string adds separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, ToolStripItemClickedEventHandler e, params string[] items)
        {
            SetItems(menu = new MenuX(false), parent, items);
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items have null array as separator</summary>
        public static void Init(ref MenuX menu, Form parent, MethodInvoker updater, params ToolStripMenuItem[] items)
        {
            // Updater is set in the object initializer before SetItems runs, so SetItems sees it,
            // leaves the texts untranslated and calls it before resuming layout.
            SetItems(menu = new MenuX(true) { Updater = updater }, parent, items);
        }
        ///<summary>Items have null array as separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, MethodInvoker updater, params ToolStripMenuItem[] items)
        {
            SetItems(menu = new MenuX(false) { Updater = updater }, parent, items);
        }
        ///<summary>Items have null array as separator</summary>
        public static void Init(ref MenuX menu, Form parent, MethodInvoker updater, int itemsCount)
        {
            // This creates itemsCount blank items and leaves the texts for the updater to fill.
            SetItems(menu = new MenuX(true) { Updater = updater }, parent, itemsCount);
        }
        ///<summary>Items have null array as separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, MethodInvoker updater, int itemsCount)
        {
            SetItems(menu = new MenuX(false) { Updater = updater }, parent, itemsCount);
        }
        ///<summary>Items have null array as separator</summary>
        public static void Init(ref MenuX menu, Form parent, MethodInvoker updater, ToolStripItemClickedEventHandler e, params string[] items)
        {
            SetItems(menu = new MenuX(true) { Updater = updater }, parent, items);
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items have null array as separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, MethodInvoker updater, ToolStripItemClickedEventHandler e, params string[] items)
        {
            SetItems(menu = new MenuX(false) { Updater = updater }, parent, items);
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items have null array as separator</summary>
        public static void Init(ref MenuX menu, Form parent, MethodInvoker updater, ToolStripItemClickedEventHandler e, int itemsCount)
        {
            SetItems(menu = new MenuX(true) { Updater = updater }, parent, itemsCount);
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items have null array as separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, MethodInvoker updater, ToolStripItemClickedEventHandler e, int itemsCount)
        {
            SetItems(menu = new MenuX(false) { Updater = updater }, parent, itemsCount);
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items have null array as separator</summary>
        public static MenuX Get(Form parent, params ToolStripMenuItem[] items)
        {
            var m = new MenuX(true);
            SetItems(m, parent, items);
            return m;
        }
        ///<summary>Items have null array as separator</summary>
        public static MenuX GetSlim(Form parent, params ToolStripMenuItem[] items)
        {
            var m = new MenuX(false);
            SetItems(m, parent, items);
            return m;
        }
        ///<summary>Items have null array as separator</summary>
        public static void Init(ref MenuX menu, Form parent, params ToolStripMenuItem[] items)
        {
            SetItems(menu = new MenuX(true), parent, items);
        }
        ///<summary>Items have null array as separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, params ToolStripMenuItem[] items)
        {
            SetItems(menu = new MenuX(false), parent, items);
        }
        ///<summary>Items have null array as separator</summary>
        public static void Init(ref MenuX menu, Form parent, ToolStripItemClickedEventHandler e, params ToolStripMenuItem[] items)
        {
            SetItems(menu = new MenuX(true), parent, items);
            if (e != null) { menu.ItemClicked += e; }
        }
        ///<summary>Items have null array as separator</summary>
        public static void InitSlim(ref MenuX menu, Form parent, ToolStripItemClickedEventHandler e, params ToolStripMenuItem[] items)
        {
            SetItems(menu = new MenuX(false), parent, items);
            if (e != null) { menu.ItemClicked += e; }
        }
        /// <summary>Clears the menu items if not first use; Out firstInit can be used to add event handlers; e cannot be set through designer</summary>
        public static void InitSuspend(ref MenuX menu, Form parent, bool showCheckMargin, out bool firstInit, ToolStripItemClickedEventHandler e = null)
        {
            // firstInit is true only when menu was null. On that first call the menu is created,
            // the handler attached and layout suspended, with nothing to clear. On later calls the
            // existing items are cleared and no handler is attached again. Every call must be
            // paired with EndSuspend, passing the same firstInit.
            if (firstInit = menu == null)
            {
                menu = new MenuX(showCheckMargin) { ParentForm = parent ?? UI.EmptyForm };
                if (e != null) menu.ItemClicked += e;
                menu.SuspendLayout();
                return;
            }

            menu.SuspendLayout();
            menu.Items.Clear();
        }
        ///<summary>calls SetPadding, ResumeLayout and Adds to Menus when needed</summary>
        public static void EndSuspend(ref MenuX menu, bool firstInit)
        {
            if (menu != null)
            {
                SetPadding(menu);
                menu.ResumeLayout();
                // The menu is registered only on the first init, so repeated
                // InitSuspend/EndSuspend cycles add no duplicate to Menus.
                if (firstInit) { lock (UI.Lock) { Menus.Add(menu); } }
            }
        }
        ///<summary>Generates context menu strips with Cut Copy Paste for provided controls</summary>
        public static void SetCPP(Form parent, params Control[] controls)
        {
            // The local function and the lambdas capture this variable; InitSlim assigns it before
            // any of them can run.
            MenuX menu = null;

            string selectedText()
            {
                if (menu.SourceControl is TextBox tb) return tb.SelectedText;
                if (menu.SourceControl is RichTextBox rtb) return rtb.SelectedText;
                return Str.Empty;
            }

            // The command items sit at indexes 0 (Cut), 2 (Copy) and 4 (Paste), which the handler
            // and Opening rely on. The texts pass through Trans.Get because no Updater is given.
            InitSlim(ref menu, parent, (sender, e) =>
            {
                var control = menu.SourceControl;
                int index = menu.ItemIndex(e);
                // Cut and Copy act only when the source control has a non-empty selection.
                if (index == 0 || index == 2)
                {
                    if (Str.NotEmpty(selectedText()))
                    {
                        if (index == 0)
                        {
                            if (control is RichTextBox rtb) rtb.Cut();
                            else if (control is TextBox tb) tb.Cut();
                        }
                        else
                        {
                            if (control is RichTextBox rtb) rtb.Copy();
                            else if (control is TextBox tb) tb.Copy();
                        }
                    }
                }
                else if (index == 4)
                {
                    // A RichTextBox pastes through RTBox.Paste, which can start a new line first;
                    // a TextBox uses its own Paste.
                    if (control is RichTextBox rtb) RTBox.Paste(rtb);
                    else if (control is TextBox tb) tb.Paste();
                }
            }, "Cut", null, "Copy", null, "Paste");

            // One menu instance is shared by every listed control. Controls other than TextBox or
            // RichTextBox are skipped without error.
            for (int i = 0, cnt = controls.Length; i < cnt; i++)
            {
                var c = controls[i];
                if (c is RichTextBox || c is TextBox)
                {
                    c.ContextMenuStrip = menu;
                }
            }
            // On each opening, Cut and Copy are enabled by the current selection and Paste by
            // whether UI.GetClipboardText reports text. The tooltip is set only when it does.
            menu.Opening += (sender, e) =>
            {
                menu.Items[0].Enabled = menu.Items[2].Enabled = Str.NotEmpty(selectedText());
                if (menu.Items[4].Enabled = UI.GetClipboardText(out var text, 100))
                {
                    menu.Items[4].ToolTipText = text;
                }
            };
        }
        #endregion

        #region Events
        /// <summary>
        /// The first tick after a menu closes ends the blocking period and allows the ShowOn*
        /// helpers to open menus again.
        /// </summary>
        static void timerMenu_Tick(object sender, EventArgs e) { TimerMenu.Enabled = false; }      //prevent menu reopening for short period of time
        /// <summary>
        /// A click on a separator is not passed to the base, so ItemClicked handlers never see
        /// separators. The menu is brought to front and focused instead.
        /// </summary>
        protected override void OnItemClicked(ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem is ToolStripSeparator)
            {
                BringToFront(); Focus();
            }
            else base.OnItemClicked(e);
        }
        /// <summary>
        /// The handler is static so that SetToShow can also attach it to plain ContextMenuStrips.
        /// </summary>
        [SuppressMessage("Style", "IDE0060:Remove unused parameter", Justification = "<Pending>")]
        static void menu_Closing(object sender, ToolStripDropDownClosingEventArgs e) { TimerMenu.Enabled = true; }
        #endregion

        #region Add Items
        /// <summary>
        /// The timer is created only while it is null, so repeated calls reuse the same timer and
        /// do not add a second Tick handler.
        /// </summary>
        static void SetTimer()
        {
            if (TimerMenu == null)
            {
                TimerMenu = new Timer();
                TimerMenu.Tick += timerMenu_Tick;
            }
        }

        ///<summary>empty string entries will be added as separator</summary>
        static void SetItems(MenuX menu, Form parent, params string[] items)
        {
            menu.ParentForm = parent ?? UI.EmptyForm;
            if (items.Length != 0)
            {
                menu.ItemsText = items;
                menu.SuspendLayout();
                for (int i = 0, cnt = items.Length; i < cnt; i++)
                {
                    if (Str.IsEmpty(items[i])) { menu.Items.Add(Separator); }
                    else { menu.Items.Add(menu.Updater == null ? NewItem(Trans.Get(items[i]), false) : NewItem(items[i], false)); }
                }
                // The updater runs while layout is still suspended, so its text changes cause a
                // single layout pass.
                menu.Updater?.Invoke();     //when TransUpdating, layout will resume during updating
                menu.ResumeLayout();
                lock (UI.Lock) { Menus.Add(menu); }
            }
        }
        ///<summary>Set item count to zero before (Items.Clear())</summary>
        static void SetItems(MenuX menu, Form parent, int itemsCount)
        {
            menu.ParentForm = parent ?? UI.EmptyForm;
            if (itemsCount > 0)
            {
                menu.SuspendLayout();
                for (int i = 0; i < itemsCount; i++) { menu.Items.Add(NewItem()); }
                menu.Updater?.Invoke();     //when TransUpdating, layout will resume during updating
                menu.ResumeLayout();
                lock (UI.Lock) { Menus.Add(menu); }
            }
        }
        ///<summary>null values are added as separator</summary>
        static void SetItems(MenuX menu, Form parent, params ToolStripMenuItem[] items)
        {
            menu.ParentForm = parent ?? UI.EmptyForm;
            int cnt = items.Length;
            if (cnt > 0)
            {
                menu.ItemsText = new string[cnt];
                menu.SuspendLayout();
                for (int i = 0; i < cnt; i++)
                {
                    if (items[i] == null) { menu.Items.Add(Separator); }
                    else
                    {
                        menu.ItemsText[i] = items[i].Text;
                        if (menu.Updater == null) Trans.Set(items[i]);
                        menu.Items.Add(items[i]);
                    }
                }
                menu.Updater?.Invoke();     //when TransUpdating, layout will resume during updating
                menu.ResumeLayout();
                lock (UI.Lock) { Menus.Add(menu); }
            }
        }

        ///<summary>sets the default small padding for menu items</summary>
        static void SetPadding(MenuX menu)
        {
            var items = menu.Items;
            foreach (ToolStripItem i in items)
            {
                if (i is ToolStripMenuItem || i is ToolStripSeparator) { i.Padding = Pad; }
            }
        }
        ///<summary>sets the default small padding for menu items</summary>
        public static void SetPadding(params MenuX[] menus)
        {
            ToolStripItemCollection items;
            foreach (var m in menus)
            {
                items = m.Items;
                m.SuspendLayout();
                for (int i = 0, j = items.Count; i < j; i++)
                {
                    var it = items[i];
                    if (it is ToolStripMenuItem || it is ToolStripSeparator) { it.Padding = Pad; }
                }
                m.ResumeLayout();
            }
        }
        ///<summary>sets the default small padding for menu items</summary>
        public static void SetPadding(params ContextMenuStrip[] menus)
        {
            ToolStripItemCollection items;
            foreach (var m in menus)
            {
                items = m.Items;
                m.SuspendLayout();
                for (int i = 0, j = items.Count; i < j; i++)
                {
                    var it = items[i];
                    if (it is ToolStripMenuItem || it is ToolStripSeparator) { it.Padding = Pad; }
                }
                m.ResumeLayout();
            }
        }
        #endregion

        #region Public
        /// <summary>
        /// After RemoveAt, both i and cnt step back, so the element that shifted into slot i is
        /// checked next.
        /// </summary>
        internal static void Cleanup()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = Menus.Count; i < cnt; i++)
                {
                    if (Menus[i].ParentForm.IsDisposed) { Menus.RemoveAt(i); i--; cnt--; }
                }
            }
        }
        /// <summary>
        /// A menu with an Updater is refreshed only by it. Otherwise each menu item is retranslated
        /// from ItemsText at the same index, and separators and null or empty source texts are left
        /// as they are. Menus with neither are only suspended and resumed.
        /// </summary>
        internal static void UpdateTexts()
        {
            lock (UI.Lock)
            {
                for (int n = 0, cnt = Menus.Count; n < cnt; n++)
                {
                    Menus[n].SuspendLayout();
                    if (Menus[n].Updater != null) Menus[n].Updater.Invoke();
                    else if (Menus[n].ItemsText != null)
                    {
                        var items = Menus[n].Items;
                        for (int i = 0, cntj = items.Count; i < cntj; i++)
                        {
                            var item = items[i];
                            if (item is ToolStripMenuItem)
                            {
                                var text = Menus[n].ItemsText[i];
                                if (Str.NotEmpty(text)) item.Text = Trans.Get(text);
                            }
                        }
                    }
                    Menus[n].ResumeLayout();
                }
            }
        }
        /// <summary>
        /// Every registered menu takes its parent form's current font.
        /// </summary>
        internal static void UpdateFonts()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = Menus.Count; i < cnt; i++) { Menus[i].Font = Menus[i].ParentForm.Font; }
            }
        }
        /// <summary>
        /// Only menus whose ParentForm is f are changed.
        /// </summary>
        internal static void UpdateFonts(Form f)
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = Menus.Count; i < cnt; i++)
                {
                    if (Menus[i].ParentForm == f) { Menus[i].Font = f.Font; }
                }
            }
        }
        public static void SetFonts(Font f, params ContextMenuStrip[] menus)
        {
            for (int i = 0, cnt = menus.Length; i < cnt; i++) { menus[i].Font = f; }
        }

        /// <summary>
        /// A blank item gets the shared small padding, which matches what SetPadding applies.
        /// </summary>
        public static ToolStripMenuItem NewItem() { return new ToolStripMenuItem() { Padding = Pad }; }
        public static ToolStripMenuItem NewItem(string text, bool isChecked = false)
        {
            return new ToolStripMenuItem() { Text = text, Checked = isChecked, Padding = Pad };
        }
        /// <summary>
        /// Each get returns a new separator, because a ToolStrip item can belong to only one strip.
        /// </summary>
        public static ToolStripSeparator Separator { get { return new ToolStripSeparator() { Padding = Pad }; } }
        /// <summary>
        /// Items that are not menu items, such as separators, are left unchanged without an error.
        /// </summary>
        public void SetItem(int itemIndex, string text, bool isChecked = false, bool translate = false)
        {
            var item = Items[itemIndex];
            if (item is ToolStripMenuItem)
            {
                item.Text = translate ? Trans.Get(text) : text;
                (item as ToolStripMenuItem).Checked = isChecked;
            }
        }
        /// <summary>
        /// This compares the displayed, possibly translated text, checks only the first match and
        /// leaves the others as they are. It returns false when no item matches.
        /// </summary>
        public bool CheckItem(string itemText)
        {
            for (int i = 0, cnt = Items.Count; i < cnt; i++)
            {
                var item = Items[i];
                if (item is ToolStripMenuItem && item.Text == itemText)
                {
                    (item as ToolStripMenuItem).Checked = true;
                    return true;
                }
            }
            return false;
        }
        public void AddSeparator() { Items.Add(Separator); }
        public void AddItem(string text, bool isChecked = false, bool translate = false)
        {
            Items.Add(NewItem(translate ? Trans.Get(text) : text, isChecked));
        }
        /// <summary>
        /// The result is -1 when the clicked item is not in this menu.
        /// </summary>
        public int ItemIndex(ToolStripItemClickedEventArgs e) { return Items.IndexOf(e.ClickedItem); }
        /// <summary>
        /// This returns the source text from ItemsText, not the displayed translation.
        /// </summary>
        public string ItemText(int index) { return ItemsText[index]; }
        public string ItemText(ToolStripItemClickedEventArgs e) { return ItemsText[Items.IndexOf(e.ClickedItem)]; }

        /// <summary>
        /// The result is null when the last item is a separator.
        /// </summary>
        public ToolStripMenuItem LastItem { get { return Items[Items.Count - 1] as ToolStripMenuItem; } }
        public ToolStripMenuItem Item(int index) { return Items[index] as ToolStripMenuItem; }
        public ToolStripMenuItem Item(ToolStripItemClickedEventArgs e) { return e.ClickedItem as ToolStripMenuItem; }

        /// <summary>
        /// The source text is read as an integer; int.Parse throws FormatException when it is not
        /// numeric.
        /// </summary>
        public int ItemIntID(int index) { return int.Parse(ItemsText[index]); }
        public int ItemIntID(ToolStripItemClickedEventArgs e) { return int.Parse(ItemsText[Items.IndexOf(e.ClickedItem)]); }

        /// <summary>
        /// The button's location is in its parent's coordinates, so it is converted through the
        /// parent to screen coordinates. With the button at screen (500,200) and the menu 120 wide,
        /// the menu opens at (377,200), ending 3 px left of the button.
        /// </summary>
        public void ShowOnLeft(Button b)
        {
            if (!TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                Show(new Point(p.X - Width - 3, p.Y));
            }
        }
        /// <summary>
        /// The menu opens 3 px to the right of the button, aligned with its top edge.
        /// </summary>
        public void ShowOnRight(Button b)
        {
            if (!TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                Show(new Point(p.X + b.Width + 3, p.Y));
            }
        }
        /// <summary>
        /// The menu's right edge lines up 3 px past the button's right edge, 3 px below it. With
        /// the button at (500,200), size 80x25, and the menu 120 wide: x = 500-120+80+3 = 463, y =
        /// 200+25+3 = 228.
        /// </summary>
        public void ShowOnBottomLeft(Button b)
        {
            if (!TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                Show(new Point(p.X - Width + b.Width + 3, p.Y + b.Height + 3));
            }
        }
        /// <summary>
        /// The menu's left edge matches the button's, 3 px below the button.
        /// </summary>
        public void ShowOnBottomRight(Button b)
        {
            if (!TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                Show(new Point(p.X, p.Y + b.Height + 3));
            }
        }
        /// <summary>
        /// The branch depends on whether the menu is wider than the button: the N.SplitDif result
        /// plus 3 is subtracted from the button's x when the menu is wider, and added otherwise.
        /// </summary>
        public void ShowOnBottomCentered(Button b)
        {
            if (!TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                if (Width > b.Width)
                {
                    Show(new Point(p.X - (N.SplitDif(Width, b.Width) + 3), p.Y + b.Height + 3));
                }
                else
                {
                    Show(new Point(p.X + N.SplitDif(Width, b.Width) + 3, p.Y + b.Height + 3));
                }
            }
        }

        /// <summary>
        /// Only menu items from startIndex on are unchecked, so earlier items keep their state.
        /// </summary>
        public void UncheckItems(int startIndex = 0)
        {
            for (int i = startIndex, cnt = Items.Count; i < cnt; i++)
            {
                var t = Items[i];
                if (t is ToolStripMenuItem) (t as ToolStripMenuItem).Checked = false;
            }
        }
        /// <summary>
        /// The same startIndex applies to every menu passed in.
        /// </summary>
        public static void UncheckItems(int startIndex = 0, params ContextMenuStrip[] menus)
        {
            for (int i = 0, cnt = menus.Length; i < cnt; i++)
            {
                for (int j = startIndex, jcnt = menus[i].Items.Count; j < jcnt; j++)
                {
                    var t = menus[i].Items[j];
                    if (t is ToolStripMenuItem) (t as ToolStripMenuItem).Checked = false;
                }
            }
        }
        public static void UncheckItems(params ContextMenuStrip[] menus) { UncheckItems(0, menus); }

        /// <summary>
        /// This runs only when themes are off. It makes plain ContextMenuStrips arm the shared
        /// timer on closing, as MenuX instances do themselves.
        /// </summary>
        public static void SetToShow(params ContextMenuStrip[] menus)
        {
            if (Sett.UseThemes == false)
            {
                for (int i = 0, cnt = menus.Length; i < cnt; i++)
                {
                    if (menus[i] != null) menus[i].Closing += menu_Closing;
                }
            }
        }

        /// <summary>
        /// A null menu is ignored. These Button overloads do not call SetTimer, so TimerMenu must
        /// already exist, which any MenuX constructor ensures.
        /// </summary>
        public static void ShowOnLeft(ContextMenuStrip menu, Button b)
        {
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                menu.Show(new Point(p.X - menu.Width - 3, p.Y));
            }
        }
        public static void ShowOnBottomLeft(ContextMenuStrip menu, Button b)
        {
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                menu.Show(new Point(p.X - menu.Width + b.Width + 3, p.Y + b.Height + 3));
            }
        }
        public static void ShowOnBottomRight(ContextMenuStrip menu, Button b)
        {
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                menu.Show(new Point(p.X, p.Y + b.Height + 3));
            }
        }
        public static void ShowOnBottomCentered(ContextMenuStrip menu, Button b)
        {
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Parent.PointToScreen(b.Location);
                if (menu.Width > b.Width)
                {
                    menu.Show(new Point(p.X - (N.SplitDif(menu.Width, b.Width) + 3), p.Y + b.Height + 3));
                }
                else
                {
                    menu.Show(new Point(p.X + N.SplitDif(menu.Width, b.Width) + 3, p.Y + b.Height + 3));
                }
            }
        }
        /// <summary>
        /// These overloads call SetTimer first. The position is taken from the item's Bounds,
        /// converted through its Owner strip to screen coordinates.
        /// </summary>
        public static void ShowOnLeft(ContextMenuStrip menu, ToolStripMenuItem b)
        {
            SetTimer();
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Owner.PointToScreen(b.Bounds.Location);
                menu.Show(new Point(p.X - menu.Width - 3, p.Y));
            }
        }
        public static void ShowOnBottomLeft(ContextMenuStrip menu, ToolStripMenuItem b)
        {
            SetTimer();
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Owner.PointToScreen(b.Bounds.Location);
                menu.Show(new Point(p.X - menu.Width + b.Width + 3, p.Y + b.Height + 3));
            }
        }
        public static void ShowOnBottomRight(ContextMenuStrip menu, ToolStripMenuItem b)
        {
            SetTimer();
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Owner.PointToScreen(b.Bounds.Location);
                menu.Show(new Point(p.X, p.Y + b.Height + 3));
            }
        }
        public static void ShowOnBottomCentered(ContextMenuStrip menu, ToolStripMenuItem b)
        {
            SetTimer();
            if (menu != null && !TimerMenu.Enabled)
            {
                Point p = b.Owner.PointToScreen(b.Bounds.Location);
                if (menu.Width > b.Width)
                {
                    menu.Show(new Point(p.X - (N.SplitDif(menu.Width, b.Width) + 3), p.Y + b.Height + 3));
                }
                else
                {
                    menu.Show(new Point(p.X + N.SplitDif(menu.Width, b.Width) + 3, p.Y + b.Height + 3));
                }
            }
        }
        #endregion
    }

    ///<summary>Registers RichTextBoxes for color updates</summary>
    public static class RTBox
    {
        /// <summary>
        /// Guarded by UI.Lock in Add, Cleanup and the parameterless UpdateColors.
        /// </summary>
        static readonly List<RichTextBox> RTBoxes = new List<RichTextBox>();

        /// <summary>
        /// Colors are applied at once and the box is registered for later theme updates. Duplicates
        /// are not checked, so adding a box twice registers it twice.
        /// </summary>
        public static void Add(params RichTextBox[] rtBoxes)
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = rtBoxes.Length; i < cnt; i++)
                {
                    var rtb = rtBoxes[i];
                    rtb.ForeColor = GridColors.ForeColor;
                    rtb.BackColor = GridColors.BackColor;
                    RTBoxes.Add(rtb);
                }
            }
        }
        /// <summary>
        /// This colors the boxes without registering them, so later UpdateColors calls do not reach
        /// them.
        /// </summary>
        public static void Set(params RichTextBox[] rtBoxes) { UpdateColors(rtBoxes); }
        /// <summary>
        /// Str.UnixNL separators in the box text are replaced by Str.NL.
        /// </summary>
        public static string GetText(RichTextBox rtBox) { return rtBox.Text.Replace(Str.UnixNL, Str.NL); }
        /// <summary>
        /// remEmpty chooses between Str.RemEmpty and Str.RemNone as the split option.
        /// </summary>
        public static string[] GetTextLines(RichTextBox rtBox, bool remEmpty = true)
        {
            return rtBox.Text.Split(new string[] { Str.UnixNL },
                remEmpty ? Str.RemEmpty : Str.RemNone);
        }
        /// <summary>Pastes text from clipboard and returns true if it contains text</summary>
        public static bool Paste(RichTextBox rtbox)
        {
            // When the clipboard has no text, nothing changes and false is returned.
            if (Clipboard.ContainsText())
            {
                // When there is no selection, the caret is at the end of non-empty text and the
                // text does not already end with Str.UnixNL, Str.NL is appended first so the
                // pasted text starts on a new line.
                if (rtbox.SelectionLength == 0 && rtbox.SelectionStart == rtbox.Text.Length && rtbox.TextLength > 0 && !rtbox.Text.EndsWith(Str.UnixNL))
                {
                    rtbox.AppendText(Str.NL);
                }
                rtbox.Focus();
                // Only the plain Text clipboard format is pasted, so rich formatting is not
                // inserted.
                rtbox.Paste(DataFormats.GetFormat("Text"));
                return true;
            }
            return false;
        }

        internal static void Cleanup()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = RTBoxes.Count; i < cnt; i++)
                {
                    // A box with no Parent is treated as gone. The index and count step back so
                    // the element that shifted into slot i is still checked.
                    if (RTBoxes[i].Parent == null) { RTBoxes.RemoveAt(i); i--; cnt--; }
                }
            }
        }
        /// <summary>
        /// Every registered box is recolored from the current GridColors.
        /// </summary>
        internal static void UpdateColors()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = RTBoxes.Count; i < cnt; i++)
                {
                    var rtb = RTBoxes[i];
                    rtb.ForeColor = GridColors.ForeColor;
                    rtb.BackColor = GridColors.BackColor;
                }
            }
        }
        public static void UpdateColors(params RichTextBox[] rtBoxes)
        {
            for (int i = 0, cnt = rtBoxes.Length; i < cnt; i++)
            {
                var rtb = rtBoxes[i];
                rtb.ForeColor = GridColors.ForeColor;
                rtb.BackColor = GridColors.BackColor;
            }
        }

    }
    public class FormTagObj
    {
        /// <summary>
        /// WasMaximized is internal, while ID and Obj are open to any caller.
        /// </summary>
        internal bool WasMaximized;
        public int ID;
        public object Obj;
    }
    ///<summary>Registers TextBoxes for color updates</summary>
    public static class TBox
    {
        /// <summary>
        /// Guarded by UI.Lock in Add, Cleanup and the parameterless UpdateColors.
        /// </summary>
        static readonly List<TextBox> TBoxes = new List<TextBox>();

        /// <summary>
        /// Colors are applied at once and the box is registered for later theme updates. Duplicates
        /// are not checked.
        /// </summary>
        public static void Add(params TextBox[] tBoxes)
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = tBoxes.Length; i < cnt; i++)
                {
                    var tb = tBoxes[i];
                    tb.ForeColor = GridColors.ForeColor;
                    tb.BackColor = GridColors.BackColor;
                    TBoxes.Add(tb);
                }
            }
        }
        /// <summary>
        /// This colors the boxes without registering them, so later UpdateColors calls do not reach
        /// them.
        /// </summary>
        public static void Set(params TextBox[] tBoxes) { UpdateColors(tBoxes); }

        internal static void Cleanup()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = TBoxes.Count; i < cnt; i++)
                {
                    // A box with no Parent is dropped. The index and count step back so the
                    // shifted element is still checked.
                    if (TBoxes[i].Parent == null) { TBoxes.RemoveAt(i); i--; cnt--; }
                }
            }
        }
        internal static void UpdateColors()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = TBoxes.Count; i < cnt; i++)
                {
                    var tb = TBoxes[i];
                    tb.ForeColor = GridColors.ForeColor;
                    tb.BackColor = GridColors.BackColor;
                }
            }
        }
        /// <summary>
        /// This recolors only the given boxes; it does not take the lock or touch the registry.
        /// </summary>
        public static void UpdateColors(params TextBox[] tBoxes)
        {
            for (int i = 0, cnt = tBoxes.Length; i < cnt; i++)
            {
                var tb = tBoxes[i];
                tb.ForeColor = GridColors.ForeColor;
                tb.BackColor = GridColors.BackColor;
            }
        }

    }
}
