using System.Collections.Generic;
using System.Windows.Forms;
using PELRIMEX.Translate;

namespace PELRIMEX.Interface
{
    ///<summary>Registers DataGridViews for colour, font and header text updates</summary>
    public static class Grid
    {
        /// <summary>
        /// Grids and Headers are parallel lists: entry i of one belongs to entry i of the other, so
        /// every add and remove must change both together.
        /// </summary>
        static readonly List<DataGridView> Grids = new List<DataGridView>();
        /// <summary>
        /// The header texts each grid was added with, by column index.
        /// </summary>
        static readonly List<string[]> Headers = new List<string[]>();

        public static void Add(params DataGridView[] grids)
        {
            lock (UI.Lock)
            {
                foreach (var g in grids)
                {
                    // The untranslated header texts are kept so that UpdateTexts can translate
                    // from the source again after a language change, instead of translating an
                    // already translated text.
                    var headers = new string[g.Columns.Count];
                    for (int i = 0; i < headers.Length; i++)
                    {
                        headers[i] = g.Columns[i].HeaderText;
                        g.Columns[i].HeaderText = Trans.Get(headers[i]);
                    }
                    Grids.Add(g);
                    Headers.Add(headers);
                    SetColors(g);
                }
            }
        }

        internal static void Cleanup()
        {
            lock (UI.Lock)
            {
                // The loop walks backwards so RemoveAt does not shift entries that have not been
                // visited yet.
                for (int i = Grids.Count - 1; i >= 0; i--)
                {
                    if (Grids[i].IsDisposed) { Grids.RemoveAt(i); Headers.RemoveAt(i); }
                }
            }
        }
        internal static void UpdateColors()
        {
            lock (UI.Lock) Grids.ForEach(SetColors);
        }
        internal static void UpdateFonts(Form f)
        {
            lock (UI.Lock)
            {
                foreach (var g in Grids)
                {
                    // Only grids that Forms.Get places on f take its font.
                    if (Forms.Get(g) == f) g.Font = f.Font;
                }
            }
        }
        internal static void UpdateTexts()
        {
            lock (UI.Lock)
            {
                for (int i = 0, cnt = Grids.Count; i < cnt; i++)
                {
                    var columns = Grids[i].Columns;
                    // Both lengths bound the loop, since columns can be added or removed after
                    // Add.
                    for (int j = 0; j < Headers[i].Length && j < columns.Count; j++)
                        columns[j].HeaderText = Trans.Get(Headers[i][j]);
                }
            }
        }

        static void SetColors(DataGridView g)
        {
            g.ForeColor = g.DefaultCellStyle.ForeColor = GridColors.ForeColor;
            g.BackgroundColor = g.DefaultCellStyle.BackColor = GridColors.BackColor;
        }
    }

    /// <summary>
    /// The names of the modifier keys, as hotkeys show them, in the current language.
    /// </summary>
    public static class TKeys
    {
        public static string Ctrl = "Ctrl", Shift = "Shift", Alt = "Alt", Win = "Win";

        internal static void UpdateTexts()
        {
            Ctrl = Trans.Get("Ctrl");
            Shift = Trans.Get("Shift");
            Alt = Trans.Get("Alt");
            Win = Trans.Get("Win");
        }
    }
}
