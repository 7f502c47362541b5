/*
 * Tests FourLetterWords, which sends four-letter commands straight to the server's host and port
 * and parses the replies into StatModel, ConfModel and EnviModel. Stat also returns the connected
 * clients. Expected values assume the seeded standalone 3.8.0 server running on Linux under Java
 * 17. The last test checks DashboardViewModel's change notifications and needs no server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Xunit;
using ZooKeeperAssistant.CustomControls.Pages;
using ZooKeeperAssistant.ViewModels.ZooKeeper;
using ZooKeeperAssistant.ZooKeeper;

namespace ZooKeeperAssistant.Tests
{
    /// <summary>
    /// The dashboard's polls: the server's stat, conf and envi replies parsed into its models, and
    /// the view model that its page binds to.
    /// </summary>
    public class DashboardTests
    {
        private readonly FourLetterWords _words = new(TestServer.Host, TestServer.Port);

        [Fact]
        public void StatFillsTheModelAndReturnsTheClients()
        {
            var model = new StatModel();
            var clients = _words.Stat(model);
            Assert.Equal("3.8.0", model.ZookeeperVersion);
            Assert.Equal("standalone", model.Mode);
            // The parsed values are kept as strings, and at least 12 nodes come from seeding.
            Assert.True(int.Parse(model.NodeCount) >= 12);
            Assert.True(long.Parse(model.Received) > 0);
            Assert.True(long.Parse(model.Sent) >= 0);
            // Latency is reported as min/avg/max, three slash-separated numbers.
            Assert.Equal(3, model.Latency.Split('/').Length);
            // Each client entry starts with "/ip:port", and at least one is from loopback.
            Assert.Contains(clients, client => client.StartsWith("/127.0.0.1:"));
        }

        [Fact]
        public void ConfFillsTheModel()
        {
            var model = new ConfModel();
            _words.Conf(model);
            Assert.Equal(TestServer.Port, model.ClientPort);
            Assert.Equal(2000, model.TickTime);
        }

        [Fact]
        public void EnviFillsTheModel()
        {
            var model = new EnviModel();
            _words.Envi(model);
            Assert.Equal("Linux", model.OsName);
            Assert.StartsWith("17.", model.JavaVersion);
        }

        [Fact]
        public void GetFullVersionKeepsTheWholeText()
        {
            // The build text after the version number is kept, not trimmed.
            Assert.Matches(@"^3\.8\.0-.+, built on ", _words.GetFullVersion());
        }

        [Fact]
        public void APortWithNoServerGivesAnExceptionWithAMessage()
        {
            // Binding port 0 makes the OS pick a free port, and stopping the listener leaves
            // nothing listening there, so the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Assert.Throws requires exactly Exception, not a subclass.
            var e = Assert.Throws<Exception>(() => new FourLetterWords("localhost", port).RunCommand("stat"));
            Assert.NotEmpty(e.Message);
        }

        [Fact]
        public void TheViewModelRaisesPropertyChangedOnlyWhenAValueChanges()
        {
            var model = new DashboardViewModel();
            var changed = new List<string>();
            model.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            model.Version = "3.8.0";
            // Setting the same value again adds no second entry to the list.
            model.Version = "3.8.0";
            model.SelectedIndex = 0;
            Assert.Equal(new[] { "Version", "SelectedIndex" }, changed);
            Assert.Equal("3.8.0", model.Version);
        }
    }
}
