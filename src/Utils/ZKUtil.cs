using System;
using System.Text;
using org.apache.zookeeper;
using org.apache.zookeeper.data;

namespace ZooKeeperAssistant.Utils
{
    public static class ZKUtil
    {
        /// <summary>
        /// Appends one "name = value" line for each stat field: zxids and the owner in hex, times as
        /// local dates.
        /// </summary>
        public static void PrintStat(Stat stat, StringBuilder sb)
        {
            sb.Append("cZxid = 0x").Append(stat.getCzxid().ToString("x")).Append("\n");
            sb.Append("ctime = ").Append(ToDate(stat.getCtime())).Append("\n");
            sb.Append("mZxid = 0x").Append(stat.getMzxid().ToString("x")).Append("\n");
            sb.Append("mtime = ").Append(ToDate(stat.getMtime())).Append("\n");
            sb.Append("pZxid = 0x").Append(stat.getPzxid().ToString("x")).Append("\n");
            sb.Append("cversion = ").Append(stat.getCversion()).Append("\n");
            sb.Append("dataVersion = ").Append(stat.getVersion()).Append("\n");
            sb.Append("aclVersion = ").Append(stat.getAversion()).Append("\n");
            sb.Append("ephemeralOwner = 0x").Append(stat.getEphemeralOwner().ToString("x")).Append("\n");
            sb.Append("dataLength = ").Append(stat.getDataLength()).Append("\n");
            sb.Append("numChildren = ").Append(stat.getNumChildren()).Append("\n");
        }

        /// <summary>
        /// Calls back for the path, then for each node below it, a parent before its children and
        /// siblings in order; a given watcher is set on the children of each node.
        /// </summary>
        public static void VisitSubTreeDfs(org.apache.zookeeper.ZooKeeper zk, string path, Watcher watcher,
            Action<int, string, object, string> callback)
        {
            callback(0, path, null, path.Substring(path.LastIndexOf('/') + 1));
            var children = zk.getChildrenAsync(path, watcher).Result.Children;
            children.Sort(string.CompareOrdinal);
            foreach (string child in children)
            {
                VisitSubTreeDfs(zk, (path == "/" ? path : path + "/") + child, watcher, callback);
            }
        }

        private static DateTime ToDate(long millis)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime;
        }
    }
}
