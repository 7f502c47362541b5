/*
 * Plain auto-properties with no change notification: ports, times and limits are int, both
 * directory sizes are long, and the paths and the server id are strings.
 */
namespace ZooKeeperAssistant.ViewModels.ZooKeeper
{
    /// <summary>
    /// The "conf" reply's values.
    /// </summary>
    public class ConfModel
    {
        public int ClientPort { get; set; }
        public int SecureClientPort { get; set; }
        public string DataDir { get; set; }
        public long DataDirSize { get; set; }
        public string DataLogDir { get; set; }
        public long DataLogSize { get; set; }
        public int TickTime { get; set; }
        public int MaxClientCnxns { get; set; }
        public int MinSessionTimeout { get; set; }
        public int MaxSessionTimeout { get; set; }
        public int ClientPortListenBacklog { get; set; }
        public string ServerId { get; set; }
    }
}
