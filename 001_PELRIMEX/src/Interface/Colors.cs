using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// The colour sets of a theme. UI.SaveTheme and UI.LoadTheme write and read them in a fixed
    /// order, each colour as one ARGB Int32; Reset gives the system colours.
    /// </summary>
    internal static class ThemeColors
    {
        /// <summary>
        /// Each colour is four bytes with its alpha. A named system colour reads back as a plain
        /// ARGB value, no longer tied to the Windows scheme.
        /// </summary>
        internal static Color Read(BinaryReader br) => Color.FromArgb(br.ReadInt32());
        internal static void Write(BinaryWriter bw, params Color[] colors)
        {
            foreach (var c in colors)
                bw.Write(c.ToArgb());
        }
    }

    public static class BtnColors
    {
        public static Color ForeColor, BackColor;
        /// <summary>
        /// The static constructor sets the system colours before first use, so without a theme the
        /// defaults hold.
        /// </summary>
        static BtnColors() => Reset();
        public static void Reset() { ForeColor = SystemColors.ControlText; BackColor = SystemColors.Control; }
        /// <summary>
        /// Read must take the colours in the order Write gives them, ForeColor then BackColor, or
        /// they land swapped.
        /// </summary>
        public static void Read(BinaryReader br) { ForeColor = ThemeColors.Read(br); BackColor = ThemeColors.Read(br); }
        public static void Write(BinaryWriter bw) => ThemeColors.Write(bw, ForeColor, BackColor);
    }

    /// <summary>
    /// Check buttons: the Checked colours show a button that is on.
    /// </summary>
    public static class CBtnColors
    {
        public static Color ForeColor, BackColor, CheckedForeColor, CheckedBackColor;
        static CBtnColors() => Reset();
        public static void Reset()
        {
            ForeColor = SystemColors.ControlText; BackColor = SystemColors.Control;
            CheckedForeColor = SystemColors.HighlightText; CheckedBackColor = SystemColors.Highlight;
        }
        /// <summary>
        /// Four colours, 16 bytes, in the order of Write. A set of two colours reads 8.
        /// </summary>
        public static void Read(BinaryReader br)
        {
            ForeColor = ThemeColors.Read(br); BackColor = ThemeColors.Read(br);
            CheckedForeColor = ThemeColors.Read(br); CheckedBackColor = ThemeColors.Read(br);
        }
        public static void Write(BinaryWriter bw) => ThemeColors.Write(bw, ForeColor, BackColor, CheckedForeColor, CheckedBackColor);
    }

    public static class FormColors
    {
        public static Color ForeColor, BackColor;
        static FormColors() => Reset();
        public static void Reset() { ForeColor = SystemColors.ControlText; BackColor = SystemColors.Control; }
        public static void Read(BinaryReader br) { ForeColor = ThemeColors.Read(br); BackColor = ThemeColors.Read(br); }
        public static void Write(BinaryWriter bw) => ThemeColors.Write(bw, ForeColor, BackColor);
    }

    /// <summary>
    /// Grids, text boxes and plain labels.
    /// </summary>
    public static class GridColors
    {
        public static Color ForeColor, BackColor;
        static GridColors() => Reset();
        public static void Reset() { ForeColor = SystemColors.WindowText; BackColor = SystemColors.Window; }
        public static void Read(BinaryReader br) { ForeColor = ThemeColors.Read(br); BackColor = ThemeColors.Read(br); }
        public static void Write(BinaryWriter bw) => ThemeColors.Write(bw, ForeColor, BackColor);
    }

    /// <summary>
    /// Coloured labels, with the Error colours for labels that report a fault.
    /// </summary>
    public static class LabColors
    {
        public static Color ForeColor, BackColor, ErrorForeColor, ErrorBackColor;
        static LabColors() => Reset();
        public static void Reset()
        {
            ForeColor = SystemColors.InfoText; BackColor = SystemColors.Info;
            // The error colours are fixed, not system colours, so they look the same under every
            // Windows scheme.
            ErrorForeColor = Color.White; ErrorBackColor = Color.Firebrick;
        }
        public static void Read(BinaryReader br)
        {
            ForeColor = ThemeColors.Read(br); BackColor = ThemeColors.Read(br);
            ErrorForeColor = ThemeColors.Read(br); ErrorBackColor = ThemeColors.Read(br);
        }
        public static void Write(BinaryWriter bw) => ThemeColors.Write(bw, ForeColor, BackColor, ErrorForeColor, ErrorBackColor);
    }

    /// <summary>
    /// The colour table of MenuX.Rend: menus drawn on BackColor, with ForeColor for their texts.
    /// </summary>
    public class MenuColors : ProfessionalColorTable
    {
        /// <summary>
        /// The colours are static, so every table shows the current theme without being made anew.
        /// </summary>
        public static Color ForeColor, BackColor;
        static MenuColors() => Reset();
        public static void Reset() { ForeColor = SystemColors.MenuText; BackColor = SystemColors.Menu; }
        public static void Read(BinaryReader br) { ForeColor = ThemeColors.Read(br); BackColor = ThemeColors.Read(br); }
        public static void Write(BinaryWriter bw) => ThemeColors.Write(bw, ForeColor, BackColor);

        public override Color ToolStripDropDownBackground => BackColor;
        /// <summary>
        /// The margin gradient begins, runs and ends in BackColor, so the image margin is one flat
        /// colour.
        /// </summary>
        public override Color ImageMarginGradientBegin => BackColor;
        public override Color ImageMarginGradientMiddle => BackColor;
        public override Color ImageMarginGradientEnd => BackColor;
    }
}
