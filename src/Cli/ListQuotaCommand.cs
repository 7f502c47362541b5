/*
 * Reads a node's quota from the ZooKeeper quota subtree and formats it. The limits node and the
 * stats node under /zookeeper/quota plus the path are each read and parsed into a StatsTrack. The
 * first is reported as the quota and the second as the current stat.
 */
using System.Collections.Generic;
using log4net;
using org.apache.zookeeper;
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class ListQuotaCommand : CliCommand
    {
        private CommandArgument _path;

        public ListQuotaCommand() : base("listquota", "path")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            CommandLineApplication app = new CommandLineApplication(true);

            app.Command("listquota",
                command =>
                {
                    command.Description = "list quota.";
                    _path = command.Argument("path", "the path of the node to be list quota", false);

                    command.OnExecute(
                        () =>
                        {
                            if (_path.Value == null)
                            {
                                throw new CliParseException(GetUsageStr());
                            }

                            return 0;
                        });
                }, true);

            app.Execute(cmdArgs);

            return this;
        }

        public override bool Exec(out string res)
        {
            res = string.Empty;
            string path = _path.Value;
            // For example, the path "/app" gives "/zookeeper/quota/app/zookeeper_limits". Only the
            // limits path is echoed, even though the stats node is read as well.
            string absolutePath = "/zookeeper/quota" + path + "/zookeeper_limits";
            res = res + "absolute path is " + absolutePath;
            List<StatsTrack> stats = ListQuota(Zk, path);
            for (int i = 0; i < stats.Count; i++)
            {
                StatsTrack stat = stats[i];
                // The position in the list decides the label. ListQuota puts the limits entry
                // first and the stats entry second.
                if (i == 0)
                {
                    res = res + "\nOutput quota for " + path + " " + stat.ToString();
                }
                else
                {
                    res = res + "\nOutput stat for " + path + " " + stat.ToString();
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the limits node, then the stats node, and returns them in that order; Exec relies
        /// on this order for its labels. If either node is missing, the failure comes out of
        /// task.Result and no partial list is returned.
        /// </summary>
        private static List<StatsTrack> ListQuota(org.apache.zookeeper.ZooKeeper zk, string path)
        {
            List<StatsTrack> stats = new List<StatsTrack>();
            string absolutePath = "/zookeeper/quota" + path + "/zookeeper_limits";
            var task = zk.getDataAsync(absolutePath, false);
            StatsTrack statsTrackData = new StatsTrack(task.Result.Data);
            stats.Add(statsTrackData);
            absolutePath = "/zookeeper/quota" + path + "/zookeeper_stats";
            task = zk.getDataAsync(absolutePath, false);
            StatsTrack statsTrack = new StatsTrack(task.Result.Data);
            stats.Add(statsTrack);
            return stats;
        }
    }
}
