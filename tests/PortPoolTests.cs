/*
 * Checks PortPool against its file beside the program. Each live process id gets its own port from
 * the list, a full pool gives null, and a port held by an exited process is handed out again.
 */
using System.Diagnostics;
using System.IO;
using bravador;
using Xunit;

namespace norlemex.Tests
{
    public class PortPoolTests
    {
        [Fact]
        public void LivePidsTakeDistinctPortsAndExitedPidsFreeTheirs()
        {
            string poolFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "norlemex_pool.config");
            File.Delete(poolFile);
            // Two sleep processes act as live process ids that outlast the asserts.
            Process first = Process.Start("sleep", "60");
            Process second = Process.Start("sleep", "60");
            int self = Process.GetCurrentProcess().Id;
            try
            {
                PortPool pool = new PortPool();
                Assert.Equal("9001", pool.GetAvailablePort("9001;9002", first.Id));
                Assert.Equal("9002", pool.GetAvailablePort("9001;9002", second.Id));
                Assert.Null(pool.GetAvailablePort("9001;9002", self));
                // The pool file's text must not hold a plain "9001=" entry.
                Assert.DoesNotContain("9001=", File.ReadAllText(poolFile));

                first.Kill();
                first.WaitForExit();
                // Once the first process has exited, its port 9001 goes to the next caller.
                Assert.Equal("9001", pool.GetAvailablePort("9001;9002", self));
            }
            finally
            {
                if (!first.HasExited) first.Kill();
                second.Kill();
                File.Delete(poolFile);
            }
        }
    }
}
