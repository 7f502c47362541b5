/*
 * Reads a node's ACL list from ZooKeeper and renders each entry as text, optionally followed by
 * the node's stat. Parse registers the option and argument with CommandLineUtils and stores their
 * handles in fields. Exec then reads those fields, so Parse must run first.
 */
using System.Text;
using org.apache.zookeeper;
using org.apache.zookeeper.data;
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class GetAclCommand : CliCommand
    {
        private CommandOption _s;
        private CommandArgument _path;

        public GetAclCommand() : base("getAcl", "[-s] path")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            // The lambda passed to app.Command sets _s and _path. The OnExecute check then runs
            // inside app.Execute, so a missing path throws CliParseException out of Parse.
            CommandLineApplication app = new CommandLineApplication(true);

            app.Command("getAcl",
                command =>
                {
                    command.Description = "Return the ACL and stat of the node of the given path.";
                    _s = command.Option("-s", "Print stat", CommandOptionType.NoValue);

                    _path = command.Argument("path", "the path of the node to be get", false);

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
            // task.Result blocks until the call finishes, and a failed call surfaces as an
            // exception here. The same result supplies both the ACL list and the stat.
            var task = Zk.getACLAsync(path);
            foreach (ACL acl in task.Result.Acls)
            {
                // Each entry is rendered as scheme:id:perms, one a line.
                res = res + (res.Length == 0 ? "" : "\n") + acl.getId().getScheme() + ":" + acl.getId().getId() + ":" +
                      ConstructPermString(acl.getPerms());
            }

            // The stat goes after the ACL lines, separated by a newline.
            if (_s.HasValue())
            {
                StringBuilder sb = new StringBuilder();
                ZKUtil.PrintStat(task.Result.Stat, sb);
                res = res + "\n" + sb.ToString();
            }

            return false;
        }

        /// <summary>
        /// Turns a permission bit mask into letters in a fixed order: c, d, r, w, a. For example,
        /// CREATE|READ|ADMIN gives "cra", whatever order the bits were combined in. A mask of zero
        /// gives an empty string.
        /// </summary>
        private static string ConstructPermString(int perms)
        {
            StringBuilder builder = new StringBuilder();
            if ((perms & ZooDefs.Perms.CREATE) != 0)
            {
                builder.Append('c');
            }

            if ((perms & ZooDefs.Perms.DELETE) != 0)
            {
                builder.Append('d');
            }

            if ((perms & ZooDefs.Perms.READ) != 0)
            {
                builder.Append('r');
            }

            if ((perms & ZooDefs.Perms.WRITE) != 0)
            {
                builder.Append('w');
            }

            if ((perms & ZooDefs.Perms.ADMIN) != 0)
            {
                builder.Append('a');
            }

            return builder.ToString();
        }
    }
}
