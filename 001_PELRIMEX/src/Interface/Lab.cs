/*
 * Keeps a registry of WinForms labels in five parallel lists that share one index per label, so
 * that colors and translated texts can be applied again later. Add and AddWithoutText style each
 * label and append one entry to every list. Set and Reset change a registered label's flags, and
 * UpdateColors and UpdateTexts apply again what those lists store. Cleanup drops labels that no
 * longer have a parent from all five lists together. All work is done under UI.Lock.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PELRIMEX.Interface
{
    using Translate;
    using Threads;

    public static class Lab
    {
        /// <summary>
        /// Entry i of each of the five lists describes Labs[i], so every insertion and removal must
        /// touch all five lists.
        /// </summary>
        private static readonly List<Label> Labs = new List<Label>();
        private static readonly List<bool> LabsColored = new List<bool>();
        private static readonly List<bool> LabsErrorColors = new List<bool>();
        /// <summary>
        /// A null entry means the text comes from LabsText through Trans.Get; a non-null entry is
        /// called instead.
        /// </summary>
        private static readonly List<MethodInvoker> LabsUpdater = new List<MethodInvoker>();
        /// <summary>
        /// Holds the label's Text at registration, which UpdateTexts later passes to Trans.Get.
        /// </summary>
        private static readonly List<string> LabsText = new List<string>();

        public static void Add(bool colored, params Label[] labs)
        {
            lock (UI.Lock)
            {
                for (int i = 0, C = labs.Length; i < C; ++i)
                {
                    Label lab = labs[i];

                    lab.FlatStyle = FlatStyle.Flat;
                    lab.BorderStyle = BorderStyle.None;
                    lab.ForeColor = colored ? LabColors.ForeColor : GridColors.ForeColor;
                    lab.BackColor = colored ? LabColors.BackColor : Color.Transparent;

                    LabsText.Add(lab.Text);
                    LabsUpdater.Add(null);
                    LabsColored.Add(colored);
                    LabsErrorColors.Add(false);
                    Trans.Set(lab);

                    Labs.Add(lab);
                }
            }
        }

        /// <summary>
        /// Registers the label with an empty stored text and without calling Trans.Set, so
        /// UpdateTexts leaves its text alone unless an updater is added.
        /// </summary>
        public static void AddWithoutText(bool colored, params Label[] labs)
        {
            lock (UI.Lock)
            {
                for (int i = 0, C = labs.Length; i < C; ++i)
                {
                    Label lab = labs[i];

                    lab.FlatStyle = FlatStyle.Flat;
                    lab.BorderStyle = BorderStyle.None;
                    lab.ForeColor = colored ? LabColors.ForeColor : GridColors.ForeColor;
                    lab.BackColor = colored ? LabColors.BackColor : Color.Transparent;

                    LabsText.Add(Str.Empty);
                    LabsUpdater.Add(null);
                    LabsErrorColors.Add(false);
                    LabsColored.Add(colored);

                    Labs.Add(lab);
                }
            }
        }

        public static void AddUpdater(Label lab, MethodInvoker updater)
        {
            lock (UI.Lock)
            {
                // The label must already be registered: an IndexOf result of -1 makes the list
                // indexer throw ArgumentOutOfRangeException.
                LabsUpdater[Labs.IndexOf(lab)] = updater;
                // The updater runs once at once, so the label shows its text without waiting for
                // the next UpdateTexts.
                updater();
            }
        }

        internal static void Cleanup()
        {
            lock (UI.Lock)
                for (int i = 0, Count = Labs.Count; i < Count; ++i)
                {
                    if (Labs[i].Parent == null)
                    {
                        LabsUpdater.RemoveAt(i);
                        LabsText.RemoveAt(i);
                        LabsColored.RemoveAt(i);
                        LabsErrorColors.RemoveAt(i);
                        Labs.RemoveAt(i);
                        // After RemoveAt, the next entry moves into slot i, so i is stepped back
                        // to check it, and Count shrinks to keep the bound in range.
                        i--; Count--;
                    }
                }
        }

        internal static void UpdateColors()
        {
            lock (UI.Lock)
                for (int i = 0, Count = Labs.Count; i < Count; ++i)
                {
                    Label lab = Labs[i];

                    // Error colors apply only to colored labels; uncolored labels always get the
                    // grid fore color and a transparent background.
                    if (LabsColored[i])
                    {
                        if (LabsErrorColors[i])
                        {
                            lab.ForeColor = LabColors.ErrorForeColor; lab.BackColor = LabColors.ErrorBackColor;
                        }
                        else
                        {
                            lab.ForeColor = LabColors.ForeColor; lab.BackColor = LabColors.BackColor;
                        }
                    }
                    else
                    {
                        lab.ForeColor = GridColors.ForeColor; lab.BackColor = Color.Transparent;
                    }
                }
        }

        internal static void UpdateTexts()
        {
            lock (UI.Lock)
                for (int i = 0, Count = Labs.Count; i < Count; ++i)
                {
                    // An updater takes precedence over the stored text, and an empty stored text
                    // leaves the label untouched.
                    if (LabsUpdater[i] == null) { if (!Str.IsEmpty(LabsText[i])) Labs[i].Text = Trans.Get(LabsText[i]); }
                    else LabsUpdater[i]();
                }
        }

        public static void UpdateTexts(params Label[] labs)
        {
            lock (UI.Lock)
                for (int i = 0, C = labs.Length, Count = Labs.Count; i < C; ++i)
                {
                    int lab = Labs.IndexOf(labs[i]);
                    // Labels that are not registered are skipped without error.
                    if (lab > -1)
                    { if (LabsUpdater[lab] == null) { if (!Str.IsEmpty(LabsText[lab])) Labs[lab].Text = Trans.Get(LabsText[lab]); } else LabsUpdater[lab](); }
                }
        }

        public static void Set(Label lab, bool colored, bool errorColors)
        {
            lock (UI.Lock)
            {
                lab.FlatStyle = FlatStyle.Flat;
                lab.BorderStyle = BorderStyle.None;

                int ind = Labs.IndexOf(lab);
                // Only registered labels keep these flags, so UpdateColors preserves the new look
                // for them; an unregistered label is still styled here but not on later updates.
                if (ind > -1) { LabsColored[ind] = colored; LabsErrorColors[ind] = errorColors; }

                if (colored)
                {
                    // errorColors only matters when colored is true, though it is stored in both
                    // cases.
                    lab.ForeColor = errorColors ? LabColors.ErrorForeColor : LabColors.ForeColor; lab.BackColor = errorColors ? LabColors.ErrorBackColor : LabColors.BackColor;
                }
                else
                {
                    lab.ForeColor = GridColors.ForeColor; lab.BackColor = Color.Transparent;
                }
            }
        }

        public static void Set(bool colored, bool errorColors, params Label[] labs)
        {
            for (int i = 0, C = labs.Length; i < C; ++i) Set(labs[i], colored, errorColors);
        }

        public static void Reset(Label lab)
        {
            lock (UI.Lock)
            {
                int ind = Labs.IndexOf(lab);
                // Clears both flags, so later UpdateColors calls keep the plain grid look.
                if (ind > -1) { LabsColored[ind] = false; LabsErrorColors[ind] = false; }
                lab.ForeColor = GridColors.ForeColor; lab.BackColor = Color.Transparent;
            }
        }

        public static void Reset(params Label[] labs)
        {
            for (int i = 0, C = labs.Length; i < C; ++i) Reset(labs[i]);
        }


        public static void Hide(params Label[] labs)
        {
            // Works on any label, registered or not, and takes UI.Lock like the other members.
            lock (UI.Lock)
                for (int i = 0, C = labs.Length; i < C; ++i)
                    labs[i].Hide();
        }

        public static void Show(params Label[] labs)
        {
            lock (UI.Lock)
                for (int i = 0, C = labs.Length; i < C; ++i)
                    labs[i].Show();
        }
    }
}
