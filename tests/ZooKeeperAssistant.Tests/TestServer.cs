using System;

namespace ZooKeeperAssistant.Tests
{
    /// <summary>
    /// The server that tests/run.sh starts and seeds, from ZK_TEST_SERVER ("host:port").
    /// </summary>
    internal static class TestServer
    {
        public static readonly string ConnectString = Environment.GetEnvironmentVariable("ZK_TEST_SERVER") ?? "127.0.0.1:2181";
        public static readonly string Host = ConnectString.Split(':')[0];
        public static readonly int Port = int.Parse(ConnectString.Split(':')[1]);
    }
}
