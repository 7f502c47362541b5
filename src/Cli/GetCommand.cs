/*
 * Reads a node's data as UTF-8 text, optionally appends its stat, and can leave a one-shot watch.
 * The watch writes fired events into the shared AvalonEdit editor. Parse fills the option and
 * argument fields that Exec later reads. GetWatcher is the watch object that -w passes to
 * ZooKeeper.
 */
using System.Text;
using log4net;
using org.apache.zookeeper;
using org.apache.zookeeper.data;
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class GetCommand : CliCommand
    {
        private CommandOption _s;
        private CommandOption _w;
        private CommandArgument _path;

        public GetCommand() : base("get", "[-s] [-w] path")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            // The command name in cmdArgs selects the "get" subcommand. The configuration lambda
            // stores the -s, -w and path handles for use in Exec.
            CommandLineApplication app = new CommandLineApplication(true);

            app.Command("get",
                command =>
                {
                    command.Description = "get node data and stat.";
                    _s = command.Option("-s", "Print stat", CommandOptionType.NoValue);
                    _w = command.Option("-w", "whether need to watch this node", CommandOptionType.NoValue);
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
            bool watch = _w.HasValue();
            string path = _path.Value;
            byte[] data;
            // With -w, a GetWatcher tied to the current Editor is registered. Otherwise false is
            // passed, so no watch is set on the node.
            var task = watch ? Zk.getDataAsync(path, new GetWatcher() {Editor = Editor}) : Zk.getDataAsync(path, false);
            data = task.Result.Data;
            // A node with no data prints the literal text "null" rather than an empty string, so
            // it can be told apart from empty UTF-8 data.
            if (data == null)
            {
                res = "null";
            }
            else
            {
                res = Encoding.UTF8.GetString(data);
            }

            if (_s.HasValue())
            {
                StringBuilder sb = new StringBuilder();
                ZKUtil.PrintStat(task.Result.Stat, sb);
                res = res + "\n" + sb.ToString();
            }

            // The return value reports whether a watch was requested, unlike the other commands
            // here, which always return false.
            return watch;
        }
    }

    /// <summary>
    /// Receives the ZooKeeper event from a watch set by "get -w" and appends it to the editor text
    /// when an editor is attached and PrintWatches is on.
    /// </summary>
    public class GetWatcher : Watcher
    {
        public ICSharpCode.AvalonEdit.TextEditor Editor { get; set; }

        public override System.Threading.Tasks.Task process(WatchedEvent @event)
        {
            if (Editor != null && CliCommand.PrintWatches)
            {
                // Editor changes are made through the WPF dispatcher because WPF controls can only
                // be changed on their UI thread. Invoke waits until the insert and scroll are
                // done.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    () =>
                {
                    // The leading newline is added only when the editor already has text, so
                    // output never starts with a blank line.
                    if (Editor.Text.Length == 0)
                    {
                        Editor.Document.Insert(Editor.Text.Length, "WATCHER::\n" + @event);
                    }
                    else
                    {
                        Editor.Document.Insert(Editor.Text.Length, "\nWATCHER::\n" + @event);
                    }

                    // Scrolls to the location of the final character so the newly added event is
                    // visible.
                    var location = Editor.Document.GetLocation(Editor.Document.TextLength);
                    Editor.ScrollTo(location.Line, location.Column);
                });
            }

            // Returns a completed task because no work is left pending.
            return System.Threading.Tasks.Task.FromResult(0);
        }
    }
}
