// Stand-in for SciChart's series and series view models (SciChart.Charting.Visuals.RenderableSeries,
// SciChart.Charting.Model.ChartSeries).
using System.ComponentModel;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        string YAxisId { get; }

        IDataSeries DataSeries { get; }

        bool IsVisible { get; }
    }
}

namespace SciChart.Charting.Model.ChartSeries
{
    public interface IRenderableSeriesViewModel : INotifyPropertyChanged
    {
        IDataSeries DataSeries { get; set; }

        bool IsVisible { get; set; }
    }

    public class LineRenderableSeriesViewModel : IRenderableSeriesViewModel
    {
        private IDataSeries _dataSeries;
        private bool _isVisible = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public IDataSeries DataSeries
        {
            get => _dataSeries;
            set { _dataSeries = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataSeries))); }
        }

        public bool IsVisible
        {
            get => _isVisible;
            set { _isVisible = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible))); }
        }

        /// <summary>
        /// These three only store their values and raise no PropertyChanged, unlike DataSeries and
        /// IsVisible here, and nothing draws with them.
        /// </summary>
        public int StrokeThickness { get; set; }

        public Color Stroke { get; set; }

        public bool AntiAliasing { get; set; }
    }
}
