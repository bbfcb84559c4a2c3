using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace RenvaZo
{
    #region DrawCurve Class
    /// <summary>
    /// 画曲线：网格、坐标轴、曲线以及各坐标轴的最小值与最大值
    /// </summary>
    public class DrawCurve : FrameworkElement
    {
        // The plot spans this share of the width from the left edge and of the height up from the
        // bottom. grid_Curve_MouseMove uses the same 0.9 to turn a mouse position back into an input.
        private const double PLOT_SCALE = 0.9;
        private const int GRID_STEPS = 10;

        private Pen m_SolidPen = new Pen(Brushes.Black, 1);
        private Pen m_DashPen = new Pen(Brushes.Gray, 1);
        private Pen m_AxisPen = new Pen(Brushes.Black, 1);
        private Brush m_TextBrush = null;

        #region properties
        public string XUnitStr { get; set; }
        public string YUnitStr { get; set; }

        public double XMax { get; set; }
        public double XMin { get; set; }
        public double YMax { get; set; }
        public double YMin { get; set; }

        public PointCollection Points { get; set; }
        #endregion

        #region pens
        public void SetSolidPen(Brush brush, double thickness)
        {
            m_SolidPen = new Pen(brush, thickness);
        }

        public void SetDashPen(Brush brush, double thickness)
        {
            m_DashPen = new Pen(brush, thickness);
            m_DashPen.DashStyle = DashStyles.Dash;
        }

        public void SetAxisPen(Brush brush, double thickness)
        {
            m_AxisPen = new Pen(brush, thickness);
        }

        /// <summary>
        /// Only the brush is used for the labels. Without a text pen the labels take the axis brush.
        /// </summary>
        public void SetTextPen(Brush brush, double thickness)
        {
            m_TextBrush = brush;
        }
        #endregion

        #region render
        protected override void OnRender(DrawingContext dc)
        {
            double width = ActualWidth * PLOT_SCALE;
            double height = ActualHeight * PLOT_SCALE;
            double bottom = ActualHeight;

            // 网格
            for (int i = 1; i <= GRID_STEPS; i++)
            {
                double x = width * i / GRID_STEPS;
                double y = bottom - height * i / GRID_STEPS;
                dc.DrawLine(m_DashPen, new Point(x, bottom), new Point(x, bottom - height));
                dc.DrawLine(m_DashPen, new Point(0, y), new Point(width, y));
            }

            // 坐标轴
            dc.DrawLine(m_AxisPen, new Point(0, bottom), new Point(width, bottom));
            dc.DrawLine(m_AxisPen, new Point(0, bottom), new Point(0, bottom - height));

            // 曲线
            if (Points != null && Points.Count > 0)
            {
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    ctx.BeginFigure(ToScreen(Points[0], width, height, bottom), false, false);
                    for (int i = 1; i < Points.Count; i++)
                    {
                        ctx.LineTo(ToScreen(Points[i], width, height, bottom), true, false);
                    }
                }
                dc.DrawGeometry(null, m_SolidPen, geometry);
            }

            // 坐标轴的最小值与最大值
            Brush textBrush = m_TextBrush ?? m_AxisPen.Brush;
            FormattedText xMin = Label(XMin, XUnitStr, textBrush);
            FormattedText xMax = Label(XMax, XUnitStr, textBrush);
            FormattedText yMin = Label(YMin, YUnitStr, textBrush);
            FormattedText yMax = Label(YMax, YUnitStr, textBrush);

            dc.DrawText(xMin, new Point(2, bottom - xMin.Height));
            dc.DrawText(xMax, new Point(width + 2, bottom - xMax.Height));
            dc.DrawText(yMin, new Point(2, bottom - xMin.Height - yMin.Height));
            dc.DrawText(yMax, new Point(2, bottom - height - yMax.Height));
        }

        /// <summary>
        /// X = XMin maps to the left edge and X = XMax to 90 % of the width; Y = YMin maps to the
        /// bottom and Y = YMax to 90 % of the height. A zero range draws flat at the axis.
        /// </summary>
        private Point ToScreen(Point p, double width, double height, double bottom)
        {
            double xRange = XMax - XMin;
            double yRange = YMax - YMin;
            double x = (xRange == 0) ? 0 : (p.X - XMin) / xRange * width;
            double y = (yRange == 0) ? 0 : (p.Y - YMin) / yRange * height;

            return new Point(x, bottom - y);
        }

        private FormattedText Label(double value, string unit, Brush brush)
        {
            return new FormattedText(value.ToString("0.##") + unit, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 11, brush, VisualTreeHelper.GetDpi(this).PixelsPerDip);
        }
        #endregion
    }
    #endregion
}
