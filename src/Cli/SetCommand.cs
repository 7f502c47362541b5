/*
 * Writes a UTF-8 argument string as a node's data, with an optional expected version, and waits
 * for the write to finish. The node's new stat is returned only when -s is given. Parse stores the
 * option and argument handles that Exec reads.
 */
using System.Text;
using org.apache.zookeeper.data;
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class SetCommand : CliCommand
    {
        private CommandOption _v;
        private CommandOption _s;
        private CommandArgument _path;
        private CommandArgument _data;

        public SetCommand() : base("set", "[-s] [-v version] path data")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            CommandLineApplication app = new CommandLineApplication(true);

            app.Command("set",
                command =>
                {
                    command.Description = "Delete the node with the given path.";
                    _v = command.Option("-v|--version <version>", "The expected node version",
                        CommandOptionType.SingleValue);
                    _s = command.Option("-s", "stats", CommandOptionType.NoValue);

                    _path = command.Argument("path", "The path of the node to be set", false);
                    _data = command.Argument("data", "The data of the node to be set", false);

                    command.OnExecute(
                        () =>
                        {
                            if (_path.Value == null || _data.Value == null)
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
            //args[2]是拟设置的内容
            string path = _path.Value;
            // The data is always encoded as UTF-8, so the argument text is stored exactly as
            // typed, with no binary input possible.
            byte[] data = Encoding.UTF8.GetBytes(_data.Value);
            int version;
            if (_v.HasValue())
            {
                // A non-numeric -v value throws here, before any write is attempted.
                version = int.Parse(_v.Value());
            }
            else
            {
                // -1 is ZooKeeper's "any version", so the write happens whatever the node's
                // current version.
                version = -1;
            }

            var setTask = Zk.setDataAsync(path, data, version);
            // Wait blocks until the write completes, and a server error such as a version mismatch
            // is thrown from this call.
            setTask.Wait();
            // Without -s, res stays empty even after a successful write.
            if (_s.HasValue())
            {
                Stat stat = setTask.Result;
                StringBuilder sb = new StringBuilder();
                ZKUtil.PrintStat(stat, sb);
                res = sb.ToString();
            }

            return false;
        }
    }
}
