/*
 * Queries a ZooKeeper server with its plain-text four-letter commands and parses the replies into
 * model objects. The constructor turns the host into a literal IP address once; every call to
 * RunCommand then opens its own TCP connection to that address, sends the command, reads until the
 * server closes the connection and returns the decoded text. Conf, Stat, Envi and GetFullVersion
 * each run one command and scan the reply line by line, matching known prefixes and copying values
 * into the given model or returning them. Close may be called while a command runs to shut its
 * socket.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using log4net;
using ZooKeeperAssistant.ViewModels.ZooKeeper;

namespace ZooKeeperAssistant.ZooKeeper
{
    public class FourLetterWords
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(FourLetterWords));

        /// <summary>
        /// Shared by RunCommand and Close; it is set only while a command is in progress and reset
        /// to null when the command ends.
        /// </summary>
        private Socket _socket;

        private readonly string _ip;
        private readonly int _port;
        /// <summary>
        /// A 10 KiB receive chunk; longer replies are read in several passes of the loop in
        /// RunCommand.
        /// </summary>
        private readonly byte[] _buffer = new byte[1024 * 10];
        private readonly Regex _ipRegex = new Regex(@"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$");

        public FourLetterWords(string ip, int port)
        {
            // Case-insensitive, so "LocalHost" maps to the loopback address without a DNS lookup.
            if (ip.ToLower().Equals("localhost"))
            {
                ip = "127.0.0.1";
            }

            // Anything that is not an IPv4 literal is resolved through DNS, preferring the first
            // IPv4 address and otherwise taking the first address returned. If no address comes
            // back, the name is kept unchanged and IPAddress.Parse in RunCommand throws on it.
            if (!_ipRegex.IsMatch(ip))
            {
                var ips = Dns.GetHostAddresses(ip);
                if (ips is { Length: > 0 })
                {
                    var ipv4 = ips.FirstOrDefault(address => address.AddressFamily == AddressFamily.InterNetwork);
                    ip = (ipv4 ?? ips[0]).ToString();
                }
            }

            this._ip = ip;
            this._port = port;

        }

        /// <summary>
        /// Shuts the socket of a command in progress, so a Receive blocked in RunCommand fails and
        /// RunCommand throws; with no command running it does nothing.
        /// </summary>
        public void Close()
        {
            // Taking the field atomically keeps a command's own cleanup from nulling it in between.
            Interlocked.Exchange(ref this._socket, null)?.Close();
        }


        /// <summary>
        /// Uses a new connection per call and reads until Receive returns 0, the orderly close the
        /// server sends after replying; the whole reply is built in memory. Any failure is logged
        /// and rethrown as a plain Exception carrying only the message, so callers see neither the
        /// original exception type nor its stack.
        /// </summary>
        public string RunCommand(string command)
        {
            try
            {
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // IPAddress.Parse needs _ip to be an address literal, which the constructor tries
                // to ensure.
                IPEndPoint serverEp = new(IPAddress.Parse(_ip), _port);
                _socket.Connect(serverEp);

                // The command is sent as bare UTF-8 bytes with no terminator, e.g. "conf" is 4
                // bytes.
                _socket.Send(Encoding.UTF8.GetBytes(command));

                int length = 0;
                StringBuilder result = new();
                Decoder decoder = Encoding.UTF8.GetDecoder();
                // Sized with GetMaxCharCount for the full buffer, so any single chunk decodes
                // without overflowing the array.
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(_buffer.Length)];
                do
                {
                    length = _socket.Receive(_buffer, 0, _buffer.Length, SocketFlags.None);
                    if (length != 0)
                    {
                        // The decoder keeps a multi-byte UTF-8 character split across two chunks
                        // until its last byte arrives.
                        result.Append(chars, 0, decoder.GetChars(_buffer, 0, length, chars, 0));
                    }

                } while (length != 0);

                return result.ToString();
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new Exception(e.Message);
            }
            finally
            {
                // Runs on success, failure and abort alike; if Close already took the socket the
                // exchange yields null, so the socket is not closed twice.
                Interlocked.Exchange(ref this._socket, null)?.Close();
            }
        }

        /// <summary>
        /// Each reply line is read as key=value and the value is taken from the first to the second
        /// '=', e.g. "clientPort=2181" sets ClientPort to 2181. The first matching prefix wins,
        /// which is why clientPort and dataDir exclude their longer namesakes. Unknown keys are
        /// ignored and model fields with no matching line keep their values. A numeric value that
        /// does not parse throws out of this method.
        /// </summary>
        public void Conf(ConfModel confModel)
        {
            string confStr = RunCommand("conf");
            if (!string.IsNullOrEmpty(confStr))
            {
                var confs = confStr.Split('\n');

                foreach (string conf in confs)
                {
                    var temp = conf.Split('=');
                    if (conf.StartsWith("clientPort") && !conf.StartsWith("clientPortListenBacklog"))
                    {
                        confModel.ClientPort = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("secureClientPort"))
                    {
                        confModel.SecureClientPort = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("dataDir") && !conf.StartsWith("dataDirSize"))
                    {
                        confModel.DataDir = temp[1];
                    }
                    else if (conf.StartsWith("dataDirSize"))
                    {
                        confModel.DataDirSize = long.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("dataLogDir"))
                    {
                        confModel.DataLogDir = temp[1];
                    }
                    else if (conf.StartsWith("dataLogSize"))
                    {
                        confModel.DataLogSize = long.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("tickTime"))
                    {
                        confModel.TickTime = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("maxClientCnxns"))
                    {
                        confModel.MaxClientCnxns = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("minSessionTimeout"))
                    {
                        confModel.MinSessionTimeout = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("maxSessionTimeout"))
                    {
                        confModel.MaxSessionTimeout = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("clientPortListenBacklog"))
                    {
                        confModel.ClientPortListenBacklog = int.Parse(temp[1]);
                    }
                    else if (conf.StartsWith("serverId"))
                    {
                        confModel.ServerId = temp[1];
                    }
                }
            }
        }

        /// <summary>
        /// Fills statModel from the "stat" reply and returns the listed client connections, or an
        /// empty list if the reply is empty. Plain values are taken between the first and second
        /// ':' and trimmed, e.g. "Latency min/avg/max: 0/0.5/3" gives "0/0.5/3".
        /// </summary>
        public List<string> Stat(StatModel statModel)
        {
            List<string> clients = new();
            string statStr = RunCommand("stat");
            if (!string.IsNullOrEmpty(statStr))
            {
                var stats = statStr.Split('\n');

                for (int i = 0; i < stats.Length; i++)
                {
                    var stat = stats[i];
                    if (stat.StartsWith("Zookeeper version"))
                    {
                        // Keeps the version up to the first '-', e.g. "3.8.1-abcd" becomes
                        // "3.8.1"; GetFullVersion keeps the whole text.
                        var versions = stat.Substring("Zookeeper version:".Length).Trim().Split('-');
                        statModel.ZookeeperVersion = versions[0];
                    }
                    else if (stat.StartsWith("Clients"))
                    {
                        // Collects the indented lines that follow "Clients" by advancing the
                        // shared index i. The first line without a leading space ends the loop,
                        // and the for increment then moves past it, so that line is not checked
                        // against the other prefixes.
                        while (stats[++i].StartsWith(" "))
                        {
                            clients.Add(stats[i].Trim());
                        }
                    }
                    else if (stat.StartsWith("Latency min/avg/max"))
                    {
                        statModel.Latency = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Received"))
                    {
                        statModel.Received = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Sent"))
                    {
                        statModel.Sent = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Connections"))
                    {
                        statModel.Connections = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Outstanding"))
                    {
                        statModel.Outstanding = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Zxid"))
                    {
                        statModel.Zxid = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Mode"))
                    {
                        statModel.Mode = stat.Split(':')[1].Trim();
                    }
                    else if (stat.StartsWith("Node count"))
                    {
                        statModel.NodeCount = stat.Split(':')[1].Trim();
                    }
                }

            }

            return clients;
        }

        /// <summary>
        /// Reads the "envi" reply as key=value lines, trimming the text between the first and
        /// second '='; the first matching prefix wins, other lines are ignored and fields with no
        /// matching line keep their values.
        /// </summary>
        public void Envi(EnviModel enviModel)
        {
            string enviStr = RunCommand("envi");
            if (!string.IsNullOrEmpty(enviStr))
            {
                var envis = enviStr.Split('\n');
                foreach (string envi in envis)
                {
                    if (envi.StartsWith("host.name"))
                    {
                        enviModel.HostName = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("java.version"))
                    {
                        enviModel.JavaVersion = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("java.vendor"))
                    {
                        enviModel.JavaVendor = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("java.home"))
                    {
                        enviModel.JavaHome = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("java.io.tmpdir"))
                    {
                        enviModel.JavaIoTmpdir = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("java.compiler"))
                    {
                        enviModel.JavaCompiler = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("os.name"))
                    {
                        enviModel.OsName = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("os.arch"))
                    {
                        enviModel.OsArch = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("os.version"))
                    {
                        enviModel.OsVersion = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("user.name"))
                    {
                        enviModel.UserName = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("user.home"))
                    {
                        enviModel.UserHome = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("user.dir"))
                    {
                        enviModel.UserDir = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("os.memory.free"))
                    {
                        enviModel.OsMemoryFree = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("os.memory.max"))
                    {
                        enviModel.OsMemoryMax = envi.Split('=')[1].Trim();
                    }
                    else if (envi.StartsWith("os.memory.total"))
                    {
                        enviModel.OsMemoryTotal = envi.Split('=')[1].Trim();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the full text after "Zookeeper version:" from a fresh "stat" call, stopping at
        /// the first such line, or an empty string if the reply is empty or has no such line.
        /// </summary>
        public string GetFullVersion()
        {
            string version = string.Empty;
            string statStr = RunCommand("stat");
            if (!string.IsNullOrEmpty(statStr))
            {
                var stats = statStr.Split('\n');
                foreach (var stat in stats)
                {
                    if (stat.StartsWith("Zookeeper version"))
                    {
                        version = stat.Substring("Zookeeper version:".Length).Trim();
                        break;
                    }
                }
            }
            return version;
        }
    }
}
