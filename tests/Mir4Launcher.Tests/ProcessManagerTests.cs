/*
 * Tests ProcessManager's client tracking and its file-lock wait. The first test starts client 0,
 * checks that only index 0 counts as running, kills it and waits for the exit handler. The second
 * holds an exclusive handle on a temp file and expects WaitFileUnLock to fail only while that
 * handle is open.
 */
using Mir4Launcher.Main;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Mir4Launcher.Tests
{
    public class ProcessManagerTests
    {
        [Fact]
        public void RunClient_KeepsThatClientUntilItExits()
        {
            using (var exited = new ManualResetEventSlim())
            {
                // Set before RunClient, because RunClient attaches the handler stored at that
                // moment.
                ProcessManager.SetProcessExitedEvent(0, (sender, e) => exited.Set());

                ProcessManager.RunClient(0);

                Assert.True(ProcessManager.IsClientRun(0));
                Assert.False(ProcessManager.IsClientRun(1));

                // The stand-in runs until it is closed; its process is named after ClientFileName.
                foreach (var process in Process.GetProcesses())
                {
                    if (process.ProcessName.StartsWith("GameClient"))
                        process.Kill();
                }
                // Waits up to ten seconds for the Exited event before HasExited is checked.
                Assert.True(exited.Wait(10000));
                Assert.False(ProcessManager.IsClientRun(0));
            }
        }

        [Fact]
        public void WaitFileUnLock_IsFalseOnlyWhileAnotherHandleHoldsTheFile()
        {
            var path = Path.GetTempFileName();
            try
            {
                Assert.True(ProcessManager.WaitFileUnLock(path));
                // The wait retries ten times at 100 ms intervals, so this assertion takes about a
                // second.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                    Assert.False(ProcessManager.WaitFileUnLock(path));
                Assert.True(ProcessManager.WaitFileUnLock(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
