using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELRIMEX.Translate;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// Registered buttons with the texts they were added with, kept for theme and language
    /// changes. Btn and CBtn each keep one.
    /// </summary>
    internal class ButtonList
    {
        private readonly List<Button> Buttons = new List<Button>();
        private readonly List<string> Texts = new List<string>();
        /// <summary>
        /// The buttons of the last Add, which AddWork wires.
        /// </summary>
        private Button[] Last = new Button[0];

        internal void Add(Button[] btns)
        {
            lock (UI.Lock)
            {
                foreach (var b in btns)
                {
                    Texts.Add(b.Text);
                    Trans.Set(b);
                    Buttons.Add(b);
                }
                Last = btns;
            }
        }

        /// <summary>
        /// The n-th work runs when the n-th button of the last Add is clicked.
        /// </summary>
        internal void AddWork(MethodInvoker[] works)
        {
            for (int i = 0, n = Math.Min(works.Length, Last.Length); i < n; i++)
            {
                var work = works[i];
                Last[i].Click += (sender, e) => work();
            }
        }

        /// <summary>
        /// Drops the buttons of disposed forms.
        /// </summary>
        internal void Cleanup()
        {
            lock (UI.Lock)
                for (int i = Buttons.Count - 1; i >= 0; i--)
                    if (Buttons[i].IsDisposed)
                    {
                        Buttons.RemoveAt(i);
                        Texts.RemoveAt(i);
                    }
        }

        internal void UpdateTexts()
        {
            lock (UI.Lock)
                for (int i = 0, n = Buttons.Count; i < n; i++)
                    if (Str.NotEmpty(Texts[i]))
                        Buttons[i].Text = Trans.Get(Texts[i]);
        }

        internal void UpdateColors(Action<Button> paint)
        {
            lock (UI.Lock)
                Buttons.ForEach(paint);
        }
    }

    /// <summary>
    /// Buttons drawn in the theme's colours, with their texts translated, and a work each.
    /// </summary>
    public static class Btn
    {
        private static readonly ButtonList List = new ButtonList();

        public static void Add(params Button[] btns)
        {
            List.Add(btns);
            Array.ForEach(btns, Paint);
        }
        /// <inheritdoc cref="ButtonList.AddWork(MethodInvoker[])"/>
        public static void AddWork(params MethodInvoker[] works) => List.AddWork(works);
        internal static void Cleanup() => List.Cleanup();
        internal static void UpdateColors() => List.UpdateColors(Paint);
        internal static void UpdateTexts() => List.UpdateTexts();

        private static void Paint(Button b)
        {
            if (Sett.UseThemes != false)
            {
                b.ForeColor = BtnColors.ForeColor;
                b.BackColor = BtnColors.BackColor;
            }
        }
    }

    /// <summary>
    /// Check buttons: as Btn, and each is on or off, shown in the CBtnColors. A click only runs
    /// the button's work, which decides what is checked.
    /// </summary>
    public static class CBtn
    {
        private static readonly ButtonList List = new ButtonList();
        private static readonly HashSet<Button> Checked = new HashSet<Button>();

        public static void Add(params Button[] btns)
        {
            List.Add(btns);
            Array.ForEach(btns, Paint);
        }
        /// <inheritdoc cref="ButtonList.AddWork(MethodInvoker[])"/>
        public static void AddWork(params MethodInvoker[] works) => List.AddWork(works);

        public static void Set(Button b, bool check)
        {
            lock (UI.Lock)
            {
                if (check)
                    Checked.Add(b);
                else
                    Checked.Remove(b);
            }
            Paint(b);
        }
        public static void Check(params Button[] btns) => Array.ForEach(btns, b => Set(b, true));
        public static void Uncheck(params Button[] btns) => Array.ForEach(btns, b => Set(b, false));
        public static bool IsChecked(Button b)
        {
            lock (UI.Lock)
                return Checked.Contains(b);
        }

        internal static void Cleanup()
        {
            List.Cleanup();
            lock (UI.Lock)
                Checked.RemoveWhere(b => b.IsDisposed);
        }
        internal static void UpdateColors() => List.UpdateColors(Paint);
        internal static void UpdateTexts() => List.UpdateTexts();

        private static void Paint(Button b)
        {
            var on = IsChecked(b);
            b.ForeColor = on ? CBtnColors.CheckedForeColor : CBtnColors.ForeColor;
            b.BackColor = on ? CBtnColors.CheckedBackColor : CBtnColors.BackColor;
        }
    }
}
