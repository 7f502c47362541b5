/*
 * Sends the four-letter word "wchc" to the server at Host and Port through FourLetterWords and
 * passes the raw reply back. Any argument after the command name makes Parse throw the usage
 * string.
 */
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;
using ZooKeeperAssistant.ZooKeeper;

namespace ZooKeeperAssistant.Cli
{
    public class FourWchcCommand : CliCommand
    {
        private string[] args;

        public FourWchcCommand() : base("4wchc", "")
        {
        }
        
        public override CliCommand Parse(string[] cmdArgs)
        {
            args = GetArgs(cmdArgs);
            if (args.Length > 1)
            {
                throw new CliParseException(GetUsageStr());
            }

            return this;
        }

        public override bool Exec(out string res)
        {
            res = string.Empty;
            FourLetterWords client = new FourLetterWords(Host, Port);
            // The reply text is returned unchanged. Exec returns false because this command never
            // registers a ZooKeeper watch.
            res=client.RunCommand("wchc");
            return false;
        }
    }
}
