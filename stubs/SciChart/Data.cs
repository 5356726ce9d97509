// Stand-in for SciChart's ranges and data series (SciChart.Data.Model, SciChart.Charting.Model.DataSeries).
using System;
using System.Collections;
using System.Collections.Generic;

namespace SciChart.Data.Model
{
    public interface IRange
    {
        IComparable Min { get; }

        IComparable Max { get; }
    }

    public class DoubleRange : IRange
    {
        public DoubleRange(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }

        public double Max { get; }

        IComparable IRange.Min => Min;

        IComparable IRange.Max => Max;

        /// <summary>
        /// Two ranges are equal when their bounds are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is DoubleRange other && Min.Equals(other.Min) && Max.Equals(other.Max);
        }

        public override int GetHashCode()
        {
            return Min.GetHashCode() * 31 + Max.GetHashCode();
        }
    }
}

namespace SciChart.Charting.Model.DataSeries
{
    public interface IDataSeries
    {
    }

    public interface IXyDataSeries : IDataSeries
    {
        int Count { get; }

        IList XValues { get; }

        IList YValues { get; }
    }

    /// <summary>
    /// Stores its points in the order they are appended.
    /// </summary>
    public class XyDataSeries<TX, TY> : IXyDataSeries
    {
        private readonly List<TX> _xValues = new List<TX>();
        private readonly List<TY> _yValues = new List<TY>();

        public int Count => _xValues.Count;

        public IList XValues => _xValues;

        public IList YValues => _yValues;

        public void Append(TX x, TY y)
        {
            _xValues.Add(x);
            _yValues.Add(y);
        }

        /// <summary>
        /// Removes every point; there is no drawing to refresh, so the flag changes nothing.
        /// </summary>
        public void Clear(bool redraw)
        {
            _xValues.Clear();
            _yValues.Clear();
        }
    }
}
