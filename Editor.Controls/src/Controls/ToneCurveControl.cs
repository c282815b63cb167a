/*
 * Edits and draws per-channel tone curves on a 0–255 grid. ToneCurve fits a natural cubic spline
 * through control points sorted by X and evaluates it. ToneCurveControl keeps four point lists
 * (master, red, green, blue) as dependency properties, plus one working collection, _points, that
 * mirrors the selected channel. Mouse handlers on the template part PART_GraphElement pick, insert
 * and drag points in _points, then copy the list back to the selected channel's property and
 * rebuild that channel's Geometry. The _initColor flag stops that write-back from reloading
 * _points in the middle of a drag, and Input/Output report the grid coordinates under the cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.Metrics;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Markup;

namespace Calretec.Controls
{
    /// <summary>
    /// Natural cubic spline through a fixed set of points; the constructor solves the second
    /// derivatives once and Eval reuses them for every lookup.
    /// </summary>
    public class ToneCurve
    {
        /// <summary>
        /// Control points in the order given. Eval and the solver assume X strictly ascends, since
        /// equal X values divide by zero and give infinite or NaN results.
        /// </summary>
        public Point[] _points;
        /// <summary>
        /// Second derivative of the spline at each point, at the same index as _points; the first
        /// and last are always 0.
        /// </summary>
        public double[] _sd;
        public ToneCurve(IEnumerable<Point> points)
        {
            // ToArray copies the sequence, so later changes to the caller's collection do not
            // affect this curve. At least one point is needed, or the solver's first matrix write
            // is out of range.
            _points = points.ToArray();
            _sd = ComputeSecondDerivatives(_points);
        }
        /// <summary>
        /// Solves the tridiagonal system for the second derivatives by clearing the sub-diagonal
        /// going down and the super-diagonal going up, which leaves a diagonal system.
        /// </summary>
        double[] ComputeSecondDerivatives(Point[] points)
        {
            int count = points.Length;
            // Each row stores only its three band coefficients: column 0 is the sub-diagonal, 1
            // the diagonal and 2 the super-diagonal; rhs is the right-hand side.
            var matrix = new double[count, 3];
            var rhs = new double[count];
            // The first and last rows read 1·M = 0 with rhs left at 0, fixing zero curvature at
            // both ends (the natural spline condition).
            matrix[0, 1] = 1;
            for (int i = 1; i < count - 1; i++)
            {
                matrix[i, 0] = (points[i].X - points[i - 1].X) / 6;
                matrix[i, 1] = (points[i + 1].X - points[i - 1].X) / 3;
                matrix[i, 2] = (points[i + 1].X - points[i].X) / 6;
                // The right-hand side is the slope of the next segment minus the slope of the
                // previous one. For (0,0),(100,50),(200,200) the middle row gets 1.5 − 0.5 = 1,
                // with coefficients 100/6, 200/3 and 100/6.
                rhs[i] = (points[i + 1].Y - points[i].Y) / (points[i + 1].X - points[i].X)
                    - (points[i].Y - points[i - 1].Y) / (points[i].X - points[i - 1].X);
            }
            matrix[count - 1, 1] = 1;

            // Forward elimination of the sub-diagonal.
            for (int i = 1; i < count; i++)
            {
                // The row above is already reduced, so subtracting factor times it zeroes this
                // row's sub-diagonal, and the row above's super-diagonal feeds into this diagonal.
                // In the three-point example row 1 keeps 200/3, because row 0 has no
                // super-diagonal.
                var factor = matrix[i, 0] / matrix[i - 1, 1];
                matrix[i, 1] -= factor * matrix[i - 1, 2];
                matrix[i, 0] = 0;
                rhs[i] -= factor * rhs[i - 1];
            }

            // Backward elimination of the super-diagonal.
            for (int i = count - 2; i >= 0; i--)
            {
                // Column 0 of the row below is already 0, so only the right-hand side changes here
                // and the diagonal keeps its forward-pass value.
                var factor = matrix[i, 2] / matrix[i + 1, 1];
                matrix[i, 1] -= factor * matrix[i + 1, 0];
                matrix[i, 2] = 0;
                rhs[i] -= factor * rhs[i + 1];
            }

            var result = new double[count];
            for (int i = 0; i < count; i++)
            {
                // The system is now diagonal, so each value is rhs over the diagonal. In the
                // example M1 = 1 / (200/3) = 0.015 and M0 = M2 = 0.
                result[i] = rhs[i] / matrix[i, 1];
            }
            return result;
        }
        /// <summary>
        /// Returns the spline's Y at x, holding the first or last Y flat beyond the end points.
        /// </summary>
        public double Eval(double x)
        {
            var n = _points.Length - 1;
            if (x <= _points[0].X)
            {
                return _points[0].Y;
            }

            if (x >= _points[n].X)
            {
                return _points[n].Y;
            }

            var m = 0;
            // Advances m until x falls in (X[m], X[m+1]]. The end checks above keep m+1 inside the
            // array when X ascends, and an x equal to a point's X lands on the segment ending at
            // that point.
            for (; m < _points.Length && x > _points[m + 1].X; m++)
            {
            }
            var j = m + 1;

            if (_points.Length <= m || _points.Length <= j)
            {
                throw new Exception("index out of range:" + m.ToString() + "   " + j.ToString());
            }

            var p1 = _points[m];
            var p2 = _points[j];
            // t is the fraction of the way from p1 to p2, and a and b are the linear weights of
            // the two ends.
            var t = (x - p1.X) / (p2.X - p1.X);
            var a = 1.0 - t;
            var b = t;
            var h = p2.X - p1.X;
            // Linear interpolation plus a cubic correction from the end second derivatives. In the
            // three-point example with x = 50, t = 0.5: 0.5·0 + 0.5·50 + 100²/6·(−0.375·0 −
            // 0.375·0.015) = 25 − 9.375 = 15.625. With only (0,0),(255,255) both derivatives are 0
            // and the curve is the identity line.
            return a * p1.Y + b * p2.Y + (h * h) / 6 * (((a * a * a) - a) * _sd[m] + ((b * b * b) - b) * _sd[j]);
        }
    }
    /// <summary>
    /// Lookless control: the template must supply an element named PART_GraphElement for mouse
    /// editing, and points and geometries use 0–255 on both axes.
    /// </summary>
    public class ToneCurveControl : Control
    {
        public static readonly DependencyProperty IsMouseOverPointProperty;
        public static readonly DependencyProperty IsMouseOverGraphProperty;
        public static readonly DependencyProperty MasterGeometryProperty, RedGeometryProperty, GreenGeometryProperty, BlueGeometryProperty;
        public static readonly DependencyProperty InputProperty, OutputProperty;
        public static readonly DependencyProperty SelectedChannelProperty;
        /// <summary>
        /// Control points of each channel. A coerce callback replaces a null or empty list with the
        /// identity pair (0,0),(255,255), and a change callback rebuilds that channel's Geometry.
        /// </summary>
        public static readonly DependencyProperty MasterPointsProperty, RedPointsProperty, GreenPointsProperty, BluePointsProperty;

        static ToneCurveControl()
        {
            IsMouseOverPointProperty = DependencyProperty.Register(
                "IsMouseOverPoint", typeof(bool), typeof(ToneCurveControl),
                new PropertyMetadata(false)
            );
            IsMouseOverGraphProperty = DependencyProperty.Register(
                "IsMouseOverGraph", typeof(bool), typeof(ToneCurveControl),
                new PropertyMetadata(false)
            );

            MasterGeometryProperty = DependencyProperty.Register(
                "MasterGeometry", typeof(Geometry), typeof(ToneCurveControl),
                new PropertyMetadata(null)
            );
            RedGeometryProperty = DependencyProperty.Register(
                "RedGeometry", typeof(Geometry), typeof(ToneCurveControl),
                new PropertyMetadata(null)
            );
            GreenGeometryProperty = DependencyProperty.Register(
                "GreenGeometry", typeof(Geometry), typeof(ToneCurveControl),
                new PropertyMetadata(null)
            );
            BlueGeometryProperty = DependencyProperty.Register(
                "BlueGeometry", typeof(Geometry), typeof(ToneCurveControl),
                new PropertyMetadata(null)
            );

            InputProperty = DependencyProperty.Register(
                "Input", typeof(int), typeof(ToneCurveControl),
                new PropertyMetadata(0, OnInputChanged)
            );
            OutputProperty = DependencyProperty.Register(
                "Output", typeof(int), typeof(ToneCurveControl),
                new PropertyMetadata(0, OnOutputChanged)
            );
            SelectedChannelProperty = DependencyProperty.Register(
              "SelectedChannel", typeof(ToneCurveControlChannel), typeof(ToneCurveControl),
              new PropertyMetadata(ToneCurveControlChannel.Master, OnSelectedChannelChanged)
            );
            MasterPointsProperty = DependencyProperty.Register(
                "MasterPoints", typeof(List<Point>), typeof(ToneCurveControl),
                new PropertyMetadata(null, OnMasterPointsChanged, OnCoerceValue)
            );
            RedPointsProperty = DependencyProperty.Register(
                "RedPoints", typeof(List<Point>), typeof(ToneCurveControl),
                new PropertyMetadata(null, OnRedPointsChanged, OnCoerceValue)
            );
            GreenPointsProperty = DependencyProperty.Register(
                "GreenPoints", typeof(List<Point>), typeof(ToneCurveControl),
                new PropertyMetadata(null, OnGreenPointsChanged, OnCoerceValue)
            );
            BluePointsProperty = DependencyProperty.Register(
                "BluePoints", typeof(List<Point>), typeof(ToneCurveControl),
                new PropertyMetadata(null, OnBluePointsChanged, OnCoerceValue)
            );

            // Lets a theme style keyed on this type supply the template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToneCurveControl), new FrameworkPropertyMetadata(typeof(ToneCurveControl)));
        }

        /// <summary>
        /// Template part that receives mouse input; its ActualWidth and ActualHeight scale pixels
        /// to the 0–255 grid.
        /// </summary>
        private FrameworkElement _element;
        /// <summary>
        /// Index in _points of the point being dragged, or -1 when no drag is in progress.
        /// </summary>
        private int _activePointIndex = -1;
        /// <summary>
        /// _startPointGraph is the button-down position in element pixels, _currentPointGraph is
        /// the dragged point's grid value at button-down, and _moveOld is the last position of a
        /// point removed mid-drag.
        /// </summary>
        private Point _startPointGraph, _currentPointGraph, _moveOld;
        /// <summary>
        /// True while the dragged interior point has left the gap between its neighbours and is out
        /// of _points.
        /// </summary>
        private bool _restorePoint;
        /// <summary>
        /// Working copy of the selected channel's points; the mouse handlers edit it and LoadPoints
        /// replaces it.
        /// </summary>
        private ObservableCollection<Point> _points = new ObservableCollection<Point>();
        /// <summary>
        /// Set while the drag code writes a channel property, so that channel's change callback
        /// skips LoadPoints and does not clear _points during the drag.
        /// </summary>
        private bool _initColor;

        public ToneCurveControl() : base()
        {
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooks the previous part first, so a re-applied template neither leaves handlers on
            // an old element nor attaches them twice.
            if (_element != null)
            {
                _element.MouseEnter -= OnElementMouseEnter;
                _element.MouseLeave -= OnElementMouseLeave;
                _element.MouseLeftButtonDown -= OnElementMouseLeftButtonDown;
                _element.MouseMove -= OnElementMouseMove;
                _element.PreviewMouseLeftButtonUp -= OnElementMouseLeftButtonUp;
            }

            // Without this part the control still shows but ignores the mouse.
            _element = GetTemplateChild("PART_GraphElement") as FrameworkElement;
            if (_element == null)
            {
                return;
            }

            _element.MouseEnter += OnElementMouseEnter;
            _element.MouseLeave += OnElementMouseLeave;
            _element.MouseLeftButtonDown += OnElementMouseLeftButtonDown;
            _element.MouseMove += OnElementMouseMove;
            _element.PreviewMouseLeftButtonUp += OnElementMouseLeftButtonUp;
        }

        public bool IsMouseOverPoint
        {
            get { return (bool)GetValue(IsMouseOverPointProperty); }
            set { SetValue(IsMouseOverPointProperty, value); }
        }
        public bool IsMouseOverGraph
        {
            get { return (bool)GetValue(IsMouseOverGraphProperty); }
            set { SetValue(IsMouseOverGraphProperty, value); }
        }

        private void OnElementMouseLeave(object sender, MouseEventArgs e)
        {
            IsMouseOverPoint = false;
            IsMouseOverGraph = false;
        }

        private void OnElementMouseEnter(object sender, MouseEventArgs e)
        {
            IsMouseOverGraph = true;
        }
        /// <summary>
        /// Returns the index of the point nearest in X within 5 pixels, or -1. For a 510-pixel-wide
        /// element the tolerance is 5·255/510 = 2.5 grid units, so a point at X 100 matches rounded
        /// clicks from 98 to 102.
        /// </summary>
        private int FindActivePointIndex(Point point)
        {
            var w = 5 * (255.0 / _element.ActualWidth);
            var min = -1;
            var dist = w;
            for (int ii = 0; ii < _points.Count; ii++)
            {
                var p = _points[ii];
                var dX = p.X - point.X;
                // Only horizontal distance counts, and the root of a square is just |dX|, so a
                // click anywhere in the column above or below a point picks it.
                var d = Math.Sqrt(dX * dX);
                if (d < dist)
                {
                    min = ii;
                    dist = d;
                    // Updated on each closer hit, so after the loop Input/Output show the chosen
                    // point. GetOutput at a point's own X returns that point's Y, truncated by the
                    // cast.
                    Input = (int)Math.Round(p.X);
                    Output = (int)GetOutput(p.X);
                }
            }
            return min;
        }

        private void OnElementMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing until all four channel lists are set; the move and release handlers
            // check the same condition.
            if (MasterPoints == null || RedPoints == null || GreenPoints == null || BluePoints == null)
            {
                return;
            }
            // Each press starts with the dragged point inside _points.
            _restorePoint = false;

            var position = e.GetPosition(_element);
            _startPointGraph = position;
            // Maps element pixels to the 0–255 grid by scaling each axis. Y is scaled without
            // flipping, so grid Y grows in the same direction as pixel Y.
            position.X = (int)(Math.Round(position.X * 255.0 / _element.ActualWidth));
            position.Y = (int)(Math.Round(position.Y * 255.0 / _element.ActualHeight));

            _activePointIndex = FindActivePointIndex(position);
            IsMouseOverPoint = false;
            if (_activePointIndex != -1)
            {
                // An existing point was hit. Capture keeps moves and the release reaching the
                // element outside its bounds, and the cursor is hidden for the drag.
                _currentPointGraph = _points[_activePointIndex];
                _element.CaptureMouse();
                this.Cursor = System.Windows.Input.Cursors.None;
                IsMouseOverPoint = true;
            }
            else
            {
                // No point was hit, so the click is clamped to the grid and a new point is added
                // on the curve at the click's X. The click's Y is not used, so the curve keeps its
                // shape until the point is dragged.
                var input = (int)Math.Max(0, Math.Min(255, position.X));
                var output = (int)Math.Max(0, Math.Min(255, position.Y));
                position.X = input;
                position.Y = output;
                Input = (int)Math.Round(position.X);
                Output = (int)GetOutput(Input);
                // Inserts where X lies strictly between two neighbours, which keeps X ascending.
                // If X equals an existing point's X or lies outside the first and last X, nothing
                // is inserted and no drag starts.
                for (int ii = 1; ii < _points.Count; ii++)
                {
                    double p = Input;
                    var prev = _points[ii - 1];
                    if (p > prev.X)
                    {
                        var next = _points[ii];
                        if (p < next.X)
                        {
                            _activePointIndex = ii;
                            _currentPointGraph = new Point(Input, Output);
                            _points.Insert(ii, _currentPointGraph);
                            _element.CaptureMouse();
                            this.Cursor = System.Windows.Input.Cursors.None;
                            IsMouseOverPoint = true;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds a fresh spline from _points on each call, so the result always reflects the
        /// latest edits, at the cost of solving the system again.
        /// </summary>
        public double GetOutput(double input)
        {
            return new ToneCurve(_points).Eval(input);
        }

        /// <summary>
        /// During a drag this moves the active point and writes the result to the selected channel;
        /// otherwise it reports the hovered point or the curve value under the cursor.
        /// </summary>
        private void OnElementMouseMove(object sender, MouseEventArgs e)
        {
            if (MasterPoints == null || RedPoints == null || GreenPoints == null || BluePoints == null)
            {
                return;
            }

            var position = e.GetPosition(_element);
            int activePointIndex;
            Point startPointGraph = _startPointGraph;
            // Vertical movement since button-down, in grid units. Adding it to the point's
            // starting Y makes the drag relative, so the point does not jump to the cursor's Y,
            // while X follows the cursor directly.
            var offsetY = (position - startPointGraph).Y * 255 / _element.ActualHeight;
            position.X = (int)(Math.Round(position.X * 255.0 / _element.ActualWidth));
            position.Y = (int)(Math.Round(position.Y * 255.0 / _element.ActualHeight));

            position.Y = (int)Math.Round(_currentPointGraph.Y + offsetY);
            position.X = Math.Max(0, Math.Min(255, position.X));
            position.Y = Math.Max(0, Math.Min(255, position.Y));
            if (_activePointIndex != -1)
            {
                Input = (int)Math.Round(position.X);
                Output = (int)Math.Round(position.Y);

                IsMouseOverPoint = true;
                if (_restorePoint == false)
                {
                    // End points can move only to one unit short of their neighbour, so they are
                    // never removed; for example, with a neighbour at X 64 the first point's X
                    // stops at 63.
                    var first = _activePointIndex == 0;
                    var last = _activePointIndex == _points.Count - 1;
                    if (first)
                    {
                        position.X = Math.Min(position.X, _points[1].X - 1);
                        _points[_activePointIndex] = position;
                    }
                    else if (last)
                    {
                        position.X = Math.Max(position.X, _points[_points.Count - 2].X + 1);
                        _points[_activePointIndex] = position;
                    }
                    else
                    {
                        // An interior point moves only while it stays strictly between its
                        // neighbours. Crossing either one takes it out of _points and keeps its
                        // position in _moveOld.
                        if ((position.X > _points[_activePointIndex - 1].X) && (position.X < _points[_activePointIndex + 1].X))
                        {
                            _points[_activePointIndex] = position;
                        }
                        else
                        {
                            _points.RemoveAt(_activePointIndex);
                            _moveOld = position;
                            _restorePoint = true;
                        }
                    }
                }
                else
                {
                    // After the removal, _activePointIndex names the former right neighbour, so
                    // this tests whether the cursor is back in the original gap. If it is, the
                    // point is reinserted at the cursor position; otherwise it stays out and only
                    // _moveOld follows the cursor.
                    if ((position.X > _points[_activePointIndex - 1].X) && (position.X < _points[_activePointIndex].X))
                    {
                        _points.Insert(_activePointIndex, _moveOld);
                        _points[_activePointIndex] = position;
                        _restorePoint = false;
                    }
                    else
                    {
                        _moveOld = position;
                    }
                }
                // A new List is assigned each time, so the property sees a different reference and
                // raises its change notification, and _initColor keeps that callback from
                // reloading _points.
                _initColor = true;
                switch (SelectedChannel)
                {
                    case ToneCurveControlChannel.Red:
                        RedPoints = new List<Point>(_points);
                        RedGeometry = GetGraphGeometry(RedPoints);
                        break;
                    case ToneCurveControlChannel.Green:
                        GreenPoints = new List<Point>(_points);
                        GreenGeometry = GetGraphGeometry(GreenPoints);
                        break;
                    case ToneCurveControlChannel.Blue:
                        BluePoints = new List<Point>(_points);
                        BlueGeometry = GetGraphGeometry(BluePoints);
                        break;
                    default:
                        MasterPoints = new List<Point>(_points);
                        MasterGeometry = GetGraphGeometry(MasterPoints);
                        break;
                }
                _initColor = false;

            }
            else
            {
                // Not dragging: shows the hovered point's exact coordinates, or the curve's value
                // at the cursor X.
                activePointIndex = FindActivePointIndex(position);
                IsMouseOverPoint = (activePointIndex != -1);
                double x;
                if (activePointIndex == -1)
                {
                    x = position.X;
                }
                else
                {
                    x = _points[activePointIndex].X;
                }
                Input = (int)Math.Round(x);
                double y;
                if (activePointIndex == -1)
                {
                    y = GetOutput(position.X);
                }
                else
                {
                    y = _points[activePointIndex].Y;
                }
                Output = (int)Math.Round(y);
            }
        }

        /// <summary>
        /// Ends the drag. Button-down resets _restorePoint, so a point still out of _points at
        /// release stays removed, and the channel list already written during the move keeps that
        /// removal.
        /// </summary>
        private void OnElementMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (MasterPoints == null || RedPoints == null || GreenPoints == null || BluePoints == null)
            {
                return;
            }
            if (_activePointIndex == -1)
            {
                return;
            }
            _activePointIndex = -1;
            _element.ReleaseMouseCapture();
            this.Cursor = null;
        }

        public Geometry MasterGeometry
        {
            get { return (Geometry)GetValue(MasterGeometryProperty); }
            set { SetValue(MasterGeometryProperty, value); }
        }
        public Geometry RedGeometry
        {
            get { return (Geometry)GetValue(RedGeometryProperty); }
            set { SetValue(RedGeometryProperty, value); }
        }
        public Geometry GreenGeometry
        {
            get { return (Geometry)GetValue(GreenGeometryProperty); }
            set { SetValue(GreenGeometryProperty, value); }
        }
        public Geometry BlueGeometry
        {
            get { return (Geometry)GetValue(BlueGeometryProperty); }
            set { SetValue(BlueGeometryProperty, value); }
        }

        public int Input
        {
            get { return (int)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }
        private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnInputChanged((int)e.OldValue, (int)e.NewValue);
        }
        /// <summary>
        /// Override hook for subclasses; the base does nothing when Input or Output changes.
        /// </summary>
        protected virtual void OnInputChanged(int oldValue, int newValue) { }

        public int Output
        {
            get { return (int)GetValue(OutputProperty); }
            set { SetValue(OutputProperty, value); }
        }
        private static void OnOutputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnOutputChanged((int)e.OldValue, (int)e.NewValue);
        }
        protected virtual void OnOutputChanged(int oldValue, int newValue) { }

        /// <summary>
        /// Live working collection for the selected channel, so a binding to it sees inserts,
        /// removals and moves as they happen.
        /// </summary>
        public ObservableCollection<Point> Points { get { return _points; } }
        public ToneCurveControlChannel SelectedChannel
        {
            get { return (ToneCurveControlChannel)GetValue(SelectedChannelProperty); }
            set { SetValue(SelectedChannelProperty, value); }
        }

        private static void OnSelectedChannelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnSelectedChannelChanged((ToneCurveControlChannel)e.OldValue, (ToneCurveControlChannel)e.NewValue);
        }
        /// <summary>
        /// Switching channels reloads _points, so the next drag edits the new channel's curve.
        /// </summary>
        protected virtual void OnSelectedChannelChanged(ToneCurveControlChannel oldValue, ToneCurveControlChannel newValue)
        {
            LoadPoints();
        }

        /// <summary>
        /// Samples the curve at X = 0..255 into one open, unfilled polyline in grid units; null or
        /// empty input draws the identity line.
        /// </summary>
        private Geometry GetGraphGeometry(IList<Point> points)
        {
            if (points == null || points.Count == 0)
            {
                points = new List<Point>();
                points.Add(new Point(0, 0));
                points.Add(new Point(255, 255));
            }

            var geometry = new StreamGeometry();
            var c = new ToneCurve(points);
            using (var ctx = geometry.Open())
            {
                ctx.BeginFigure(new Point(0, c.Eval(0)), false, false);
                for (var i = 1; i < 256; i++)
                {
                    var output = c.Eval(i);
                    // Outputs beyond the grid, such as spline overshoot between close points, are
                    // clamped to 0–255.
                    double y = output < 0 ? 0 : (output > 255 ? 255 : output);
                    ctx.LineTo(new Point(i, y), true, false);
                }
            }
            return geometry;
        }

        /// <summary>
        /// Replaces _points with the selected channel's list, or with the identity pair if that
        /// list is null or empty. Point is a struct, so edits to _points do not touch the channel
        /// list until the drag assigns a new list.
        /// </summary>
        private void LoadPoints()
        {
            List<Point> points;
            switch (SelectedChannel)
            {
                case ToneCurveControlChannel.Red: points = RedPoints; break;
                case ToneCurveControlChannel.Green: points = GreenPoints; break;
                case ToneCurveControlChannel.Blue: points = BluePoints; break;
                default: points = MasterPoints; break;
            }

            _points.Clear();

            if (points == null || points.Count == 0)
            {
                _points.Add(new Point(0, 0));
                _points.Add(new Point(255, 255));
                return;
            }

            foreach (var p in points)
            {
                _points.Add(p);
            }
        }
        /// <summary>
        /// Shared by the four point properties: a non-empty list passes through unchanged, and
        /// anything else becomes a new identity list.
        /// </summary>
        private static object OnCoerceValue(DependencyObject d, object baseValue)
        {
            List<Point> points = baseValue as List<Point>;
            if (points != null && points.Count != 0)
            {
                return baseValue;
            }
            return new List<Point>
            {
                new Point(0, 0),
                new Point(255, 255)
            };
        }
        public List<Point> MasterPoints
        {
            get { return (List<Point>)GetValue(MasterPointsProperty); }
            set { SetValue(MasterPointsProperty, value); }
        }
        private static void OnMasterPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnMasterPointsChanged((List<Point>)e.OldValue, (List<Point>)e.NewValue);
        }
        /// <summary>
        /// Skipped while the drag code itself writes this property. An outside change reloads
        /// _points for the selected channel, which may be a different channel, and rebuilds this
        /// channel's geometry.
        /// </summary>
        protected virtual void OnMasterPointsChanged(List<Point> oldValue, List<Point> newValue)
        {
            if (_initColor == true)
            {
                return;
            }
            LoadPoints();
            MasterGeometry = GetGraphGeometry(newValue);
        }
        public List<Point> RedPoints
        {
            get { return (List<Point>)GetValue(RedPointsProperty); }
            set { SetValue(RedPointsProperty, value); }
        }
        private static void OnRedPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnRedPointsChanged((List<Point>)e.OldValue, (List<Point>)e.NewValue);
        }
        /// <summary>
        /// Same handling as the master callback, applied to the red geometry.
        /// </summary>
        protected virtual void OnRedPointsChanged(List<Point> oldValue, List<Point> newValue)
        {
            if (_initColor == true)
            {
                return;
            }
            LoadPoints();
            RedGeometry = GetGraphGeometry(newValue);
        }

        public List<Point> GreenPoints
        {
            get { return (List<Point>)GetValue(GreenPointsProperty); }
            set { SetValue(GreenPointsProperty, value); }
        }
        private static void OnGreenPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnGreenPointsChanged((List<Point>)e.OldValue, (List<Point>)e.NewValue);
        }
        /// <summary>
        /// Same handling as the master callback, applied to the green geometry.
        /// </summary>
        protected virtual void OnGreenPointsChanged(List<Point> oldValue, List<Point> newValue)
        {
            if (_initColor == true)
            {
                return;
            }
            LoadPoints();
            GreenGeometry = GetGraphGeometry(newValue);
        }
        public List<Point> BluePoints
        {
            get { return (List<Point>)GetValue(BluePointsProperty); }
            set { SetValue(BluePointsProperty, value); }
        }
        private static void OnBluePointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ToneCurveControl)?.OnBluePointsChanged((List<Point>)e.OldValue, (List<Point>)e.NewValue);
        }
        /// <summary>
        /// Same handling as the master callback, applied to the blue geometry.
        /// </summary>
        protected virtual void OnBluePointsChanged(List<Point> oldValue, List<Point> newValue)
        {
            if (_initColor == true)
            {
                return;
            }
            LoadPoints();
            BlueGeometry = GetGraphGeometry(newValue);
        }
    }
}
