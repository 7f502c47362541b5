/*
 * Shows a live dashboard for one ZooKeeper server. A timer polls the server's stat, conf and envi
 * four-letter words and draws the results on four ScottPlot charts: received and sent rates,
 * latency, connections with outstanding requests, and node count. The constructor picks the
 * endpoint, seeds the shared time axis and builds each chart once over the view model's arrays.
 * The timer stays disabled until the frequency combo box sets TimerInterval. Each tick runs Circle
 * on a timer thread, which shifts the series left and writes the newest sample in the last slot,
 * then marshals RefreshPlot to the UI thread to reset axis limits and redraw. A failed poll stops
 * the timer and switches the selection to Stop, and Close stops the timer and closes _words.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using log4net;
using ScottPlot;
using ScottPlot.Control;
using ZooKeeperAssistant.ViewModels;
using ZooKeeperAssistant.ZooKeeper;
using Timer = System.Timers.Timer;

namespace ZooKeeperAssistant.CustomControls.Pages
{
    /// <summary>
    /// DashboardPage.xaml 的交互逻辑
    /// </summary>
    public partial class DashboardPage
    {
        #region Field

        /// <summary>
        /// Errors from a failed poll are written here before polling is stopped.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DashboardPage));

        private readonly ServerTabViewModel _serverTabViewModel;
        private readonly FourLetterWords _words;
        private readonly Timer _timer;
        /// <summary>
        /// Poll intervals in milliseconds. High polls most often, every 2000 ms, and Low least
        /// often, every 8000 ms; Middle also sets the spacing of the seeded time axis.
        /// </summary>
        private const int High = 2000;
        private const int Middle = 4000;
        private const int Low = 8000;
        /// <summary>
        /// Backing value of TimerInterval. It starts at -1, and any value of zero or less means
        /// polling is stopped.
        /// </summary>
        private int _timerInterval = -1;
        /// <summary>
        /// Length of the time axis and of every sample series in the view model, so a poll drops
        /// one old slot for each new one.
        /// </summary>
        public const int DotCount = 1800;
        private readonly DashboardViewModel _dashboardViewModel;
        /// <summary>
        /// Width of the visible x range in OLE Automation days, equal to 200000 ms. RefreshPlot
        /// shows only the span that ends at the newest time and reaches back this far.
        /// </summary>
        private readonly double _lastNPoint;
        /// <summary>
        /// Last raw Received counter, -1 until the first poll. A rate is only computed once this is
        /// above zero.
        /// </summary>
        private long _prevReceived = -1;
        private long _prevSent = -1;
        /// <summary>
        /// Time of the poll that set the previous counts. Rates are taken over the real time since
        /// then, which differs from the interval after a stop or a frequency change.
        /// </summary>
        private DateTime _prevPollTime;
        /// <summary>
        /// 1 while a poll runs. A tick that comes before it ends is skipped, so polls never overlap.
        /// </summary>
        private int _polling;

        /// <summary>
        /// Setting this drives the timer. A value of zero or less stops it, and a positive value
        /// becomes the interval and starts it. The combo box handler and the error path in Circle
        /// are the callers.
        /// </summary>
        private int TimerInterval
        {
            get => _timerInterval;
            set
            {
                _timerInterval = value;
                if (_timerInterval <= 0)
                {
                    _timer?.Stop();
                    return;
                }

                if (_timer == null)
                    return;

                _timer.Interval = _timerInterval;
                _timer.Start();
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Builds the page for one server tab. The order matters: the view model is read from
        /// DataContext only after InitializeComponent, and Times is seeded before the plots are
        /// built because each plot setup calls RefreshPlot, which reads Times.
        /// </summary>
        public DashboardPage(ServerTabViewModel serverTabViewModel)
        {
            _serverTabViewModel = serverTabViewModel;
            InitializeComponent();

            _dashboardViewModel = (DashboardViewModel)DataContext;

            // Outside cluster mode the single configured server is polled. With the SSH box
            // checked, LocalHost and LocalPort are used instead of Host and Port.
            if (!_serverTabViewModel.ServerModel.ClusterCheckBoxChecked)
            {
                _words = _serverTabViewModel.ServerModel.SshCheckBoxChecked ? new FourLetterWords(_serverTabViewModel.ServerModel.LocalHost, _serverTabViewModel.ServerModel.LocalPort) : new FourLetterWords(_serverTabViewModel.ServerModel.Host, _serverTabViewModel.ServerModel.Port);
            }
            else
            {
                // In cluster mode only the first entry of the comma separated Servers list is
                // polled, split at ':' into host and port; "a:2181,b:2181" gives host "a" and port
                // 2181. A missing or non-numeric port throws here.
                var arr = _serverTabViewModel.ServerModel.Servers.Split(',')[0].Split(':');
                _words = new FourLetterWords(arr[0], int.Parse(arr[1]));
            }

            var dt = DateTime.Now;

            // This marks the start of a 200000 ms window before now, so the difference stored in
            // _lastNPoint is about 0.0023 days.
            var xOleAutomationStart = dt.AddMilliseconds(-200000d).ToOADate();

            _lastNPoint = dt.ToOADate() - xOleAutomationStart;

            // Seeds Times with past timestamps Middle ms apart, ending at now, so the charts have
            // a valid x axis before any poll. With 1800 slots, Times[1799] is now and Times[0] is
            // 1799 × 4000 ms, about two hours, earlier.
            for (var i = DotCount - 1; i >= 0; i--)
            {
                _dashboardViewModel.Times[i] = dt.AddMilliseconds(-Middle * (DotCount - 1 - i)).ToOADate();
            }

            // The timer is created disabled and only starts when TimerInterval gets a positive
            // value. Its Elapsed event fires on a thread pool thread, not on the UI thread.
            _timer = new Timer
            {
                Interval = Middle,
                Enabled = false
            };
            _timer.Elapsed += Circle;

            // Removes ScottPlot's default right-click handler from each of the four charts, so
            // that default action does not run on them.
            ReceivedAndSendWpfPlot.RightClicked -= ReceivedAndSendWpfPlot.DefaultRightClickEvent;
            LatencyWpfPlot.RightClicked -= LatencyWpfPlot.DefaultRightClickEvent;
            ConnectionsAndOutstandingWpfPlot.RightClicked -= ConnectionsAndOutstandingWpfPlot.DefaultRightClickEvent;
            NodeCountWpfPlot.RightClicked -= NodeCountWpfPlot.DefaultRightClickEvent;

            // Each of these calls adds its series and then redraws all four charts through
            // RefreshPlot.
            PlotReceivedAndSend();
            PlotLatency();
            PlotConnectionsAndOutstanding();
            PlotNodeCount();
        }

        #endregion

        #region Private Method

        /// <summary>
        /// 通用Plot配置
        /// </summary>
        /// <param name="wpfPlot"></param>
        private void CommonPlotConfig(WpfPlot wpfPlot)
        {
            // Mouse-wheel zoom is turned off, and these frequently redrawn charts render in low
            // quality.
            wpfPlot.Configuration.ScrollWheelZoom = false;
            wpfPlot.Configuration.LockVerticalAxis = false;
            wpfPlot.Configuration.Quality = QualityMode.Low;
        }

        /// <summary>
        /// Recomputes the axis limits of all four charts from the current arrays and redraws them.
        /// It touches WPF controls, which is why Circle calls it through the dispatcher. The x
        /// range always ends at the newest value in Times and spans _lastNPoint back from it.
        /// </summary>
        private void RefreshPlot()
        {
            double tMax = _dashboardViewModel.Times.Max();
            ReceivedAndSendWpfPlot.Plot.SetAxisLimitsX(tMax - _lastNPoint, tMax);
            double minY, maxY;
            // The y range covers both series of this chart, from the smallest minimum to the
            // largest maximum across them.
            minY = double.MaxValue;
            if (_dashboardViewModel.PreSecondReceivedDataPoints.Min() < minY)
                minY = _dashboardViewModel.PreSecondReceivedDataPoints.Min();

            if (_dashboardViewModel.PreSecondSentDataPoints.Min() < minY)
                minY = _dashboardViewModel.PreSecondSentDataPoints.Min();

            maxY = double.MinValue;
            if (_dashboardViewModel.PreSecondReceivedDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.PreSecondReceivedDataPoints.Max();

            if (_dashboardViewModel.PreSecondSentDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.PreSecondSentDataPoints.Max();

            // Limits are rounded to four decimals. Equal limits would give an empty range, so the
            // top is lifted by 1; at startup every sample is 0, which gives limits of 0 to 1.2.
            // The top is then scaled by 1.2 for headroom, so values from 10 to 50 are drawn from
            // 10 to 60.
            minY = Math.Round(minY, 4);
            maxY = Math.Round(maxY, 4);
            if (maxY <= minY) maxY = minY + 1;
            ReceivedAndSendWpfPlot.Plot.SetAxisLimitsY(minY, maxY * 1.2);
            ReceivedAndSendWpfPlot.Refresh(true);

            LatencyWpfPlot.Plot.SetAxisLimitsX(tMax - _lastNPoint, tMax);
            // The same rule is applied across the min, max and avg latency series.
            minY = double.MaxValue;
            if (_dashboardViewModel.LatencyMinDataPoints.Min() < minY)
                minY = _dashboardViewModel.LatencyMinDataPoints.Min();

            if (_dashboardViewModel.LatencyMaxDataPoints.Min() < minY)
                minY = _dashboardViewModel.LatencyMaxDataPoints.Min();

            if (_dashboardViewModel.LatencyAvgDataPoints.Min() < minY)
                minY = _dashboardViewModel.LatencyAvgDataPoints.Min();

            maxY = double.MinValue;
            if (_dashboardViewModel.LatencyMinDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.LatencyMinDataPoints.Max();

            if (_dashboardViewModel.LatencyMaxDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.LatencyMaxDataPoints.Max();

            if (_dashboardViewModel.LatencyAvgDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.LatencyAvgDataPoints.Max();

            minY = Math.Round(minY, 4);
            maxY = Math.Round(maxY, 4);
            if (maxY <= minY) maxY = minY + 1;
            LatencyWpfPlot.Plot.SetAxisLimitsY(minY, maxY * 1.2);
            LatencyWpfPlot.Refresh(true);

            ConnectionsAndOutstandingWpfPlot.Plot.SetAxisLimitsX(tMax - _lastNPoint, tMax);
            // The same rule is applied across the connections and outstanding series.
            minY = double.MaxValue;
            if (_dashboardViewModel.ConnectionsDataPoints.Min() < minY)
                minY = _dashboardViewModel.ConnectionsDataPoints.Min();

            if (_dashboardViewModel.OutstandingDataPoints.Min() < minY)
                minY = _dashboardViewModel.OutstandingDataPoints.Min();

            maxY = double.MinValue;
            if (_dashboardViewModel.ConnectionsDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.ConnectionsDataPoints.Max();

            if (_dashboardViewModel.OutstandingDataPoints.Max() > maxY)
                maxY = _dashboardViewModel.OutstandingDataPoints.Max();

            minY = Math.Round(minY, 4);
            maxY = Math.Round(maxY, 4);
            if (maxY <= minY) maxY = minY + 1;
            ConnectionsAndOutstandingWpfPlot.Plot.SetAxisLimitsY(minY, maxY * 1.2);
            ConnectionsAndOutstandingWpfPlot.Refresh(true);

            NodeCountWpfPlot.Plot.SetAxisLimitsX(tMax - _lastNPoint, tMax);
            // The node count chart has one series, so its own minimum and maximum are used
            // directly.
            minY = _dashboardViewModel.NodeCountDataPoints.Min();
            maxY = _dashboardViewModel.NodeCountDataPoints.Max();
            minY = Math.Round(minY, 4);
            maxY = Math.Round(maxY, 4);
            if (maxY <= minY) maxY = minY + 1;
            NodeCountWpfPlot.Plot.SetAxisLimitsY(minY, maxY * 1.2);
            NodeCountWpfPlot.Refresh(true);
        }

        /// <summary>
        /// Builds the received and sent rate chart once. Circle never adds series again; it changes
        /// these same arrays in place and then calls RefreshPlot to redraw them.
        /// </summary>
        private void PlotReceivedAndSend()
        {
            var xs = _dashboardViewModel.Times;
            var preSecondReceivedDataPoints = _dashboardViewModel.PreSecondReceivedDataPoints;
            var preSecondSentDataPoints = _dashboardViewModel.PreSecondSentDataPoints;

            ReceivedAndSendWpfPlot.Plot.Style(ScottPlot.Style.Light1);
            ReceivedAndSendWpfPlot.Plot.AddScatter(xs, preSecondReceivedDataPoints, label: "Receive Pre Second");
            ReceivedAndSendWpfPlot.Plot.AddScatter(xs, preSecondSentDataPoints, label: "Send Pre Second");

            ReceivedAndSendWpfPlot.Plot.Legend(location: Alignment.UpperLeft);
            ReceivedAndSendWpfPlot.Plot.Title("Receive & Send");

            CommonPlotConfig(ReceivedAndSendWpfPlot);

            // X values are OLE Automation dates, so the ticks are shown as time of day.
            ReceivedAndSendWpfPlot.Plot.XAxis.TickLabelFormat("HH:mm:ss", dateTimeFormat: true);

            RefreshPlot();
        }

        /// <summary>
        /// Builds the latency chart with min, max and avg series, which Circle fills from the slash
        /// separated latency text.
        /// </summary>
        private void PlotLatency()
        {
            var xs = _dashboardViewModel.Times;
            var latencyMinDataPoints = _dashboardViewModel.LatencyMinDataPoints;
            var latencyMaxDataPoints = _dashboardViewModel.LatencyMaxDataPoints;
            var latencyAvgDataPoints = _dashboardViewModel.LatencyAvgDataPoints;

            LatencyWpfPlot.Plot.Style(ScottPlot.Style.Light1);
            LatencyWpfPlot.Plot.AddScatter(xs, latencyMinDataPoints, label: "Min");
            LatencyWpfPlot.Plot.AddScatter(xs, latencyMaxDataPoints, label: "Max");
            LatencyWpfPlot.Plot.AddScatter(xs, latencyAvgDataPoints, label: "Avg");

            LatencyWpfPlot.Plot.Legend(location: Alignment.UpperLeft);
            LatencyWpfPlot.Plot.Title("Latency (ms)");

            CommonPlotConfig(LatencyWpfPlot);

            LatencyWpfPlot.Plot.XAxis.TickLabelFormat("HH:mm:ss", dateTimeFormat: true);

            RefreshPlot();
        }

        /// <summary>
        /// Builds the chart of connection and outstanding counts, both filled from the stat model.
        /// </summary>
        private void PlotConnectionsAndOutstanding()
        {
            var xs = _dashboardViewModel.Times;
            var connectionsDataPoints = _dashboardViewModel.ConnectionsDataPoints;
            var outstandingDataPoints = _dashboardViewModel.OutstandingDataPoints;

            ConnectionsAndOutstandingWpfPlot.Plot.Style(ScottPlot.Style.Light1);
            ConnectionsAndOutstandingWpfPlot.Plot.AddScatter(xs, connectionsDataPoints, label: "Connections");
            ConnectionsAndOutstandingWpfPlot.Plot.AddScatter(xs, outstandingDataPoints, label: "Outstanding");

            ConnectionsAndOutstandingWpfPlot.Plot.Legend(location: Alignment.UpperLeft);
            ConnectionsAndOutstandingWpfPlot.Plot.Title("Connections & Outstanding");

            CommonPlotConfig(ConnectionsAndOutstandingWpfPlot);

            ConnectionsAndOutstandingWpfPlot.Plot.XAxis.TickLabelFormat("HH:mm:ss", dateTimeFormat: true);

            RefreshPlot();
        }

        /// <summary>
        /// Builds the node count chart; with a single series, no legend is added.
        /// </summary>
        private void PlotNodeCount()
        {
            var xs = _dashboardViewModel.Times;
            var nodeCountDataPoints = _dashboardViewModel.NodeCountDataPoints;

            NodeCountWpfPlot.Plot.Style(ScottPlot.Style.Light1);
            NodeCountWpfPlot.Plot.AddScatter(xs, nodeCountDataPoints);

            NodeCountWpfPlot.Plot.Title("Node Count");

            CommonPlotConfig(NodeCountWpfPlot);

            NodeCountWpfPlot.Plot.XAxis.TickLabelFormat("HH:mm:ss", dateTimeFormat: true);

            RefreshPlot();
        }

        #endregion

        #region EventHandle

        /// <summary>
        /// One poll runs on each timer tick, unless the previous one still runs. It fetches stat,
        /// conf and envi, shifts every series left by one, appends the new sample, then redraws on
        /// the UI thread.
        /// </summary>
        private void Circle(object source, System.Timers.ElapsedEventArgs e)
        {
            // Sets the flag and reads its old value in one atomic step. If it was already 1, an
            // earlier poll is still running on another thread and this tick is dropped. The
            // finally block clears the flag.
            if (System.Threading.Interlocked.Exchange(ref _polling, 1) == 1)
                return;

            try
            {
                // Read once, so the new time slot and the rate divisor use the same instant.
                var now = DateTime.Now;

                // These calls fill the stat, conf and envi models that are read below. A failure
                // in any of them jumps to the catch block before any series is shifted.
                _words.Stat(_serverTabViewModel.ServerModel.StatModel);
                _words.Conf(_serverTabViewModel.ServerModel.ConfModel);
                _words.Envi(_serverTabViewModel.ServerModel.EnviModel);

                // Shifts the time axis left by one, dropping the oldest slot, and puts now in the
                // last slot.
                Array.Copy(_dashboardViewModel.Times, 1, _dashboardViewModel.Times, 0, _dashboardViewModel.Times.Length - 1);
                _dashboardViewModel.Times[_dashboardViewModel.Times.Length - 1] = now.ToOADate();

                _dashboardViewModel.Version = _serverTabViewModel.ServerModel.StatModel.ZookeeperVersion;
                _dashboardViewModel.Mode = _serverTabViewModel.ServerModel.StatModel.Mode;
                _dashboardViewModel.Port = _serverTabViewModel.ServerModel.ConfModel.ClientPort;
                _dashboardViewModel.OsName = _serverTabViewModel.ServerModel.EnviModel.OsName;
                _dashboardViewModel.OsArch = _serverTabViewModel.ServerModel.EnviModel.OsArch;

                // A null counter counts as "0", and an unparsable one leaves the displayed value
                // unchanged.
                if (long.TryParse(_serverTabViewModel.ServerModel.StatModel.Received ?? "0", out var longTemp))
                    _dashboardViewModel.Received = longTemp;

                if (long.TryParse(_serverTabViewModel.ServerModel.StatModel.Sent ?? "0", out longTemp))
                {
                    _dashboardViewModel.Sent = longTemp;
                }

                // Received is parsed again into tempValue, which stays 0 when parsing fails.
                var tempValue = 0L;
                if (long.TryParse(_serverTabViewModel.ServerModel.StatModel.Received ?? "0", out longTemp))
                {
                    tempValue = longTemp;
                }

                // There is no rate on the first poll, while _prevReceived is still -1, or while
                // the previous count is 0; such a poll only records the baseline and does not
                // shift the rate series.
                if (_prevReceived > 0)
                {
                    // The counter delta is converted to a per-second rate using the time since
                    // the previous poll. For example, 1200 more packets over 4000 ms gives 1200 /
                    // 4000 * 1000 = 300 per second.
                    var preSecondReceived = (tempValue - _prevReceived) / (now - _prevPollTime).TotalMilliseconds * 1000;
                    Array.Copy(_dashboardViewModel.PreSecondReceivedDataPoints, 1, _dashboardViewModel.PreSecondReceivedDataPoints, 0, _dashboardViewModel.PreSecondReceivedDataPoints.Length - 1);
                    _dashboardViewModel.PreSecondReceivedDataPoints[_dashboardViewModel.PreSecondReceivedDataPoints.Length - 1] = preSecondReceived;
                }

                _prevReceived = tempValue;

                // Sent follows the same steps as Received, with the same first-poll rule on
                // _prevSent.
                if (long.TryParse(_serverTabViewModel.ServerModel.StatModel.Sent ?? "0", out longTemp))
                {
                    tempValue = longTemp;
                }

                if (_prevSent > 0)
                {
                    var preSecondSent = (tempValue - _prevSent) / (now - _prevPollTime).TotalMilliseconds * 1000;
                    Array.Copy(_dashboardViewModel.PreSecondSentDataPoints, 1, _dashboardViewModel.PreSecondSentDataPoints, 0, _dashboardViewModel.PreSecondSentDataPoints.Length - 1);
                    _dashboardViewModel.PreSecondSentDataPoints[_dashboardViewModel.PreSecondSentDataPoints.Length - 1] = preSecondSent;
                }

                _prevSent = tempValue;
                // Updated only after both rates are computed, so both use the same time base.
                _prevPollTime = now;

                // The latency text is split at '/' into min, avg and max at indexes 0, 1 and 2, so
                // "0/1.5/12" gives min 0, avg 1.5 and max 12. A malformed part makes double.Parse
                // throw, which stops polling through the catch block. An empty value leaves the
                // three latency series unshifted.
                var latency = _serverTabViewModel.ServerModel.StatModel.Latency;
                if (!string.IsNullOrEmpty(latency))
                {
                    var latencyArr = latency.Split('/');
                    Array.Copy(_dashboardViewModel.LatencyMinDataPoints, 1, _dashboardViewModel.LatencyMinDataPoints, 0, _dashboardViewModel.LatencyMinDataPoints.Length - 1);
                    _dashboardViewModel.LatencyMinDataPoints[_dashboardViewModel.LatencyMinDataPoints.Length - 1] = double.Parse(latencyArr[0]);
                    Array.Copy(_dashboardViewModel.LatencyAvgDataPoints, 1, _dashboardViewModel.LatencyAvgDataPoints, 0, _dashboardViewModel.LatencyAvgDataPoints.Length - 1);
                    _dashboardViewModel.LatencyAvgDataPoints[_dashboardViewModel.LatencyAvgDataPoints.Length - 1] = double.Parse(latencyArr[1]);
                    Array.Copy(_dashboardViewModel.LatencyMaxDataPoints, 1, _dashboardViewModel.LatencyMaxDataPoints, 0, _dashboardViewModel.LatencyMaxDataPoints.Length - 1);
                    _dashboardViewModel.LatencyMaxDataPoints[_dashboardViewModel.LatencyMaxDataPoints.Length - 1] = double.Parse(latencyArr[2]);
                }

                // A missing or unparsable count is plotted as 0. Unlike the rates, these three
                // series are shifted on every successful poll.
                if (!long.TryParse(_serverTabViewModel.ServerModel.StatModel.Connections ?? "0", out var connectionCount))
                {
                    connectionCount = 0;
                }

                Array.Copy(_dashboardViewModel.ConnectionsDataPoints, 1, _dashboardViewModel.ConnectionsDataPoints, 0, _dashboardViewModel.ConnectionsDataPoints.Length - 1);
                _dashboardViewModel.ConnectionsDataPoints[_dashboardViewModel.ConnectionsDataPoints.Length - 1] = connectionCount;

                if (!long.TryParse(_serverTabViewModel.ServerModel.StatModel.Outstanding ?? "0", out var outstanding))
                {
                    outstanding = 0;
                }

                Array.Copy(_dashboardViewModel.OutstandingDataPoints, 1, _dashboardViewModel.OutstandingDataPoints, 0, _dashboardViewModel.OutstandingDataPoints.Length - 1);
                _dashboardViewModel.OutstandingDataPoints[_dashboardViewModel.OutstandingDataPoints.Length - 1] = outstanding;

                if (!long.TryParse(_serverTabViewModel.ServerModel.StatModel.NodeCount ?? "0", out var nodeCount))
                {
                    nodeCount = 0;
                }

                Array.Copy(_dashboardViewModel.NodeCountDataPoints, 1, _dashboardViewModel.NodeCountDataPoints, 0, _dashboardViewModel.NodeCountDataPoints.Length - 1);
                _dashboardViewModel.NodeCountDataPoints[_dashboardViewModel.NodeCountDataPoints.Length - 1] = nodeCount;

                //在UI线程执行
                System.Windows.Application.Current.Dispatcher.Invoke(RefreshPlot);
            }
            catch (Exception ex)
            {
                // Any failure stops polling. SelectedIndex 3 is the Stop entry of Frequencies, so
                // the view model then reports Stop.
                Logger.Error(ex);
                TimerInterval = -1;
                _dashboardViewModel.SelectedIndex = 3;
            }
            finally
            {
                System.Threading.Interlocked.Exchange(ref _polling, 0);
            }
        }

        #endregion

        #region Public Method

        /// <summary>
        /// Stops and disposes the timer, then closes _words, so the page cannot poll again
        /// afterwards.
        /// </summary>
        public void Close()
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }

            _words?.Close();
        }
        #endregion

        /// <summary>
        /// Maps the selection to a poll interval: index 0 gives Low (8000 ms), 1 Middle (4000 ms),
        /// 2 High (2000 ms) and 3 stops polling. Any other index falls back to Middle. The indexes
        /// follow the order of DashboardViewModel.Frequencies.
        /// </summary>
        private void FrequencyComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only events whose original source is a ComboBox are handled, and any other routed
            // selection change is ignored.
            if (e.OriginalSource is not ComboBox comboBox)
                return;

            switch (comboBox.SelectedIndex)
            {
                case 0:
                    TimerInterval = Low;
                    break;
                case 1:
                    TimerInterval = Middle;
                    break;
                case 2:
                    TimerInterval = High;
                    break;
                case 3:
                    TimerInterval = -1;
                    break;
                default:
                    TimerInterval = Middle;
                    break;
            }
        }
    }
}
