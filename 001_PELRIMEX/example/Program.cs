using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using PELRIMEX.Interface;
using PELRIMEX.IO;

namespace PELRIMEX.Example
{
    /// <summary>
    /// Starts PELRIMEX the way a program does and opens one form: three check buttons, the About
    /// window, and a button that stores which check button is on and reads it back.
    /// </summary>
    public class FormExample : Form
    {
        [STAThread]
        static void Main() => Sett.Run(null, () =>
        {
            // The example's texts come from the resources named PELRIMEX.Example.Texts in this
            // assembly. They are set inside Sett.Run and before the form is made.
            Sett.Set(new ResourceManager("PELRIMEX.Example.Texts", typeof(FormExample).Assembly), false);
            Application.Run(new FormExample());
        });

        /// <summary>
        /// The position of each button is the number Save stores, so reordering them changes what
        /// an existing file means.
        /// </summary>
        readonly Button[] Weather = { new Button { Text = "Snow" }, new Button { Text = "Rain" }, new Button { Text = "Sun" } };
        readonly Button btnAbout = new Button { Text = "About" }, btnSave = new Button { Text = "Save" };

        FormExample()
        {
            Forms.Set(this, InitializeComponent, checkForUpdates: true);
            CBtn.Add(Weather);
            // Works pair with the buttons of the last CBtn.Add by position, so this must follow
            // that Add.
            CBtn.AddWork(() => Pick(0), () => Pick(1), () => Pick(2));
            CBtn.Set(Weather[0], true);
            Btn.Add(btnAbout, btnSave);
            Btn.AddWork(() => UI.ShowAbout(false), Save);
        }

        /// <summary>
        /// Turning all off before turning one on leaves exactly one button checked.
        /// </summary>
        void Pick(int i)
        {
            CBtn.Uncheck(Weather);
            CBtn.Check(Weather[i]);
        }

        void Save()
        {
            var file = Sett.File("Example.dat");
            using (var bw = Data.BW)
                Try.Write(bw, () => bw.Write(Array.FindIndex(Weather, CBtn.IsChecked)), file);
            using (BinaryReader br = Try.BR(file, out int version))
                if (version == 0)
                    UI.Say("On: " + Weather[br.ReadInt32()].Text);
        }

        void InitializeComponent()
        {
            var panel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(10) };
            panel.Controls.AddRange(Weather);
            panel.Controls.AddRange(new[] { btnAbout, btnSave });
            Controls.Add(panel);
            ClientSize = new Size(420, 60);
            Name = "FormExample";
        }
    }
}
