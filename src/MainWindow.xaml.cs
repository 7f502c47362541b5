/*
 * Opens one ZooKeeper session from a connect string and wires it to a command shell and a
 * dashboard. Pressing Enter in the input box runs the line through CliShell and appends the echoed
 * line and its reply to an off-screen TextEditor. On each change, the editor's whole text is
 * copied into the visible output box. Closing the window closes the dashboard, then blocks until
 * the session is closed.
 */
using System;
using System.Windows.Input;
using ICSharpCode.AvalonEdit;
using ZooKeeperAssistant.Cli;
using ZooKeeperAssistant.CustomControls.Pages;
using ZooKeeperAssistant.ViewModels;
using ZooKeeperAssistant.Zoo;

namespace ZooKeeperAssistant
{
    /// <summary>
    /// One session: a shell tab that runs typed commands into the editor, and the dashboard tab.
    /// </summary>
    public partial class MainWindow
    {
        private readonly org.apache.zookeeper.ZooKeeper _zk;
        private readonly TextEditor _editor = new TextEditor();
        private readonly CliShell _shell;
        private readonly DashboardPage _dashboardPage;

        public MainWindow(string connectString)
        {
            InitializeComponent();
            Width = StaticValue.MainWindowWidth;
            Height = StaticValue.MainWindowHeight;
            Title = StaticValue.Version;

            var serverModel = new ServerModel();
            // Only the first server in the list fills Host and Port, so "a:2181,b:2182" gives host
            // "a" and port 2181. A first entry without ':' throws IndexOutOfRangeException, and a
            // non-numeric port throws FormatException, before any session opens.
            var first = connectString.Split(',')[0].Split(':');
            serverModel.Host = first[0];
            serverModel.Port = int.Parse(first[1]);
            // A comma marks a cluster, so the whole string is kept in Servers and the cluster box
            // is ticked.
            if (connectString.Contains(","))
            {
                serverModel.ClusterCheckBoxChecked = true;
                serverModel.Servers = connectString;
            }

            // The session timeout is 30000 ms, and the client gets the full server list.
            _zk = new org.apache.zookeeper.ZooKeeper(connectString, 30000, new MainWatcher());
            _shell = new CliShell(_zk, serverModel.Host, serverModel.Port, _editor);
            // Commands and watchers write into the editor on this thread; the box shows its text.
            _editor.TextChanged += (sender, e) =>
            {
                // Each change copies the entire text, so the cost grows with the length of the
                // output.
                OutputBox.Text = _editor.Text;
                OutputBox.ScrollToEnd();
            };

            _dashboardPage = new DashboardPage(new ServerTabViewModel(serverModel));
            DashboardTab.Content = _dashboardPage;
        }

        private void InputBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            string line = InputBox.Text;
            InputBox.Clear();
            // Run turns the commands' exceptions into text, so a failing command still leaves an
            // entry.
            string res = _shell.Run(line);
            // The echo starts with a newline except on the first entry: "ls /" on an empty editor
            // gives "> ls /\n" followed by the reply.
            _editor.Document.Insert(_editor.Document.TextLength, (_editor.Document.TextLength == 0 ? "" : "\n") + "> " + line + "\n" + res);
        }

        protected override void OnClosed(EventArgs e)
        {
            _dashboardPage.Close();
            // Wait blocks the UI thread until the session has closed.
            _zk.closeAsync().Wait();
            base.OnClosed(e);
        }
    }
}
