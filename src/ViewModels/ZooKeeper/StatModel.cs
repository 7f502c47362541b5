namespace ZooKeeperAssistant.ViewModels.ZooKeeper
{
    /// <summary>
    /// The "stat" reply's values, as the server prints them.
    /// </summary>
    public class StatModel
    {
        public string ZookeeperVersion { get; set; }
        public string Latency { get; set; }
        public string Received { get; set; }
        public string Sent { get; set; }
        public string Connections { get; set; }
        public string Outstanding { get; set; }
        public string Zxid { get; set; }
        public string Mode { get; set; }
        public string NodeCount { get; set; }
    }
}
