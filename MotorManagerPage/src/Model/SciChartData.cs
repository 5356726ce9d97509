using SciChart.Charting.Model.DataSeries;
using System.Collections.Generic;

namespace MotorManagerPage.Model
{
    /// <summary>
    /// The data of one chart: its number (1 to 8) and one series per line.
    /// </summary>
    public class SciChartData
    {
        public SciChartData(int chartNumber, int lineCount)
        {
            ChartNumber = chartNumber;
            for (int i = 0; i < lineCount; i++)
            {
                listData.Add(new XyDataSeries<double, double>());
            }
        }

        public int ChartNumber { get; }

        public List<XyDataSeries<double, double>> listData { get; } = new List<XyDataSeries<double, double>>();
    }
}
