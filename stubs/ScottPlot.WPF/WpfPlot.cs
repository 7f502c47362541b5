// Plain stand-in for the ScottPlot.WPF 4 package (not served here), with only the members that
// the dashboard calls. WpfPlot is an empty WPF control: it keeps no series and draws nothing.
using System;
using System.Windows.Controls;

namespace ScottPlot
{
    public class WpfPlot : UserControl
    {
        public Plot Plot { get; } = new Plot();

        public Control.Configuration Configuration { get; } = new Control.Configuration();

        /// <summary>
        /// RightClicked is never raised and DefaultRightClickEvent does nothing here, while
        /// ScottPlot raises the event on a right click and its default handler opens the plot's
        /// context menu.
        /// </summary>
        public event EventHandler RightClicked;

        public void DefaultRightClickEvent(object sender, EventArgs e)
        {
        }

        public void Refresh(bool lowQuality = false)
        {
        }
    }

    public class Plot
    {
        public Axis XAxis { get; } = new Axis();

        public void Style(string style)
        {
        }

        public void AddScatter(double[] xs, double[] ys, string label = null)
        {
        }

        public void Legend(Alignment location)
        {
        }

        public void Title(string label)
        {
        }

        public void SetAxisLimitsX(double xMin, double xMax)
        {
        }

        public void SetAxisLimitsY(double yMin, double yMax)
        {
        }
    }

    public class Axis
    {
        public void TickLabelFormat(string format, bool dateTimeFormat)
        {
        }
    }

    public static class Style
    {
        public const string Light1 = "Light1";
    }

    public enum Alignment
    {
        UpperLeft,
    }
}

namespace ScottPlot.Control
{
    public class Configuration
    {
        public bool ScrollWheelZoom { get; set; }
        public bool LockVerticalAxis { get; set; }
        public QualityMode Quality { get; set; }
    }

    public enum QualityMode
    {
        Low,
    }
}
