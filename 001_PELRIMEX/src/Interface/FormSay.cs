using System.Drawing;
using System.Windows.Forms;
using PELRIMEX.Translate;

namespace PELRIMEX.Interface
{
    /// <summary>
    /// The message dialog of UI.Say, UI.Ask and UI.Retry. The OK button gives DialogResult.OK and
    /// the Cancel button, shown unless okOnly, gives DialogResult.No.
    /// </summary>
    public class FormSay : Form
    {
        /// <param name="critical">Shows the text in the error colours.</param>
        /// <param name="topMost">Keeps the dialog above other windows.</param>
        /// <param name="okOnly">Shows the OK button alone.</param>
        /// <param name="coverParent">Lays the dialog over the active form.</param>
        /// <param name="okBtnText">Text of the OK button, translated.</param>
        public FormSay(string text, bool critical, bool topMost, bool okOnly, bool coverParent, string okBtnText = null)
        {
            Forms.Set(this, InitializeComponent);
            tbText.Text = text;
            tbText.ForeColor = critical ? LabColors.ErrorForeColor : GridColors.ForeColor;
            tbText.BackColor = critical ? LabColors.ErrorBackColor : GridColors.BackColor;
            TopMost = topMost;
            btnOK.Text = Trans.Get(okBtnText ?? "OK");
            btnNo.Text = Trans.Get("Cancel");
            btnNo.Visible = !okOnly;
            CancelButton = okOnly ? btnOK : btnNo;
            if (coverParent && Forms.GotParent(out var parent))
            {
                StartPosition = FormStartPosition.Manual;
                Bounds = parent.Bounds;
            }
        }

        private void InitializeComponent()
        {
            tbText = new TextBox(); panelButtons = new FlowLayoutPanel(); btnOK = new Button(); btnNo = new Button();
            panelButtons.SuspendLayout(); SuspendLayout();
            tbText.BorderStyle = BorderStyle.None; tbText.Dock = DockStyle.Fill; tbText.Multiline = true; tbText.Name = "tbText";
            tbText.ReadOnly = true; tbText.ScrollBars = ScrollBars.Vertical; tbText.TabStop = false;
            panelButtons.AutoSize = true; panelButtons.Dock = DockStyle.Bottom; panelButtons.FlowDirection = FlowDirection.RightToLeft;
            panelButtons.Name = "panelButtons"; panelButtons.Controls.Add(btnOK); panelButtons.Controls.Add(btnNo);
            btnOK.AutoSize = true; btnOK.DialogResult = DialogResult.OK; btnOK.Name = "btnOK"; btnOK.TabIndex = 0;
            btnNo.AutoSize = true; btnNo.DialogResult = DialogResult.No; btnNo.Name = "btnNo"; btnNo.TabIndex = 1;
            AcceptButton = btnOK; ClientSize = new Size(480, 220); Controls.Add(tbText); Controls.Add(panelButtons);
            MaximizeBox = false; MinimizeBox = false; Name = "FormSay"; Padding = new Padding(10);
            ShowInTaskbar = false; StartPosition = FormStartPosition.CenterScreen;
            panelButtons.ResumeLayout(false); panelButtons.PerformLayout(); ResumeLayout(false); PerformLayout();
        }
        private TextBox tbText; private FlowLayoutPanel panelButtons; private Button btnOK; private Button btnNo;
    }
}
