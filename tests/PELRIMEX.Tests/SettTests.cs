using System.IO;
using System.Reflection;
using System.Windows.Forms;
using PELRIMEX.IO;
using Xunit;

namespace PELRIMEX.Tests
{
    public class SettTests
    {
        [Fact]
        public void RunCallsRunAndSetsPathsUnderTheProgramFolder()
        {
            Start.Once();
            Assert.True(Start.Ran);
            Assert.True(Start.CanRun);
            // CodeBase is a URI. LocalPath turns it into a file path, and Str.DS ends it with the
            // separator the paths are compared with.
            var dir = Path.GetDirectoryName(new System.Uri(typeof(Sett).Assembly.CodeBase).LocalPath) + Str.DS;
            Assert.Equal(dir, Sett.AppPath);
            Assert.Equal(dir + "Data" + Str.DS, Sett.DataPath);
            Assert.Equal(Sett.DataPath + "Settings" + Str.DS, Sett.SettPath);
        }

        [Fact]
        public void SetExtractsResourcesOnlyForANewVersion()
        {
            Start.Once();
            var version = Sett.File("Version.txt", true);
            // Without Version.txt the run counts as a new version, so the first Set extracts
            // resources.
            File.Delete(version);
            Try.WriteCondition = true;
            var extracted = 0;
            try
            {
                Sett.Set(null, true, () => extracted++);
                Assert.Equal(1, extracted);
                Assert.True(Sett.ShowAppChanges);
                Assert.Equal(Application.ProductVersion, File.ReadAllText(version));
                // The file now holds the current version, so a second Set extracts nothing.
                Sett.Set(null, true, () => extracted++);
                Assert.Equal(1, extracted);
            }
            finally { Sett.ShowAppChanges = false; }
        }

        [Fact]
        public void LicenceIsRefusedWithoutKeyAndWithAKeyThatIsNoLicence()
        {
            Start.Once();
            var key = Str.Join(Sett.AppPath, Sett.Product, ".key");
            File.Delete(key);
            Assert.False(ReadLicenceAgain());

            // A key file is present but holds no licence, so the read must fail and set an error
            // text.
            File.WriteAllBytes(key, new byte[64]);
            try
            {
                Assert.False(ReadLicenceAgain());
                Assert.NotEmpty(Sett.LicenseUpdateError);
            }
            finally
            {
                File.Delete(key);
                // The error text is static, so it is reset to keep it from reaching other tests.
                Sett.LicenseUpdateError = Str.Empty;
            }
        }

        /// <summary>
        /// Sett reads the key file once; this makes the next Sett.Licensed read it again.
        /// </summary>
        static bool ReadLicenceAgain()
        {
            // The private SetLicensed field is reached by name through reflection, so renaming it
            // breaks this test only at run time.
            typeof(Sett).GetField("SetLicensed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            return Sett.Licensed;
        }

        [Fact]
        public void ExeVersionsCompareByNumberWithMissingPartsAsZero()
        {
            Assert.True(ExeVersion.From("1.2") <= ExeVersion.From("1.2.0.0"));
            Assert.True(ExeVersion.From("1.2.0.0") <= ExeVersion.From("1.2"));
            // Parts compare as numbers: 10 is greater than 9, although "1.10" sorts before "1.9"
            // as text.
            Assert.True(ExeVersion.From("1.10") > ExeVersion.From("1.9.9.9"));
        }
    }
}
