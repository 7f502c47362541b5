/*
 * Runs typed commands through CliShell.Run against a live, seeded server and compares the returned
 * text, including the error text that comes back instead of a thrown exception. Each test gets its
 * own instance, so each opens a new ZooKeeper session in the constructor and closes it in Dispose.
 * Some tests change server data (set, setAcl), so their expected versions hold only on a freshly
 * seeded server. CliCommand.PrintWatches is static and shared by every shell, so the test that
 * switches it off switches it back on.
 */
using System;
using ICSharpCode.AvalonEdit;
using Xunit;
using ZooKeeperAssistant.Cli;
using ZooKeeperAssistant.Zoo;

namespace ZooKeeperAssistant.Tests
{
    /// <summary>
    /// Each typed command, run through the shell as the main window runs it, against the seeded server.
    /// </summary>
    public class CliShellTests : IDisposable
    {
        private const string AmyDigest = "Iq1sqBtdu3CkfSYq9VPAAP9jkqW="; // printf amy:secret | openssl sha1 -binary | base64

        /// <summary>
        /// The 10000 is the session timeout in milliseconds, and MainWatcher receives this
        /// session's connection events.
        /// </summary>
        private readonly org.apache.zookeeper.ZooKeeper _zk = new(TestServer.ConnectString, 10000, new MainWatcher());
        private readonly CliShell _shell;

        public CliShellTests()
        {
            _shell = new CliShell(_zk, TestServer.Host, TestServer.Port, new TextEditor());
        }

        public void Dispose()
        {
            // Blocks until the session has closed, so it does not outlive its test.
            _zk.closeAsync().Wait();
        }

        [Fact]
        public void LsListsSortedChildrenStatAndSubtree()
        {
            // ls prints the sorted child names and ends with a newline, and -w adds a watch
            // without changing the output.
            Assert.Equal("[a, b]\n", _shell.Run("ls /ls"));
            Assert.Equal("[a, b]\n", _shell.Run("ls -w /ls"));
            string withStat = _shell.Run("ls -s /ls");
            // The stat lines follow the child list, with zxids in hex.
            Assert.StartsWith("[a, b]\ncZxid = 0x", withStat);
            Assert.Contains("numChildren = 2\n", withStat);
            // -R prints one path per line, each parent before its children: /ls, then /ls/a and
            // its child x, then /ls/b.
            Assert.Equal("/ls\n/ls/a\n/ls/a/x\n/ls/b\n", _shell.Run("ls -R /ls"));
        }

        [Fact]
        public void GetPrintsDataNullForNoDataAndStat()
        {
            Assert.Equal("hello", _shell.Run("get /get"));
            // /empty holds no data, so "null" is printed; get adds no trailing newline, unlike ls.
            Assert.Equal("null", _shell.Run("get /empty"));
            string withStat = _shell.Run("get -s /get");
            Assert.StartsWith("hello\ncZxid = 0x", withStat);
            // 5 is the byte length of "hello".
            Assert.Contains("dataLength = 5\n", withStat);
        }

        [Fact]
        public void SetWritesDataAndChecksTheVersion()
        {
            // The first set moves /set from data version 0 to 1, and -s prints the new stat.
            Assert.Contains("dataVersion = 1\n", _shell.Run("set -s /set new"));
            Assert.Equal("new", _shell.Run("get /set"));
            // The version is now 1, so -v 0 fails and the failure comes back as text.
            Assert.Equal("bad version for /set", _shell.Run("set -v 0 /set again"));
            // -v 1 matches, so the write succeeds with no output and the version becomes 2.
            Assert.Equal("", _shell.Run("set -v 1 /set again"));
            Assert.Equal("again", _shell.Run("get /set"));
        }

        [Fact]
        public void GetAclAndSetAclOnOneNodeAndASubtree()
        {
            Assert.Equal("world:anyone:cdrwa", _shell.Run("getAcl /get"));
            Assert.Contains("aclVersion = 0\n", _shell.Run("getAcl -s /get"));

            // Entries are comma-separated scheme:id:perms, and the change moves aclVersion from 0
            // to 1.
            Assert.Contains("aclVersion = 1\n", _shell.Run("setAcl -s /acl world:anyone:cdrwa,digest:amy:" + AmyDigest + ":r"));
            Assert.Equal("world:anyone:cdrwa\ndigest:amy:" + AmyDigest + ":r", _shell.Run("getAcl /acl"));

            // -R applies the ACL to /acl and to every node below it, which the check on /acl/c
            // confirms.
            Assert.Equal("", _shell.Run("setAcl -R /acl world:anyone:rw"));
            Assert.Equal("world:anyone:rw", _shell.Run("getAcl /acl"));
            Assert.Equal("world:anyone:rw", _shell.Run("getAcl /acl/c"));
        }

        [Fact]
        public void ListQuotaPrintsLimitsAndStats()
        {
            // The limits are read from the node under /zookeeper/quota, and the stat line reports
            // /q's current usage.
            Assert.Equal("absolute path is /zookeeper/quota/q/zookeeper_limits\n" +
                         "Output quota for /q count=5,bytes=-1\n" +
                         "Output stat for /q count=1,bytes=1", _shell.Run("listquota /q"));
        }

        [Fact]
        public void GenDigestHashesTheWholeId()
        {
            // The hash covers the whole "amy:secret" id, so it equals the constant used in the
            // setAcl test.
            Assert.Equal("amy:" + AmyDigest, _shell.Run("genDigest amy:secret"));
        }

        [Fact]
        public void PrintWatchesShowsAndSetsTheSwitch()
        {
            Assert.Equal("printwatches is on\n", _shell.Run("printwatches"));
            _shell.Run("printwatches off");
            Assert.Equal("printwatches is off\n", _shell.Run("printwatches"));
            // This restores the static switch so that later tests see it on.
            _shell.Run("printwatches on");
            Assert.True(CliCommand.PrintWatches);
        }

        [Fact]
        public void FourLetterWordsReachTheServerAndShowTheShellsDataWatch()
        {
            Assert.Contains("Mode: standalone", _shell.Run("4stat"));
            // This leaves a data watch on /get from this session, so both the per-path and
            // per-connection listings include /get.
            _shell.Run("get -w /get");
            Assert.Contains("/get\n", _shell.Run("4wchp"));
            Assert.Contains("/get\n", _shell.Run("4wchc"));
            Assert.Contains("Total watches:", _shell.Run("4wchs"));
        }

        [Fact]
        public void ErrorsComeBackAsText()
        {
            string unknown = _shell.Run("nope /");
            // The usage list of every command follows, one tab-indented line each.
            Assert.StartsWith("Unknown command: nope\n", unknown);
            Assert.Contains("\tls [-s] [-w] [-R] path", unknown);
            Assert.Equal("get [-s] [-w] path", _shell.Run("get"));
            // 4stat takes no arguments, so its usage line is the name followed by a space.
            Assert.Equal("4stat ", _shell.Run("4stat extra"));
            Assert.Equal("ls [-s] [-w] [-R] path", _shell.Run("ls /ls /get"));
            Assert.Equal("no node for /missing", _shell.Run("get /missing"));
            // This node's ACL refuses the unauthenticated session, and the error ends with a
            // newline.
            Assert.Equal("not authenticated for /s\n", _shell.Run("ls /s"));
            // With -R the root path is printed first, and the failure comes while listing its
            // children.
            Assert.Equal("/s\nnot authenticated for /s\n", _shell.Run("ls -R /s"));
        }
    }
}
