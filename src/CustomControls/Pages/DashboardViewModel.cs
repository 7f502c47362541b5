/*
 * Holds the dashboard page's state: the frequency names and selected index, the server details
 * shown as text, and the sample arrays the charts draw. Each scalar property goes through SetField
 * on change. The arrays are plain fields of DotCount length that DashboardPage shifts in place and
 * then redraws itself.
 */
using System.Collections.Generic;
using ZooKeeperAssistant.ViewModels;

namespace ZooKeeperAssistant.CustomControls.Pages
{
    public class DashboardViewModel : ViewModelBase
    {
        /// <summary>
        /// The order matches the page's index mapping: 0 Low, 1 Middle, 2 High, 3 Stop.
        /// </summary>
        public List<string> Frequencies
        {
            get;
            set;
        } = new List<string> { "Low", "Middle", "High", "Stop" };

        /// <summary>
        /// Starts at 3, Stop, which matches the page's timer being created disabled. The page sets
        /// it back to 3 after a failed poll.
        /// </summary>
        private int _selectedIndex = 3;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => SetField(ref _selectedIndex, value);
        }


        private string _version;
        private string _mode;
        private int _port;
        private string _osName;
        private string _osArch;
        private long _received;
        private long _sent;

        /// <summary>
        /// Times holds OLE Automation dates with the oldest first. Every series has the same
        /// length, so each can be plotted against it. The field is readonly, but its contents
        /// change on every poll.
        /// </summary>
        public readonly double[] Times = new double[DashboardPage.DotCount];
        public double[] PreSecondReceivedDataPoints = new double[DashboardPage.DotCount];
        public double[] PreSecondSentDataPoints = new double[DashboardPage.DotCount];
        
        public double[] LatencyMinDataPoints = new double[DashboardPage.DotCount];
        public double[] LatencyAvgDataPoints = new double[DashboardPage.DotCount];
        public double[] LatencyMaxDataPoints = new double[DashboardPage.DotCount];
        public double[] ConnectionsDataPoints = new double[DashboardPage.DotCount];
        public double[] OutstandingDataPoints = new double[DashboardPage.DotCount];
        public double[] NodeCountDataPoints = new double[DashboardPage.DotCount];

        public string Version
        {
            get => _version;
            set => SetField(ref _version, value);
        }

        public string Mode
        {
            get => _mode;
            set => SetField(ref _mode, value);
        }

        public int Port
        {
            get => _port;
            set => SetField(ref _port, value);
        }

        public string OsName
        {
            get => _osName;
            set => SetField(ref _osName, value);
        }

        public string OsArch
        {
            get => _osArch;
            set => SetField(ref _osArch, value);
        }

        public long Received
        {
            get => _received;
            set => SetField(ref _received, value);
        }

        public long Sent
        {
            get => _sent;
            set => SetField(ref _sent, value);
        }
    }
}
