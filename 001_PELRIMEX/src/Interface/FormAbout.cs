using System.Drawing;
using System.Windows.Forms;
using PELRIMEX.Translate;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// The About window of UI.ShowAbout: the program's About, Changes, Credits and Help texts from
    /// Sett.ResMan, and its licence. It opens on Help when asked, else on Changes once after an
    /// update.
    /// </summary>
    public class FormAbout : Form
    {
        public FormAbout(bool showHelp)
        {
            Forms.Set(this, InitializeComponent);
            AddPage("About", Res("About"));
            AddPage("Changes", Res("Changes"));
            AddPage("Credits", Res("Credits"));
            AddPage("Help", Res("Help"));
            AddPage("License", Sett.EULA);
            tabs.SelectedIndex = showHelp ? 3 : Sett.ShowAppChanges ? 1 : 0;
            Sett.ShowAppChanges = false;
        }

        /// <summary>
        /// The program's text of that name, or for a licensed copy its _Licensed variant where
        /// there is one.
        /// </summary>
        private static string Res(string name)
            => (Sett.Licensed ? Sett.ResMan?.GetString(name + "_Licensed") : null) ?? Sett.ResMan?.GetString(name) ?? Str.Empty;

        private void AddPage(string title, string text)
        {
            var page = new TabPage(Trans.Get(title)) { Padding = new Padding(6) };
            var tb = new TextBox
            {
                BorderStyle = BorderStyle.None, Dock = DockStyle.Fill, Multiline = true, ReadOnly = true,
                ScrollBars = ScrollBars.Vertical, TabStop = false, Text = text
            };
            TBox.Set(tb);
            page.Controls.Add(tb);
            tabs.TabPages.Add(page);
        }

        private void InitializeComponent()
        {
            tabs = new TabControl(); btnOK = new Button(); SuspendLayout();
            tabs.Dock = DockStyle.Fill; tabs.Name = "tabs";
            btnOK.DialogResult = DialogResult.OK; btnOK.Dock = DockStyle.Bottom; btnOK.Name = "btnOK"; btnOK.Text = Trans.Get("OK");
            AcceptButton = btnOK; CancelButton = btnOK; ClientSize = new Size(560, 400); Controls.Add(tabs); Controls.Add(btnOK);
            MaximizeBox = false; MinimizeBox = false; Name = "FormAbout"; Padding = new Padding(10); StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }
        private TabControl tabs; private Button btnOK;
    }
}
