/*
 * A ZooKeeper watcher that logs the path, state and type of each event it receives and returns an
 * already completed task, so the callback does nothing else.
 */
using System;
using System.Threading.Tasks;
using log4net;
using org.apache.zookeeper;

namespace ZooKeeperAssistant.Zoo
{
    //控制台监听
    public class MainWatcher : Watcher
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(MainWatcher));

        // 回调事件监听
        public override Task process(WatchedEvent @event)
        {
            Logger.Info($"MainPath:{@event.getPath()},State:{@event.getState()},Type:{@event.Type}");

            return Task.FromResult(0);
        }
    }
}
