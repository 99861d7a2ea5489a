using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using PELRIMEX.Interface;
using Xunit;

namespace PELRIMEX.Tests
{
    public class UiTests
    {
        /// <summary>
        /// Program texts for FormAbout: each name gives "name text".
        /// </summary>
        class Texts : ResourceManager
        {
            /// <summary>
            /// Every name gives a predictable text, so the About test can expect "Help text".
            /// </summary>
            public override string GetString(string name) => name + " text";
            public override string GetString(string name, CultureInfo culture) => GetString(name);
        }

        /// <summary>
        /// Once a form of type T is open, runs act on it; the dialogs' own message loops run the
        /// timer.
        /// </summary>
        static void WhenOpen<T>(Action<T> act) where T : Form
        {
            // A WinForms timer ticks on the UI thread, so the modal dialog's loop runs it while
            // Say or Ask blocks. Call this before the blocking call.
            var t = new Timer { Interval = 50 };
            t.Tick += (s, e) =>
            {
                var f = Application.OpenForms.OfType<T>().FirstOrDefault();
                // A form can be listed before it is shown; acting on it then would be too early.
                if (f == null || !f.Visible)
                    return;
                // Disposed before act so act runs only once, even if act itself pumps messages.
                t.Dispose();
                act(f);
            };
            t.Start();
        }

        /// <summary>
        /// Searches child controls too; [0] throws if no control has that name.
        /// </summary>
        static void Click(Form f, string button) => ((Button)f.Controls.Find(button, true)[0]).PerformClick();

        [Fact]
        public void SayShowsNothingForEmptyTextOrWhenSilent()
        {
            Assert.False(UI.Say(Str.Empty));
            // The leading true asks for silence, so nothing is shown and the result is false.
            Assert.False(UI.Say(true, "text"));
            Assert.False(UI.Say(true, new Exception("text")));
        }

        [Fact]
        public void DialogsGiveTheButtonThatWasClicked()
        {
            Start.Once();
            WhenOpen<FormSay>(f => Click(f, "btnOK"));
            Assert.True(UI.Say("text"));
            WhenOpen<FormSay>(f => Click(f, "btnOK"));
            Assert.True(UI.Ask("text"));
            // "btnNo" is the answer that makes Ask and Retry give false.
            WhenOpen<FormSay>(f => Click(f, "btnNo"));
            Assert.False(UI.Ask("text"));
            WhenOpen<FormSay>(f => Click(f, "btnNo"));
            Assert.False(UI.Retry("text"));
        }

        [Fact]
        public void AboutShowsTheProgramsTexts()
        {
            Start.Once();
            Sett.ResMan = new Texts();
            string page = null, text = null;
            WhenOpen<FormAbout>(f =>
            {
                var tabs = f.Controls.OfType<TabControl>().Single();
                page = tabs.SelectedTab.Text;
                text = tabs.SelectedTab.Controls[0].Text;
                f.Close();
            });
            UI.ShowAbout(true);
            Assert.Equal("Help", page);
            Assert.Equal("Help text", text);
        }

        [Fact]
        public void SettingsOpenNothingWithoutLicence()
        {
            Start.Once();
            Assert.False(Sett.Licensed);
            Assert.True(UI.ShowSettings());
        }

        [Fact]
        public void SettingsDialogAppliesTheChosenTheme()
        {
            Start.Once();
            try
            {
                BtnColors.ForeColor = Color.Red;
                // The theme is saved and then replaced by the defaults, so red can only come back
                // through the dialog's choice.
                Assert.True(UI.SaveTheme("Chosen", true));
                UI.LoadTheme(Str.Empty);
                using var f = new FormUI();
                ((ComboBox)f.Controls.Find("cbTheme", true)[0]).SelectedItem = "Chosen";
                f.Show();
                Click(f, "btnOK");
                Assert.Equal("Chosen", Sett.Theme);
                Assert.Equal(Color.Red.ToArgb(), BtnColors.ForeColor.ToArgb());
            }
            finally { UI.Update(Sett.Font, Sett.Lang, Str.Empty, true); }
        }

