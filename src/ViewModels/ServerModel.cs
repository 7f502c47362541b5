using ZooKeeperAssistant.ViewModels.ZooKeeper;

namespace ZooKeeperAssistant.ViewModels
{
    /// <summary>
    /// One server's connection settings and the four-letter-word replies last read from it.
    /// </summary>
    public class ServerModel
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string LocalHost { get; set; }
        public int LocalPort { get; set; }
        public bool SshCheckBoxChecked { get; set; }
        public bool ClusterCheckBoxChecked { get; set; }

        /// <summary>
        /// "host:port,host:port"
        /// </summary>
        public string Servers { get; set; }

        public StatModel StatModel { get; } = new StatModel();
        public ConfModel ConfModel { get; } = new ConfModel();
        public EnviModel EnviModel { get; } = new EnviModel();
    }
}
