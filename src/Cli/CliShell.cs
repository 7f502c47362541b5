/*
 * Splits a typed line on spaces and runs the command registered under its first word, then returns
 * the text that command's Exec produced. Each command is one shared instance, so this session's
 * client, host, port and editor are written into it on every run before Parse and Exec. A parse
 * failure returns the command's usage line. Any other exception is logged and its message is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using Microsoft.Extensions.CommandLineUtils;

namespace ZooKeeperAssistant.Cli
{
    /// <summary>
    /// Runs a typed line through the command of its first word and returns the text to show.
    /// </summary>
    public class CliShell
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(CliShell));

        /// <summary>
        /// ToDictionary keys each command by its CmdStr and throws ArgumentException if two
        /// commands share one.
        /// </summary>
        private readonly Dictionary<string, CliCommand> _commands = new CliCommand[]
        {
            new LsCommand(), new GetCommand(), new SetCommand(), new GetAclCommand(), new SetAclCommand(),
            new ListQuotaCommand(), new GenerateDigestCommand(), new PrintWatchesCommand(), new FourStatCommand(),
            new FourWchcCommand(), new FourWchpCommand(), new FourWchsCommand(),
        }.ToDictionary(command => command.CmdStr);

        private readonly org.apache.zookeeper.ZooKeeper _zk;
        private readonly string _host;
        private readonly int _port;
        private readonly ICSharpCode.AvalonEdit.TextEditor _editor;

        public CliShell(org.apache.zookeeper.ZooKeeper zk, string host, int port, ICSharpCode.AvalonEdit.TextEditor editor)
        {
            _zk = zk;
            _host = host;
            _port = port;
            _editor = editor;
        }

        public string Run(string line)
        {
            // Runs of spaces give no empty words, so "  ls   /" yields ["ls", "/"]; only spaces
            // split, so a tab stays inside a word.
            string[] cmdArgs = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (cmdArgs.Length == 0)
            {
                return string.Empty;
            }

            // The lookup is case-sensitive, so "LS" counts as unknown and gets the full usage
            // list.
            if (!_commands.TryGetValue(cmdArgs[0], out CliCommand command))
            {
                return "Unknown command: " + cmdArgs[0] + "\n" +
                       string.Join("\n", _commands.Values.Select(c => "\t" + c.GetUsageStr()));
            }

            command.Zk = _zk;
            command.Host = _host;
            command.Port = _port;
            command.Editor = _editor;
            try
            {
                // Exec runs on the command that Parse returns; the bool Exec returns is ignored
                // here.
                command.Parse(cmdArgs).Exec(out string res);
                return res;
            }
            catch (Exception e) when (e is CliParseException or CommandParsingException)
            {
                // Both parse failures give only the usage string, and nothing is logged.
                return command.GetUsageStr();
            }
            catch (Exception e)
            {
                Log.Error(line, e);
                // Blocking on a task wraps its failure in an AggregateException, so the inner
                // exception's message is shown instead.
                return (e is AggregateException ? e.InnerException : e).Message;
            }
        }
    }
}
