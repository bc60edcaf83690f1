// Stand-in for System.Windows.Forms.DataVisualization.Charting: Mono 6.8's copy is unfinished (ChartAreas.Add throws NotImplementedException), so this small control draws the pie itself, with only the members IxdaLin calls.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType
    {
        Pie
    }

    /// <summary>Colours for points without their own Color. None uses the same colours as BrightPastel here.</summary>
    public enum ChartColorPalette
    {
        None,
        BrightPastel
    }

    public class ChartArea
    {
        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.Empty;
    }

    public class Legend
    {
        public string Name { get; set; }
        public Color BackColor { get; set; } = Color.Empty;
        public Color ForeColor { get; set; } = Color.Black;
        public Font Font { get; set; } = new Font(FontFamily.GenericSansSerif, 8F);
        /// <summary>Stored only: the legend text is always drawn at Font's size.</summary>
        public bool IsTextAutoFit { get; set; } = true;
    }

    public class DataPoint
    {
        private Color color = Color.Empty;
        internal Series Owner;

        public string AxisLabel { get; set; } = "";
        public double[] YValues { get; set; } = new double[1];

        /// <summary>Slice colour; Color.Empty means a palette colour.</summary>
        public Color Color
        {
            get => color;
            set { color = value; Owner?.Changed(); }
        }
    }

    /// <summary>A list that tells its owner when it changes, so the chart repaints.</summary>
    public class ChartElementCollection<T> : Collection<T>
    {
        private readonly Action<T> added;
        private readonly Action changed;

        internal ChartElementCollection(Action<T> added, Action changed)
        {
            this.added = added;
            this.changed = changed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            added?.Invoke(item);
            changed?.Invoke();
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            added?.Invoke(item);
            changed?.Invoke();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            changed?.Invoke();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            changed?.Invoke();
        }
    }

    public class DataPointCollection : ChartElementCollection<DataPoint>
    {
        private readonly Series series;

        internal DataPointCollection(Series series) : base(p => p.Owner = series, series.Changed)
        {
            this.series = series;
        }

        /// <summary>
        /// Replaces the points with one point per x value: the x value becomes the AxisLabel, the i-th element of
        /// each y list becomes YValues[0], YValues[1], ...
        /// </summary>
        public void DataBindXY(IEnumerable xValue, params IEnumerable[] yValues)
        {
            if (xValue == null)
                throw new ArgumentNullException(nameof(xValue));
            if (yValues == null || yValues.Length == 0)
                throw new ArgumentException("At least one list of y values is needed.", nameof(yValues));
            var labels = new List<string>();
            foreach (object x in xValue)
                labels.Add(Convert.ToString(x, CultureInfo.CurrentCulture) ?? "");
            var ys = new List<double[]>();
            for (int i = 0; i < labels.Count; i++)
                ys.Add(new double[yValues.Length]);
            for (int j = 0; j < yValues.Length; j++)
            {
                int i = 0;
                foreach (object y in yValues[j])
                {
                    if (i >= labels.Count)
                        throw new ArgumentException("There are more y values than x values.", nameof(yValues));
                    ys[i++][j] = Convert.ToDouble(y, CultureInfo.InvariantCulture);
                }
                if (i != labels.Count)
                    throw new ArgumentException("There are fewer y values than x values.", nameof(yValues));
            }
            Items.Clear();
            for (int i = 0; i < labels.Count; i++)
            {
                var point = new DataPoint { AxisLabel = labels[i], YValues = ys[i], Owner = series };
                Items.Add(point);
            }
            series.Changed();
        }
    }

    public class Series
    {
        internal Chart Chart;

        public Series()
        {
            Points = new DataPointCollection(this);
        }

        public string Name { get; set; }
        public string ChartArea { get; set; }
        public string Legend { get; set; }
        /// <summary>
        /// The library's Series defaults ChartType to Column and its enum has many types; here only
        /// Pie exists, and OnPaint never reads ChartType.
        /// </summary>
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Pie;
        public DataPointCollection Points { get; }

        /// <summary>Custom properties: the program sets only "PieLabelStyle" = "Disabled", and no slice labels are drawn, so nothing is stored.</summary>
        public string this[string name]
        {
            // The value is dropped and there is no getter, whereas the library's indexer stores
            // the named custom property and returns it when read.
            set { }
        }

        internal void Changed()
        {
            Chart?.Changed();
        }
    }

    /// <summary>
    /// Draws the first series as a pie: slices proportional to YValues[0] (points with a value of 0 or less get no
    /// slice), starting at 12 o'clock and going clockwise, each in its point's Color or else a palette colour. The
    /// series' legend (if it names one of Legends) is drawn at the top right, one row per point (swatch and AxisLabel). The
    /// slices carry no labels.
    /// BackSecondaryColor and BorderlineColor are stored only (no gradient or border is drawn).
    /// </summary>
    public class Chart : Control, ISupportInitialize
    {
        private static readonly Color[] PaletteColors =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10),
            Color.FromArgb(5, 100, 146), Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105),
            Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221), Color.FromArgb(202, 107, 75),
            Color.FromArgb(0, 92, 219)
        };

        private bool initializing;

        public Chart()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            ChartAreas = new ChartElementCollection<ChartArea>(null, Changed);
            Legends = new ChartElementCollection<Legend>(null, Changed);
            Series = new ChartElementCollection<Series>(s => s.Chart = this, Changed);
            BackColor = Color.White;
        }

        public Color BackSecondaryColor { get; set; } = Color.Empty;
        public Color BorderlineColor { get; set; } = Color.Black;
        public ChartColorPalette Palette { get; set; } = ChartColorPalette.BrightPastel;

        /// <summary>
        /// Unlike the library's named collections, these three have no lookup by name and accept
        /// duplicate or empty names; the library rejects a duplicate name with an exception.
        /// </summary>
        public ChartElementCollection<ChartArea> ChartAreas { get; }
        public ChartElementCollection<Legend> Legends { get; }
        public ChartElementCollection<Series> Series { get; }

        public void BeginInit()
        {
            initializing = true;
        }

        public void EndInit()
        {
            initializing = false;
            Invalidate();
        }

        internal void Changed()
        {
            if (!initializing && IsHandleCreated)
                Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Series.Count == 0)
                return;
            Series series = Series[0];
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.TextRenderingHint = Drawing.Text.TextRenderingHint.AntiAlias;

            int margin = Math.Max(4, Math.Min(Width, Height) / 20);
            var plot = new Rectangle(margin, margin, Width - 2 * margin, Height - 2 * margin);

            Legend legend = FindLegend(series.Legend);
            if (legend != null && series.Points.Count > 0)
            {
                // The legend keeps a twelfth of the width free at its right.
                var legendBounds = Rectangle.FromLTRB(plot.X, plot.Y, Width - Math.Max(margin, Width / 12), plot.Bottom);
                plot.Width = DrawLegend(g, legend, series, legendBounds) - margin - plot.X;
            }

            ChartArea area = FindArea(series.ChartArea);
            if (area != null && area.BackColor.A > 0)
                using (var brush = new SolidBrush(area.BackColor))
                    g.FillRectangle(brush, plot);

            double total = 0;
            foreach (DataPoint p in series.Points)
                total += Math.Max(0, Value(p));
            int diameter = Math.Min(plot.Width, plot.Height);
            if (total <= 0 || diameter <= 0)
                return;
            var pie = new Rectangle(plot.X + (plot.Width - diameter) / 2, plot.Y + (plot.Height - diameter) / 2, diameter, diameter);

            double angle = -90;
            for (int i = 0; i < series.Points.Count; i++)
            {
                DataPoint p = series.Points[i];
                double value = Value(p);
                if (value <= 0)
                    continue;
                double sweep = value / total * 360.0;
                using (var brush = new SolidBrush(PointColor(p, i)))
                {
                    if (sweep >= 359.99)
                        g.FillEllipse(brush, pie);
                    else
                        g.FillPie(brush, pie, (float)angle, (float)sweep);
                }
                angle += sweep;
            }
        }

        /// <summary>Draws the legend against the top right of bounds and returns its left edge.</summary>
        private int DrawLegend(Graphics g, Legend legend, Series series, Rectangle bounds)
        {
            Font font = legend.Font ?? Font;
            int rowHeight = font.Height + 4;
            int swatch = Math.Max(6, font.Height * 2 / 3);
            int gap = swatch / 2;
            float textWidth = 0;
            foreach (DataPoint p in series.Points)
                textWidth = Math.Max(textWidth, g.MeasureString(p.AxisLabel ?? "", font).Width);
            int width = gap + swatch + gap + (int)Math.Ceiling(textWidth) + gap;
            var box = new Rectangle(bounds.Right - width, bounds.Y, width, rowHeight * series.Points.Count + gap);

            if (legend.BackColor.A > 0)
                using (var brush = new SolidBrush(legend.BackColor))
                    g.FillRectangle(brush, box);
            using (var text = new SolidBrush(legend.ForeColor))
            using (var format = new StringFormat { LineAlignment = StringAlignment.Center })
            {
                for (int i = 0; i < series.Points.Count; i++)
                {
                    DataPoint p = series.Points[i];
                    int y = box.Y + gap / 2 + i * rowHeight;
                    using (var brush = new SolidBrush(PointColor(p, i)))
                        g.FillRectangle(brush, box.X + gap, y + (rowHeight - swatch) / 2, swatch, swatch);
                    g.DrawString(p.AxisLabel ?? "", font, text,
                        new RectangleF(box.X + gap + swatch + gap, y, textWidth + gap, rowHeight), format);
                }
            }
            return box.X;
        }

        private Legend FindLegend(string name)
        {
            foreach (Legend legend in Legends)
                if (string.IsNullOrEmpty(name) || legend.Name == name)
                    return legend;
            return null;
        }

        private ChartArea FindArea(string name)
        {
            foreach (ChartArea area in ChartAreas)
                if (string.IsNullOrEmpty(name) || area.Name == name)
                    return area;
            return null;
        }

        private static double Value(DataPoint p)
        {
            return p.YValues != null && p.YValues.Length > 0 ? p.YValues[0] : 0;
        }

        private static Color PointColor(DataPoint p, int index)
        {
            return p.Color.IsEmpty ? PaletteColors[index % PaletteColors.Length] : p.Color;
        }
    }
}
