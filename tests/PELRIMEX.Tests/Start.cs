using System.IO;
using Xunit;

// PELRIMEX keeps its state in static classes, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELRIMEX.Tests
{
    /// <summary>
    /// Starts PELRIMEX once, the way a program starts it, and gives each test a clean folder.
    /// </summary>
    static class Start
    {
        internal static bool Ran, CanRun;

        static Start()
        {
            CanRun = Sett.Run(null, () => Ran = true);
        }

        internal static void Once() { }

        internal static string Folder(string name)
        {
            Once();
            var dir = Path.Combine(Sett.DataPath, "Tests", name) + Str.DS;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