        [Fact]
        public void FormBoundsAreKeptBetweenRuns()
        {
            Start.Once();
            var bounds = new Rectangle(50, 60, 300, 200);
            // No using here: closing a shown, modeless form disposes it.
            var f = new Form { Name = "Kept" };
            Forms.Set(f, () => { }, null, SaveBounds.Normal);
            f.Show();
            f.Bounds = bounds;
            f.Close();
            // It has the same Name as the closed form, so the bounds saved for that form should be
            // applied here.
            using var again = new Form { Name = "Kept" };
            Forms.Set(again, () => { }, null, SaveBounds.Normal);
            Assert.Equal(bounds, again.Bounds);
            // Forms.Set also gives the form the product name as its title.
            Assert.Equal(Sett.Product, again.Text);
        }

        [Fact]
        public void ButtonsRunTheirWorkAndCheckButtonsShowTheirState()
        {
            using var f = new Form();
            var a = new Button(); var b = new Button(); var c = new Button(); var d = new Button();
            f.Controls.AddRange(new Control[] { a, b, c, d });
            f.Show();
            // Starts at -1 so any work that runs changes it.
            var ran = -1;
            Btn.Add(a, b);
            // Works pair with buttons in order: b is second, so clicking it gives 1.
            Btn.AddWork(() => ran = 0, () => ran = 1);
            b.PerformClick();
            Assert.Equal(1, ran);

            CBtn.Add(c, d);
            CBtn.AddWork(() => ran = 2, () => ran = 3);
            CBtn.Set(c, true);
            // Clicking d runs its work but leaves both check states as they were.
            d.PerformClick();
            Assert.Equal(3, ran);
            Assert.True(CBtn.IsChecked(c));
            Assert.False(CBtn.IsChecked(d));
            Assert.Equal(CBtnColors.CheckedBackColor, c.BackColor);
            CBtn.Uncheck(c, d);
            Assert.False(CBtn.IsChecked(c));
            Assert.Equal(CBtnColors.BackColor, c.BackColor);
        }

        [Fact]
        public void ThemeIsSavedAndLoadedBack()
        {
            Start.Once();
            try
            {
                BtnColors.ForeColor = Color.Red;
                LabColors.ErrorBackColor = Color.Blue;
                MenuColors.BackColor = Color.Green;
                Assert.True(UI.SaveTheme("Test", true));
                // An empty theme name loads the default colours.
                UI.LoadTheme(Str.Empty);
                Assert.NotEqual(Color.Red.ToArgb(), BtnColors.ForeColor.ToArgb());
                UI.Update(Sett.Font, Sett.Lang, "Test", true);
                Assert.Equal("Test", Sett.Theme);
                Assert.Equal(Color.Red.ToArgb(), BtnColors.ForeColor.ToArgb());
                Assert.Equal(Color.Blue.ToArgb(), LabColors.ErrorBackColor.ToArgb());
                Assert.Equal(Color.Green.ToArgb(), MenuColors.BackColor.ToArgb());

                // A missing theme falls back to the default colours.
                UI.Update(Sett.Font, Sett.Lang, "Missing", true);
                Assert.Equal(Str.Empty, Sett.Theme);
                Assert.NotEqual(Color.Red.ToArgb(), BtnColors.ForeColor.ToArgb());
            }
            finally { UI.LoadTheme(Str.Empty); }
        }

        [Fact]
        public void MouseOverComparesTheControlOnTheScreen()
        {
            using var f = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(200, 200) };
            var b = new Button { Location = new Point(10, 10) };
            f.Controls.Add(b);
            f.Show();
            Cursor.Position = b.PointToScreen(new Point(5, 5));
            Assert.True(UI.IsMouseOver(b));
            // In client coordinates (15, 15) would fall inside the button at (10, 10); on screen
            // the form sits at (200, 200), so it is outside.
            Cursor.Position = new Point(15, 15);
            Assert.False(UI.IsMouseOver(b));
        }

        [Fact]
        public void ClipboardErrorReachesTheCaller()
        {
            // The null argument throws, and the exception is not swallowed.
            Assert.Throws<ArgumentNullException>(() => UI.SetClipboardText(null));
        }
    }
}
