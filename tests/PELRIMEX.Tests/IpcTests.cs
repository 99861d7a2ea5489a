using System.IO;
using PELRIMEX.IO;
using Xunit;

namespace PELRIMEX.Tests
{
    public class IpcTests
    {
        [Fact]
        public void SignalFileIsTakenOnceByItsOwnIdOnly()
        {
            Start.Once();
            Assert.True(IPC.Init());
            var file = IPC.GetFile("Start");
            File.Delete(file);
            Try.WriteCondition = true;
            Assert.True(Try.CreateIpcFilesCon("Start"));
            Assert.True(File.Exists(file));

            var e = new FileSystemEventArgs(WatcherChangeTypes.Created, Sett.SettPathGlobal, IPC.GetName("Start"));
            Assert.False(IPC.Is(e, "Stop"));
            Assert.True(IPC.Is(e, "Start"));
            Assert.False(IPC.Is(e, "Start"));
        }
    }
}
