/*
 * Parses an ACL string and applies it to one node or, with -R, to every node of a subtree, with an
 * optional expected version. In recursive mode a failure on one node is logged and added to the
 * result, and the walk goes on. A single-node set lets errors escape and can print the resulting
 * stat with -s.
 */
using System.Collections.Generic;
using System.Text;
using log4net;
using org.apache.zookeeper.data;
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class SetAclCommand : CliCommand
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(SetAclCommand));
        private CommandOption _s;
        private CommandOption _v;
        private CommandOption _R;
        private CommandArgument _path;
        private CommandArgument _acl;

        public SetAclCommand() : base("setAcl",
            "[-s|-R] [-v version] path acl # for example: setAcl /foo digest:amy:Iq0onHjzb4KyxPAp8YWOIC8zzwY=:rwdca")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            CommandLineApplication app = new CommandLineApplication(true);

            app.Command("setAcl",
                command =>
                {
                    command.Description = "Delete the node with the given path.";
                    _s = command.Option("-s", "stats", CommandOptionType.NoValue);
                    _v = command.Option("-v|--version <version>", "The expected node version",
                        CommandOptionType.SingleValue);
                    _R = command.Option("-R", "recursive", CommandOptionType.NoValue);

                    _path = command.Argument("path", "The path of the node to be set", false);
                    _acl = command.Argument("acl", "The acl of the node to be set", false);

                    command.OnExecute(
                        () =>
                        {
                            // Both positional arguments are required, and a missing one fails
                            // inside app.Execute.
                            if (_path.Value == null || _acl.Value == null)
                            {
                                throw new CliParseException(GetUsageStr());
                            }

                            // -s and -R cannot be combined, because the recursive branch produces
                            // no stat.
                            if (_s.HasValue() && _R.HasValue())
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
            StringBuilder sb = new StringBuilder();
            //args[2]是拟设置的ACL
            string path = _path.Value;
            string acl = _acl.Value;
            List<ACL> aclList = AclParser.Parse(acl);
            int version;
            if (_v.HasValue())
            {
                // int.Parse throws if the -v value is not a number, so the failure happens before
                // any ACL is written.
                version = int.Parse(_v.Value());
            }
            else
            {
                // In ZooKeeper, -1 means "any version", so the set is done without a version
                // check.
                version = -1;
            }

            if (_R.HasValue())
            {
                //需要递归处理
                ZKUtil.VisitSubTreeDfs(Zk, path, null,
                    (rc, p, ctx, name) =>
                    {
                        // Every node in the subtree is checked against the same expected version.
                        // Each node's error is caught on its own, so one failing node does not
                        // stop the walk.
                        try
                        {
                            Zk.setACLAsync(p, aclList, version).Wait();
                        }
                        catch (System.Exception e)
                        {
                            Log.Error("SetAclCommand命令执行失败！", e);
                            // The inner exception's message is used when there is one, because
                            // Wait wraps the server error.
                            sb.Append((e.InnerException != null ? e.InnerException.Message : e.Message) + "\n");
                        }
                    });
            }
            else
            {
                // Unlike the recursive branch, a failure here is not caught and goes to the
                // caller.
                var setTask = Zk.setACLAsync(path, aclList, version);
                setTask.Wait();
                Stat stat = setTask.Result;
                if (_s.HasValue())
                {
                    ZKUtil.PrintStat(stat, sb);
                }
            }

            // The result is empty unless -s printed a stat or the recursive walk collected errors.
            res = sb.ToString();
            return false;
        }
    }
}
