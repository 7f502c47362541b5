/*
 * Every property is a plain string with no change notification. As a result, even the memory
 * figures keep whatever text and units they arrived with, and they must be parsed before being
 * compared as numbers.
 */
namespace ZooKeeperAssistant.ViewModels.ZooKeeper
{
    /// <summary>
    /// The "envi" reply's values, as the server prints them.
    /// </summary>
    public class EnviModel
    {
        public string HostName { get; set; }
        public string JavaVersion { get; set; }
        public string JavaVendor { get; set; }
        public string JavaHome { get; set; }
        public string JavaIoTmpdir { get; set; }
        public string JavaCompiler { get; set; }
        public string OsName { get; set; }
        public string OsArch { get; set; }
        public string OsVersion { get; set; }
        public string UserName { get; set; }
        public string UserHome { get; set; }
        public string UserDir { get; set; }
        public string OsMemoryFree { get; set; }
        public string OsMemoryMax { get; set; }
        public string OsMemoryTotal { get; set; }
    }
}
