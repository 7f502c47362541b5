/*
 * Builds a digest-scheme identity string from a user:password argument without contacting
 * ZooKeeper. Parse needs at least one element after the command name, and Exec reads it as
 * args[1].
 */
using Microsoft.Extensions.CommandLineUtils;
using ZooKeeperAssistant.Utils;

namespace ZooKeeperAssistant.Cli
{
    public class GenerateDigestCommand : CliCommand
    {
        private string[] args;
        private string[] options;

        public GenerateDigestCommand() : base("genDigest", "id # for example: genDigest amy:secret")
        {
        }


        public override CliCommand Parse(string[] cmdArgs)
        {
            args = GetArgs(cmdArgs);
            options = GetOptions(cmdArgs);
            if (args.Length < 2)
            {
                throw new CliParseException(GetUsageStr());
            }

            return this;
        }

        public override bool Exec(out string res)
        {
            string id = args[1];
            string[] apart = id.Split(':');
            // The hash covers the whole id, password included, and only the part before the first
            // colon is kept in clear. For example, "amy:secret" gives "amy:" plus Common.Base64 of
            // Common.Sha1("amy:secret"). An id with no colon keeps the whole id as the prefix.
            res = apart[0] + ":" + Common.Base64(Common.Sha1(id));
            return false;
        }
    }
}
