using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PELRIMEX.Interface;
using Xunit;

namespace PELRIMEX.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Shows a form that asks for the update check while stubs/update-server serves version,
        /// answers Cancel to the question if one appears, and gives its text.
        /// </summary>
        static string CheckAgainst(Version version)
        {
            Start.Once();
            var psi = new ProcessStartInfo("python3", $"\"{Sett.AppPath}serve.py\" 0 {version} \"{Sett.Product}\"")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // Keeps the server's temporary files in the test folder, which is emptied each run.
            psi.EnvironmentVariables["TMPDIR"] = Start.Folder("UpdateServer");
            using var server = Process.Start(psi);
            string question = null;
            try
            {
                // The last word of the server's first line is taken as its address.
                Sett.UpdateServer = server.StandardOutput.ReadLine().Split(' ').Last();
                Directory.CreateDirectory(Sett.SettPath);
                // An empty file makes the check due; afterwards it holds today's day of the month.
                File.WriteAllText(Sett.File("CheckForUpdates.txt"), Str.Empty);
                using var f = new Form();
                Forms.Set(f, () => { }, checkForUpdates: true);
                f.Show();
                // waited == 0 forces one round, because AppUpdating may not be set yet right after
                // Show. The wait is capped at 15 s.
                for (var waited = 0; (Sett.AppUpdating || waited == 0) && waited < 15000; waited += 50)
                {
                    Application.DoEvents();
                    Thread.Sleep(50);
                    var say = Application.OpenForms.OfType<FormSay>().FirstOrDefault();
                    if (say != null && say.Visible)
                        say.Invoke((MethodInvoker)(() =>
                        {
                            question = say.Controls.Find("tbText", true)[0].Text;
                            ((Button)say.Controls.Find("btnNo", true)[0]).PerformClick();
                        }));
                }
                Assert.False(Sett.AppUpdating);
            }
            finally { server.Kill(); }
            Assert.Equal(DateTime.Now.Day.ToString(), File.ReadAllText(Sett.File("CheckForUpdates.txt")));
            return question;
        }

        [Fact]
        public void ANewerVersionOnTheServerIsOffered()
        {
            var v = ExeVersion.From(Application.ProductVersion);
            // Raising the revision by one makes the server's version newer than the program's.
            Assert.StartsWith("New version available. Visit website?", CheckAgainst(new Version(v.Major, v.Minor, v.Build, v.Revision + 1)));
        }

        [Fact]
        public void TheProgramsOwnVersionOnTheServerAsksNothing()
        {
            Assert.Null(CheckAgainst(ExeVersion.From(Application.ProductVersion)));
        }
    }
}
