using System;
using System.IO;
using System.Windows;
using log4net.Config;

namespace ZooKeeperAssistant
{
    public partial class App
    {
        /// <summary>
        /// The connect string is the first argument, "localhost:2181" when there is none.
        /// </summary>
        private void App_OnStartup(object sender, StartupEventArgs e)
        {
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log4net.config")));
            new MainWindow(e.Args.Length > 0 ? e.Args[0] : "localhost:2181").Show();
        }
    }
}
