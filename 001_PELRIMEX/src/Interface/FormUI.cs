using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELRIMEX.IO;
using PELRIMEX.Translate;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// The font, language and theme dialog of UI.ShowSettings. OK applies the choice through
    /// UI.Update; the caller then stores it.
    /// </summary>
    public class FormUI : Form
    {
        /// <summary>
        /// The dialog changes only this copy. Nothing is applied before OK.
        /// </summary>
        private Font ChosenFont = Sett.Font;

        public FormUI()
        {
            Forms.Set(this, InitializeComponent);
            Btn.Add(btnFont, btnOK, btnCancel);
            // The works pair with btnFont and btnOK. btnCancel gets none and only closes through
            // its DialogResult.
            Btn.AddWork(ChooseFont, () => UI.Update(ChosenFont, Choice(cbLang), Choice(cbTheme)));
            Lab.Add(false, labFont, labLang, labTheme);
            btnFont.Text = FontText(ChosenFont);
            // The current language and theme are matched by file name without extension.
            Fill(cbLang, Sett.LangsPath, ".lang", "English", Sett.Lang);
            Fill(cbTheme, Sett.ThemesPath, ".dat", "Default", Sett.Theme);
        }

        private static string FontText(Font f) => Str.Join(f.Name, ", ", f.SizeInPoints.ToString());

        /// <summary>
        /// The first entry stands for no file (the English texts, the default colours); the others
        /// are the names of the files in dir.
        /// </summary>
        private static void Fill(ComboBox cb, string dir, string extWithDot, string none, string current)
        {
            cb.Items.Add(Trans.Get(none));
            Folders.GetFilesSorted(dir, extWithDot, out List<string> files, out _, false, true);
            foreach (var f in files)
                cb.Items.Add(Paths.GetNameWithoutExt(f));
            // A current name that is no longer among the files falls back to the first entry.
            cb.SelectedIndex = Str.IsEmpty(current) ? 0 : Math.Max(0, cb.Items.IndexOf(current));
        }
        /// <summary>
        /// The first entry maps to an empty name, meaning no file.
        /// </summary>
        private static string Choice(ComboBox cb) => cb.SelectedIndex > 0 ? (string)cb.SelectedItem : Str.Empty;

        private void ChooseFont()
        {
            using var d = new FontDialog { Font = ChosenFont };
            // The chosen font is kept only on OK.
            if (d.ShowDialog(this) == DialogResult.OK)
                btnFont.Text = FontText(ChosenFont = d.Font);
        }

        private void InitializeComponent()
        {
            table = new TableLayoutPanel(); labFont = new Label(); labLang = new Label(); labTheme = new Label();
            btnFont = new Button(); cbLang = new ComboBox(); cbTheme = new ComboBox(); btnOK = new Button(); btnCancel = new Button();
            table.SuspendLayout(); SuspendLayout();
            table.AutoSize = true; table.ColumnCount = 2; table.Dock = DockStyle.Fill; table.Name = "table"; table.RowCount = 4;
            table.Controls.Add(labFont, 0, 0); table.Controls.Add(btnFont, 1, 0); table.Controls.Add(labLang, 0, 1); table.Controls.Add(cbLang, 1, 1);
            table.Controls.Add(labTheme, 0, 2); table.Controls.Add(cbTheme, 1, 2); table.Controls.Add(btnOK, 0, 3); table.Controls.Add(btnCancel, 1, 3);
            labFont.Anchor = AnchorStyles.Left; labFont.AutoSize = true; labFont.Name = "labFont"; labFont.Text = "Font";
            labLang.Anchor = AnchorStyles.Left; labLang.AutoSize = true; labLang.Name = "labLang"; labLang.Text = "Language";
            labTheme.Anchor = AnchorStyles.Left; labTheme.AutoSize = true; labTheme.Name = "labTheme"; labTheme.Text = "Theme";
            btnFont.AutoSize = true; btnFont.Dock = DockStyle.Fill; btnFont.Name = "btnFont";
            cbLang.Dock = DockStyle.Fill; cbLang.DropDownStyle = ComboBoxStyle.DropDownList; cbLang.Name = "cbLang";
            cbTheme.Dock = DockStyle.Fill; cbTheme.DropDownStyle = ComboBoxStyle.DropDownList; cbTheme.Name = "cbTheme";
            btnOK.AutoSize = true; btnOK.DialogResult = DialogResult.OK; btnOK.Dock = DockStyle.Fill; btnOK.Name = "btnOK"; btnOK.Text = "OK";
            btnCancel.AutoSize = true; btnCancel.DialogResult = DialogResult.Cancel; btnCancel.Dock = DockStyle.Fill; btnCancel.Name = "btnCancel"; btnCancel.Text = "Cancel";
            AcceptButton = btnOK; AutoSize = true; AutoSizeMode = AutoSizeMode.GrowAndShrink; CancelButton = btnCancel; ClientSize = new Size(360, 160);
            Controls.Add(table); MaximizeBox = false; MinimizeBox = false; Name = "FormUI"; Padding = new Padding(10);
            StartPosition = FormStartPosition.CenterScreen; Text = "Settings";
            table.ResumeLayout(false); table.PerformLayout(); ResumeLayout(false); PerformLayout();
        }
        private TableLayoutPanel table; private Label labFont; private Label labLang; private Label labTheme; private Button btnFont;
        private ComboBox cbLang; private ComboBox cbTheme; private Button btnOK; private Button btnCancel;
    }

    /// <summary>
    /// The window of the theme editor. Like FormSay and FormUI, Forms.Set keeps no bounds for it.
    /// </summary>
    public class FormThemes : Form
    {
    }
}
