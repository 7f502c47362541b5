/*
 * Configures log4net with a memory appender and opens a session using MainWatcher. It then polls
 * up to 100 times, 100 ms apart, for a logged SyncConnected/None event and asserts that one was
 * logged.
 */
using System.Linq;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using Xunit;
using ZooKeeperAssistant.Zoo;

namespace ZooKeeperAssistant.Tests
{
    public class MainWatcherTests
    {
        [Fact]
        public void TheSessionWatcherLogsTheConnection()
        {
            var appender = new MemoryAppender();
            // Attaches the appender to the root logger, so MainWatcher's log calls land in memory.
            BasicConfigurator.Configure(appender);
            var zk = new org.apache.zookeeper.ZooKeeper(TestServer.ConnectString, 10000, new MainWatcher());
            for (int i = 0; i < 100 && !appender.GetEvents().Any(e => e.RenderedMessage.Contains("State:SyncConnected,Type:None")); i++)
            {
                Thread.Sleep(100);
            }

            zk.closeAsync().Wait();
            Assert.Contains(appender.GetEvents(), e => e.RenderedMessage.Contains("State:SyncConnected,Type:None"));
        }
    }
}
