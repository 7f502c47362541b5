/*
 * Lists a node's children as a sorted bracketed line, with an optional stat, or prints every path
 * of the subtree when -R is given. A LsWatcher can be attached so that fired events go into the
 * editor. A permission error is written into the result instead of failing the command, and other
 * errors are rethrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using log4net;
using org.apache.zookeeper;
using org.apache.zookeeper.data;
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class LsCommand : CliCommand
    {
        /// <summary>
        /// One logger is shared by all instances and records failures before they are handled or
        /// rethrown.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(LsCommand));
        private CommandOption _s;
        private CommandOption _w;
        private CommandOption _R;
        private CommandArgument _path;

        public LsCommand() : base("ls", "[-s] [-w] [-R] path")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            CommandLineApplication app = new CommandLineApplication(true);

            app.Command("ls",
                command =>
                {
                    command.Description = "list the path";
                    _s = command.Option("-s", "Print stat", CommandOptionType.NoValue);
                    _w = command.Option("-w", "watch", CommandOptionType.NoValue);
                    _R = command.Option("-R", "recurse", CommandOptionType.NoValue);
                    _path = command.Argument("path", "the path of the node to ls", false);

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
            bool watch = _w.HasValue();
            bool printStat = _s.HasValue();
            bool recurse = _R.HasValue();
            // Null means no watch: the same variable is passed to both the recursive and the plain
            // listing.
            Watcher watcher = null;
            if (watch)
            {
                watcher = new LsWatcher() {Editor = Editor};
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                //需要递归输出
                if (recurse)
                {
                    // Each visited path is added on its own line in the order VisitSubTreeDfs
                    // calls back. The -s flag is not used on this branch.
                    ZKUtil.VisitSubTreeDfs(Zk, path, watcher, (rc, p, ctx, name) => { sb.Append(p + "\n"); });
                }
                else
                {
                    var task = Zk.getChildrenAsync(path, watcher);
                    List<string> children = task.Result.Children;
                    // Passing null for the stat when -s is absent is what makes PrintChildren skip
                    // the stat block.
                    PrintChildren(children, printStat ? task.Result.Stat : null, sb);
                }
            }
            catch (Exception e)
            {
                Log.Error("LsCommand命令执行失败！", e);
                // Errors from task.Result arrive wrapped, so the inner exception is checked. Only
                // NoAuthException becomes text in the result. Every other error is rethrown with
                // its original stack, including one with no inner exception.
                if (e.InnerException != null)
                {
                    if (e.InnerException is KeeperException.NoAuthException exception)
                    {
                        sb.Append(exception.Message + "\n");
                    }
                    else
                    {
                        throw;
                    }
                }
                else
                {
                    throw;
                }
            }

            // On a NoAuthException, the text includes any paths the recursive walk had already
            // added before the failure.
            res = sb.ToString();
            // Like GetCommand, this returns whether -w was given.
            return watch;
        }

        /// <summary>
        /// Sorts the list in place by ordinal comparison, then writes it as a comma-separated
        /// bracketed line. For example, ["b", "a"] becomes "[a, b]" followed by a newline, and an
        /// empty list gives "[]". The stat, if given, follows on the next lines.
        /// </summary>
        private void PrintChildren(List<string> children, Stat stat, StringBuilder sb)
        {
            //需要输出排序后的结果
            children.Sort((s1, s2) => string.Compare(s1, s2, StringComparison.Ordinal));
            sb.Append("[");
            // The first flag keeps a separator from being written before the first child.
            bool first = true;
            foreach (string child in children)
            {
                if (!first)
                {
                    sb.Append(", ");
                }
                else
                {
                    first = false;
                }

                sb.Append(child);
            }

            sb.Append("]\n");
            //需要打印stat
            if (stat != null)
            {
                ZKUtil.PrintStat(stat, sb);
            }
        }
    }

    /// <summary>
    /// Handles watches set by "ls -w" the same way GetWatcher does: when an editor is attached and
    /// PrintWatches is on, it appends "WATCHER::" and the event text, then scrolls to the end.
    /// </summary>
    public class LsWatcher : Watcher
    {
        public ICSharpCode.AvalonEdit.TextEditor Editor { get; set; }

        public override System.Threading.Tasks.Task process(WatchedEvent @event)
        {
            if (Editor != null && CliCommand.PrintWatches)
            {
                // Editor changes must happen on the WPF UI thread, so they are sent through the
                // dispatcher and Invoke waits for them to finish.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    () =>
                    {
                        if (Editor.Text.Length == 0)
                        {
                            Editor.Document.Insert(Editor.Text.Length, "WATCHER::\n" + @event);
                        }
                        else
                        {
                            Editor.Document.Insert(Editor.Text.Length, "\nWATCHER::\n" + @event);
                        }

                        var location = Editor.Document.GetLocation(Editor.Document.TextLength);
                        Editor.ScrollTo(location.Line, location.Column);
                    });
            }

            return System.Threading.Tasks.Task.FromResult(0);
        }
    }
}
