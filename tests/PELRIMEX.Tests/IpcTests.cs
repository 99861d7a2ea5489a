using System.IO;
using System.Threading;
using PELRIMEX.Interface;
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
            // A check for another id leaves the signal in place, so the Start check after it still
            // finds it.
            Assert.False(IPC.Is(e, "Stop"));
            Assert.True(IPC.Is(e, "Start"));
            // The first Start check used up the signal, so a second one fails.
            Assert.False(IPC.Is(e, "Start"));
        }

        static void ReleaseSoon(string name) => new Thread(() => { Thread.Sleep(50); Ev.Release(name); }).Start();

        [Fact]
        public void TimedFlagChecksSeeARelease()
        {
            Assert.False(Ev.Get("Wait"));
            // The release comes after 50 ms, inside the 500 ms each timed check is given.
            ReleaseSoon("Wait");
            Assert.False(Ev.Is("Wait", 500));
            Assert.False(Ev.Get("Wait"));
            ReleaseSoon("Wait");
            Assert.False(Ev.Get("Wait", 500));
            Assert.True(Ev.Is("Wait"));
            Ev.Release("Wait");
        }
    }
}
