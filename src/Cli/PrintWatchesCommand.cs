/*
 * Shows or switches the shared PrintWatches flag that both watcher classes check before writing
 * events into the editor. With no argument the command reports the current state. With an argument
 * it sets the flag and returns no text.
 */
using System;
using System.Text;
using Microsoft.Extensions.CommandLineUtils;

namespace ZooKeeperAssistant.Cli
{
    public class PrintWatchesCommand : CliCommand
    {
        private string[] args;

        public PrintWatchesCommand() : base("printwatches", "on|off")
        {
        }

        public override CliCommand Parse(string[] cmdArgs)
        {
            args = GetArgs(cmdArgs);
            return this;
        }

        public override bool Exec(out string res)
        {
            res = string.Empty;
            //只打印状态
            if (args.Length == 1)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("printwatches is " + (PrintWatches ? "on" : "off")).Append("\n");
                res = sb.ToString();
            }

                //打印启动/关闭
            else
            {
                // Only the exact, case-sensitive text "on" turns printing on. For example, "ON" or
                // "yes" turns it off, and arguments after the first are ignored.
                PrintWatches = args[1].Equals("on");
            }

            return false;
        }
    }

}
