using System;
using System.Linq;

namespace ZooKeeperAssistant.Cli
{
    /// <summary>
    /// A typed shell command. The shell hands it the session, the four-letter words' target and the
    /// editor, then calls Parse and Exec; Exec returns true when it registered a watch.
    /// </summary>
    public abstract class CliCommand
    {
        private readonly string _optionStr;

        protected CliCommand(string cmdStr, string optionStr)
        {
            CmdStr = cmdStr;
            _optionStr = optionStr;
        }

        public static bool PrintWatches { get; set; } = true;

        public string CmdStr { get; }

        public string Host { get; set; }

        public int Port { get; set; }

        public org.apache.zookeeper.ZooKeeper Zk { get; set; }

        public ICSharpCode.AvalonEdit.TextEditor Editor { get; set; }

        public string GetUsageStr()
        {
            return CmdStr + " " + _optionStr;
        }

        protected string[] GetArgs(string[] cmdArgs)
        {
            return cmdArgs.Where(arg => !arg.StartsWith("-")).ToArray();
        }

        protected string[] GetOptions(string[] cmdArgs)
        {
            return cmdArgs.Where(arg => arg.StartsWith("-")).ToArray();
        }

        public abstract CliCommand Parse(string[] cmdArgs);

        public abstract bool Exec(out string res);
    }

    public class CliParseException : Exception
    {
        public CliParseException(string usage) : base(usage)
        {
        }
    }
}
