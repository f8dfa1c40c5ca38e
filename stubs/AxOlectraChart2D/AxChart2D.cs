// Stand-in for the ActiveX 2D chart control that Form1 draws through (AxOlectraChart2D.AxChart2D).
// The real control and its COM wrapper cannot be had here. This plain Windows Forms control holds only
// the members that Form1 calls, and paints what it holds: the header, the y axis title, the axes, and
// each series as a line through its points. A y of 1e308 marks a hole, which breaks the line.
// Collections count from 1: Axes[1] is the x axis, Axes[2] the y axis, ChartGroups[1] the first group.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AxOlectraChart2D
{
	public class AxChart2D : Control, ISupportInitialize
	{
		public const double Hole = 1e308;

		public AxChart2D()
		{
			Header = new Header(this);
			ChartArea = new ChartArea(this);
			ChartGroups = new OneBased<ChartGroup>(new ChartGroup(this));
			BackColor = Color.White;
			DoubleBuffered = true;
			ResizeRedraw = true;
		}

		public AxHost.State OcxState { get; set; }
		public Header Header { get; private set; }
		public ChartArea ChartArea { get; private set; }
		public OneBased<ChartGroup> ChartGroups { get; private set; }

		// Raised by the real control after the user edits the chart; nothing is edited here.
		public event EventHandler ModifyEnd;

		public void BeginInit() { }
		public void EndInit() { }

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Axis xAxis = ChartArea.Axes[1], yAxis = ChartArea.Axes[2];
			Rectangle plot = new Rectangle(60, 50, Width - 90, Height - 90);
			StringFormat centre = new StringFormat();
			centre.Alignment = StringAlignment.Center;
			g.DrawString(Header.Text.Text, Font, Brushes.Black, new RectangleF(0, 8, Width, 20), centre);
			g.DrawString(yAxis.Title.Text, Font, Brushes.Black, 8, 28);
			g.DrawLine(Pens.Black, plot.Left, plot.Top, plot.Left, plot.Bottom);
			g.DrawLine(Pens.Black, plot.Left, plot.Bottom, plot.Right, plot.Bottom);

			ChartData data = ChartGroups[1].Data;
			double yMin = double.MaxValue, yMax = double.MinValue;
			for (int s = 1; s <= data.NumSeries; s++)
			{
				for (int p = 1; p <= data.get_NumPoints(s); p++)
				{
					double y = data.get_y(s, p);
					if (y != Hole)
					{
						yMin = Math.Min(yMin, y);
						yMax = Math.Max(yMax, y);
					}
				}
			}
			double xMin = xAxis.DataMin._Value, xMax = xAxis.DataMax._Value;
			g.DrawString(xMin.ToString(), Font, Brushes.Black, plot.Left, plot.Bottom + 4);
			g.DrawString(xMax.ToString(), Font, Brushes.Black, plot.Right - 20, plot.Bottom + 4);
			if (yMin > yMax)
			{
				return;
			}
			g.DrawString(yMin.ToString(), Font, Brushes.Black, 8, plot.Bottom - 8);
			g.DrawString(yMax.ToString(), Font, Brushes.Black, 8, plot.Top - 8);
			double xSpan = xMax > xMin ? xMax - xMin : 1, ySpan = yMax > yMin ? yMax - yMin : 1;
			for (int s = 1; s <= data.NumSeries; s++)
			{
				// A hole, or the end of the points (p = n + 1), ends one piece of the line.
				List<PointF> line = new List<PointF>();
				int n = data.get_NumPoints(s);
				for (int p = 1; p <= n + 1; p++)
				{
					if (p <= n && data.get_y(s, p) != Hole)
					{
						line.Add(new PointF(plot.Left + (float)((data.get_x(s, p) - xMin) / xSpan * plot.Width),
							plot.Bottom - (float)((data.get_y(s, p) - yMin) / ySpan * plot.Height)));
						continue;
					}
					if (line.Count > 1)
					{
						g.DrawLines(Pens.Blue, line.ToArray());
					}
					else if (line.Count == 1)
					{
						g.FillEllipse(Brushes.Blue, line[0].X - 2, line[0].Y - 2, 4, 4);
					}
					line.Clear();
				}
			}
		}
	}

	public class OneBased<T>
	{
		private readonly T[] items;
		internal OneBased(params T[] items) { this.items = items; }
		public T this[int n] { get { return items[n - 1]; } }
	}

	public class Title
	{
		private readonly Control owner;
		private string text;
		internal Title(Control owner) { this.owner = owner; }
		public string Text { get { return text; } set { text = value; owner.Invalidate(); } }
	}

	public class Header
	{
		internal Header(Control owner) { Text = new Title(owner); }
		public Title Text { get; private set; }
	}

	public class Value
	{
		private readonly Control owner;
		private double value;
		internal Value(Control owner) { this.owner = owner; }
		public double _Value { get { return value; } set { this.value = value; owner.Invalidate(); } }
	}

	public class Axis
	{
		internal Axis(Control owner)
		{
			Title = new Title(owner);
			DataMin = new Value(owner);
			DataMax = new Value(owner);
		}
		public Title Title { get; private set; }
		public Value DataMin { get; private set; }
		public Value DataMax { get; private set; }
	}

	public class ChartArea
	{
		internal ChartArea(Control owner) { Axes = new OneBased<Axis>(new Axis(owner), new Axis(owner)); }
		public OneBased<Axis> Axes { get; private set; }
	}

	public class ChartGroup
	{
		internal ChartGroup(Control owner) { Data = new ChartData(owner); }
		public ChartData Data { get; private set; }
	}

	// Series and points count from 1; each point is { x, y }. The chart starts with one empty series.
	public class ChartData
	{
		private readonly Control owner;
		private readonly List<List<double[]>> series = new List<List<double[]>>();
		internal ChartData(Control owner)
		{
			this.owner = owner;
			NumSeries = 1;
		}

		public int NumSeries
		{
			get { return series.Count; }
			set
			{
				while (series.Count > value)
				{
					series.RemoveAt(series.Count - 1);
				}
				while (series.Count < value)
				{
					series.Add(new List<double[]>());
				}
				owner.Invalidate();
			}
		}

		public int get_NumPoints(int s) { return series[s - 1].Count; }

		// Points added here start as holes.
		public void set_NumPoints(int s, int count)
		{
			List<double[]> points = series[s - 1];
			if (points.Count > count)
			{
				points.RemoveRange(count, points.Count - count);
			}
			while (points.Count < count)
			{
				points.Add(new double[] { 0, AxChart2D.Hole });
			}
			owner.Invalidate();
		}

		public double get_x(int s, int p) { return series[s - 1][p - 1][0]; }
		public void set_x(int s, int p, double x) { series[s - 1][p - 1][0] = x; owner.Invalidate(); }
		public double get_y(int s, int p) { return series[s - 1][p - 1][1]; }
		public void set_y(int s, int p, double y) { series[s - 1][p - 1][1] = y; owner.Invalidate(); }
	}
}
