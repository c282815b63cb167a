/*
 * Draws a ring around a filled ellipse and writes marked-up text inside the inner ellipse, plus a
 * style selector for combo box containers. Setting StepColors parses a '|'-separated list of
 * colors into brushes. OnRender first paints the background, then the ring, clipped and cut into
 * StepCount-1 wedges; the first StepIndex wedges take those brushes and the rest take Stroke. It
 * then strips the markup (* bold, _ italic, ^ upper case, [ ] icon font) into ranges held in
 * _textStyles. DrawText wraps the words into lines. ClipLineSegment and CalculateLimitRectangle
 * fit each line to the ellipse chord at its height.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WinColor = System.Windows.Media.Color;

namespace Calretec.Controls
{
	public class ColoredCircle : Control
	{
		public static readonly DependencyProperty StepColorsProperty;
		public string StepColors
		{
			get { return (string)GetValue(StepColorsProperty); }
			set { SetValue(StepColorsProperty, value); }
		}
		private static void OnStepColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((ColoredCircle)d).OnStepColorsChanged((string)e.OldValue, (string)e.NewValue);
		}
		/// <summary>
		/// Rebuilds the brush list from scratch. Empty entries are skipped, so "Red||Blue" gives
		/// two brushes, and a null value gives none. With no brushes, OnRender draws nothing at
		/// all.
		/// </summary>
		protected virtual void OnStepColorsChanged(string? oldValue, string? newValue)
		{
			// Without this reset, brushes from every earlier value would pile up.
			_stepBrushes = [];

			var converter = new ColorConverter();
			var values = (newValue ?? string.Empty).Split(['|'], StringSplitOptions.RemoveEmptyEntries);
			foreach (var value in values)
				_stepBrushes.Add(new SolidColorBrush((WinColor)converter.ConvertFromInvariantString(value)!));
			// StepColors is registered with plain PropertyMetadata and no AffectsRender, so the
			// redraw has to be requested here.
			InvalidateVisual();
		}

		public static readonly DependencyProperty StrokeProperty;
		public Brush Stroke
		{
			get { return (Brush)GetValue(StrokeProperty); }
			set { SetValue(StrokeProperty, value); }
		}

		public static readonly DependencyProperty FillProperty;
		public Brush Fill
		{
			get { return (Brush)GetValue(FillProperty); }
			set { SetValue(FillProperty, value); }
		}

		public static readonly DependencyProperty StepIndexProperty;
		public int StepIndex
		{
			get { return (int)GetValue(StepIndexProperty); }
			set { SetValue(StepIndexProperty, value); }
		}

		public static readonly DependencyProperty StepCountProperty;
		public int StepCount
		{
			get { return (int)GetValue(StepCountProperty); }
			set { SetValue(StepCountProperty, value); }
		}

		public static readonly DependencyProperty TextProperty;
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// OnRender indexes this list modulo its count, so with fewer colors than wedges the colors
		/// repeat.
		/// </summary>
		private List<Brush> _stepBrushes = [];
		/// <summary>
		/// Refilled by DecomposeText on every render and read by MakeFormattedText. Its ranges are
		/// indices into the text after the markers are removed.
		/// </summary>
		private List<TextStyle>? _textStyles = [];

		static ColoredCircle()
		{
			StepColorsProperty = DependencyProperty.Register(
				"StepColors",
				typeof(string),
				typeof(ColoredCircle),
				new PropertyMetadata(null, OnStepColorsChanged));

			StrokeProperty = DependencyProperty.Register(
				"Stroke",
				typeof(Brush),
				typeof(ColoredCircle),
				new FrameworkPropertyMetadata(new SolidColorBrush(WinColor.FromArgb(255, 187, 187, 187)),
											  FrameworkPropertyMetadataOptions.AffectsRender));

			FillProperty = DependencyProperty.Register(
				"Fill",
				typeof(Brush),
				typeof(ColoredCircle),
				new FrameworkPropertyMetadata(new SolidColorBrush(WinColor.FromArgb(114, 0, 0, 0)),
											  FrameworkPropertyMetadataOptions.AffectsRender));

			StepIndexProperty = DependencyProperty.Register(
				"StepIndex",
				typeof(int),
				typeof(ColoredCircle),
				new FrameworkPropertyMetadata(0,
											  FrameworkPropertyMetadataOptions.AffectsRender));

			// The default of 4 gives three wedges of 120 degrees each.
			StepCountProperty = DependencyProperty.Register(
				"StepCount",
				typeof(int),
				typeof(ColoredCircle),
				new FrameworkPropertyMetadata(4,
											  FrameworkPropertyMetadataOptions.AffectsRender));

			TextProperty = DependencyProperty.Register(
				"Text",
				typeof(string),
				typeof(ColoredCircle),
				new FrameworkPropertyMetadata(string.Empty,
											  FrameworkPropertyMetadataOptions.AffectsRender));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(ColoredCircle),
													 new FrameworkPropertyMetadata(typeof(ColoredCircle)));
		}

		public ColoredCircle()
		{
		}

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);
			// Returning here also skips the background and the text, not only the ring.
			if (_stepBrushes == null || _stepBrushes.Count == 0)
				return;

			var center = new System.Windows.Point(RenderSize.Width * 0.5, RenderSize.Height * 0.5);
			// Half the diagonal reaches the corners. Adding the border thickness pushes the wedge
			// tips past the bounding box, so the clip rather than the wedge shapes sets the ring's
			// outer edge.
			var diagonalLengthi = Math.Sqrt(center.X * center.X + center.Y * center.Y);
			var propellerLength = diagonalLengthi + BorderThickness.Top;

			var contentRect = new Rect(RenderSize);
			// Only BorderThickness.Top is used, as the inset on all four sides.
			contentRect.Inflate(-BorderThickness.Top, -BorderThickness.Top);

			//背景
			var backgroundRect = new Rect(RenderSize);
			// The inset is half the border, so the Fill reaches the middle of the ring band. The
			// pen is transparent and does not show.
			backgroundRect.Inflate(-BorderThickness.Top * 0.5, -BorderThickness.Top * 0.5);
			dc.DrawEllipse(Fill, new System.Windows.Media.Pen(System.Windows.Media.Brushes.Transparent, BorderThickness.Top), center, backgroundRect.Width * 0.5, backgroundRect.Height * 0.5);

			// GeometryGroup defaults to the EvenOdd fill rule. The area where the two ellipses
			// overlap is therefore left out, and the clip covers only the ring between the outer
			// bounds and contentRect.
			dc.PushClip(new GeometryGroup
			{
				Children = { new EllipseGeometry(new Rect(RenderSize)), new EllipseGeometry(contentRect) }
			});

			//变化线段
			Matrix m = new Matrix();

			//当StepCount为4时，循环1到3
			for (int i = 1; i <= StepCount - 1; i++)
			{
				// Wedge i runs from the previous rotation held in m to this angle. For StepCount 4
				// the wedges end at 120, 240 and 360 degrees, and the first one starts straight
				// up, since m starts as the identity.
				double angle = 360.0 / (StepCount - 1) * i;

				//WPF变化矩阵变换方法
				Matrix m2 = new Matrix();
				m2.RotateAt(angle, center.X, center.Y);

				PathGeometry pathData = new PathGeometry();
				PathFigure path = new PathFigure();

				pathData.Figures.Add(path);

				path.StartPoint = center;
				// Closing the figure returns the path to the center, which makes each wedge a
				// triangle. Its segments are unstroked because it is filled only.
				path.IsClosed = true;

				//第一段
				path.Segments.Add(new LineSegment(m.Transform(new System.Windows.Point(center.X, center.Y - propellerLength)), false));
				//第二段
				path.Segments.Add(new LineSegment(m2.Transform(new System.Windows.Point(center.X, center.Y - propellerLength)), false));

				// Carries this wedge's end rotation over as the next wedge's start.
				m = m2;

				// With StepIndex 2 and StepCount 4, wedges 1 and 2 take brushes 0 and 1 and wedge
				// 3 takes Stroke.
				dc.DrawGeometry((i - 1 < StepIndex)
								? _stepBrushes[(i - 1) % _stepBrushes.Count]
								: Stroke,
								null, pathData);
			}
			// Removes the ring clip before the text is drawn.
			dc.Pop();

			_textStyles = [];
			var text = DecomposeText(Text, _textStyles);
			// Padding.Left insets the text area on every side, and Padding.Top is passed on as the
			// first line's offset from the top.
			contentRect.Inflate(-Padding.Left, -Padding.Left);
			DrawText(dc, text, contentRect, Padding.Top);
		}

		#region Style

		/// <summary>
		/// Type is the marker character, with '[' standing for both bracket characters. Start and
		/// Count index the stripped text.
		/// </summary>
		public class TextStyle(char type, int start, int count)
		{
			public int Start { get; set; } = start;
			public int Count { get; set; } = count;
			public char Type { get; set; } = type;
		}

		#endregion
		#region Decompose

		/// <summary>
		/// Each marker is removed as soon as it is found, so every recorded Start is already a
		/// position in the stripped text. Example: "a*bc*d" has '*' at 1, which leaves "abc*d". The
		/// next '*' is then found at 3, giving ('*', 1, 2) over "bc" and the result "abcd". An
		/// opener with no partner records nothing. '[' and ']' share one start, so either one opens
		/// or closes a range. Different marker types can overlap, but ranges of the same type
		/// cannot nest.
		/// </summary>
		private string DecomposeText(string text, List<TextStyle> styles)
		{
			char[] cSymbols = ['*', '_', '^', @"[".ToCharArray()[0], @"]".ToCharArray()[0]];
			var index = text.IndexOfAny(cSymbols, 0);

			int nIndexStart1 = -1;
			int nIndexStart2 = -1;
			int nIndexStart3 = -1;
			int nIndexStart4 = -1;

			while (index > -1)
			{
				if (text[index] == '*')
				{
					//匹配整段内容
					if (nIndexStart1 > -1)
					{
						styles.Add(new TextStyle('*', nIndexStart1, index - nIndexStart1));
						nIndexStart1 = -1;
					}
					else
						nIndexStart1 = index;
				}
				else if (text[index] == '_')
				{
					if (nIndexStart2 > -1)
					{
						styles.Add(new TextStyle('_', nIndexStart2, index - nIndexStart2));
						nIndexStart2 = -1;
					}
					else
						nIndexStart2 = index;
				}
				else if (text[index] == '^')
				{
					if (nIndexStart3 > -1)
					{
						styles.Add(new TextStyle('^', nIndexStart3, index - nIndexStart3));
						nIndexStart3 = -1;
					}
					else
						nIndexStart3 = index;
				}
				else if ((text[index] == '[') || (text[index] == ']'))
				{
					if (nIndexStart4 > -1)
					{
						styles.Add(new TextStyle('[', nIndexStart4, index - nIndexStart4));
						nIndexStart4 = -1;
					}
					else
						nIndexStart4 = index;
				}

				//最后才移除内容
				text = text.Remove(index, 1);
				// The search resumes at index, not index + 1, because the removal has shifted the
				// next original character into that slot.
				index = text.IndexOfAny(cSymbols, index);
			}

			return text;
		}
		/// <summary>
		/// Builds the formatted text for the stripped-text slice [iBegin, iBegin + iLength). Each
		/// style range is clipped to that slice and shifted to slice-relative offsets. Example:
		/// style ('*', 2, 5) with iBegin 4 and iLength 6 overlaps [4, 7), so bold is applied at
		/// offset 0 for 3 characters.
		/// </summary>
		private FormattedText? MakeFormattedText(string text, int iBegin, int iLength)
		{
			string temp = text.Substring(iBegin, iLength);

			//处理^类型
			foreach (var item in _textStyles!)
			{
				var temp1 = item.Start + item.Count;
				var temp2 = iBegin + iLength;
				var iii = Math.Max(iBegin, item.Start);
				var temp4 = Math.Min(temp2, temp1);
				// iii < temp4 only when the style range and the slice overlap.
				if (iii < temp4)
				{
					if (item.Type == '^') //大写
					{
						var nIndexStart = iii - iBegin;
						var nIndexEnd = temp4 - iii;
						temp = temp[..nIndexStart] + temp.Substring(nIndexStart, nIndexEnd).ToUpper(CultureInfo.CurrentUICulture) + temp[(nIndexStart + nIndexEnd)..];
					}
					else if (item.Type == '[')
					{
						var nIndexStart = iii - iBegin;
						var nIndexEnd = temp4 - iii;
						temp = temp[..nIndexStart] + temp.Substring(nIndexStart, nIndexEnd) + temp[(nIndexStart + nIndexEnd)..];
					}
				}
			}


			//处理*_类型
			var formatted = new FormattedText(temp, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
											  new Typeface(FontFamily?.Source ?? "微软雅黑"), FontSize, Foreground);

			// Weight, style and font are applied after the FormattedText is built, on the same
			// clipped ranges as the first pass.
			foreach (var item in _textStyles)
			{
				var temp1 = item.Start + item.Count;
				var temp2 = iBegin + iLength;
				int iii = Math.Max(iBegin, item.Start);
				var temp4 = Math.Min(temp2, temp1);

				if (iii < temp4)
				{
					if (item.Type == '*') //加粗
						formatted.SetFontWeight(FontWeights.Bold, iii - iBegin, temp4 - iii);
					else if (item.Type == '_') //斜体
						formatted.SetFontStyle(FontStyles.Italic, iii - iBegin, temp4 - iii);
					else if (item.Type == '[')
					{
						// The icon font for bracketed text is picked from two embedded families
						// according to StyleService.IsSegoeMDL2AssetsAvailable.
						FontFamily iconTextFontFamily = StyleService.IsSegoeMDL2AssetsAvailable
															? new FontFamily(new Uri(@"pack://application:,,,/Editor.Controls;component/Assets/Fonts/"), "./#Icons")
															: new FontFamily(new Uri(@"pack://application:,,,/Editor.Controls;component/Assets/Fonts/"), "./#Photo Serif");
						formatted.SetFontFamily(iconTextFontFamily, iii - iBegin, temp4 - iii);
					}
				}
			}

			return formatted;
		}

		#endregion
		#region Draw

		/// <summary>
		/// Returns the next line starting at index and moves index past the separator it consumed.
		/// Returns null once index reaches the end. A length of 0 or less yields the first word
		/// only. Otherwise whole words separated by ' ' are added while the line stays within
		/// length, and a '|' ends the line early. Example: "ab cd|ef" gives "ab cd" and then "ef".
		/// </summary>
		private FormattedText? GetFormattedText(string text, ref int index, double length, bool ignoreLF)
		{
			if (index == text.Length)
				return null;

			var lfIndex = text.IndexOfAny([' ', '|'], index);
			if (lfIndex != -1)
			{
				FormattedText formattedText;
				var lf = text[lfIndex] == '|';
				int iStart = index;
				index = lfIndex + 1;
				formattedText = MakeFormattedText(text, iStart, lfIndex - iStart)!;
				if ((length == 0.0) | lf)
					return formattedText;

				if (ignoreLF && (formattedText.Width > length))
					return formattedText;

				// Each attempt re-measures the whole line from iStart, so the widths include the
				// styles that cross word boundaries.
				while (formattedText.Width <= length)
				{
					lfIndex = text.IndexOfAny([' ', '|'], index);
					if (lfIndex != -1)
					{
						var newLF = text[lfIndex] == '|';
						var newFormattedText = MakeFormattedText(text, iStart, lfIndex - iStart);
						if (newFormattedText!.Width > length)
							break;

						index = lfIndex + 1;
						formattedText = newFormattedText;
						if (newLF)
							return formattedText;
					}
					else
					{
						// No separator is left, so the rest of the text is tried as the final
						// extension of this line.
						var newFormattedText = MakeFormattedText(text, iStart, text.Length - iStart);
						if (newFormattedText!.Width > length)
							break;

						index = text.Length;
						formattedText = newFormattedText;
						break;
					}
				}

				return formattedText;
			}
			else
			{
				var formattedText = MakeFormattedText(text, index, text.Length - index)!;

				index = text.Length;
				return formattedText;
			}
		}
		/// <summary>
		/// Intersects the line through p1 and p2 with the ellipse inscribed in rect. It moves the
		/// ellipse center to the origin and solves a·t² + b·t + c = 0. Example: rect (0, 0, 100,
		/// 100) and a line from (0, 50) to (100, 50) give a = 4, b = -4 and c = 0, so t = 1 and t =
		/// 0, which map back to (100, 50) and (0, 50). With cropLinesegment, only t within [0, 1]
		/// is kept.
		/// </summary>
		private System.Windows.Point[] ClipLineSegment(Rect rect, System.Windows.Point p1, System.Windows.Point p2, bool cropLinesegment)
		{
			// An empty rect or identical points would divide by zero in a, so they yield no
			// points.
			if (rect.Width == 0.0 || rect.Height == 0.0 || (p1.X == p2.X && p1.Y == p2.Y))
				return [];

			var cx = rect.Left + rect.Width * 0.5;
			var cy = rect.Top + rect.Height * 0.5;

			//平移到0,0
			rect.X -= cx;
			rect.Y -= cy;
			p1.X -= cx;
			p1.Y -= cy;
			p2.X -= cx;
			p2.Y -= cy;

			//这里使用的参数方程表示直线
			//x = Ax + tBx
			//y = Ay + tBy
			//带入椭圆方程 Cx平方/(rect.Width*0.5平方) + Cy平方/(rect.Height*0.5平方) = 1 求t

			double width = rect.Width * 0.5, height = rect.Height * 0.5;
			double a = ((p2.X - p1.X) * (p2.X - p1.X)) / width / width + ((p2.Y - p1.Y) * (p2.Y - p1.Y)) / height / height;
			double b = 2.0 * p1.X * (p2.X - p1.X) / width / width + 2.0 * p1.Y * (p2.Y - p1.Y) / height / height;
			double c = p1.X * p1.X / width / width + p1.Y * p1.Y / height / height - 1.0;

			//计算方程结果
			var solution = new List<double>();
			var discriminant = b * b - 4 * a * c;
			// An exact zero means a tangent, which gives one point. A negative value means the
			// line misses the ellipse and gives none.
			if (discriminant == 0.0) //一个解
				solution.Add(-b / 2.0 / a);
			else if (discriminant > 0.0)//两个解
			{
				solution.Add((-b + Math.Sqrt(discriminant)) / 2.0 / a);
				solution.Add((-b - Math.Sqrt(discriminant)) / 2.0 / a);
			}

			var points = new List<System.Windows.Point>();
			//t值检验，t值应该处于0~1之间
			foreach (var t in solution)
			{
				if (!cropLinesegment || (t >= 0.0 && t <= 1.0))
				{
					var x = p1.X + (p2.X - p1.X) * t + cx;
					var y = p1.Y + (p2.Y - p1.Y) * t + cy;
					points.Add(new System.Windows.Point(x, y));
				}
			}
			return [.. points];
		}
		/// <summary>
		/// Finds a band of height maxWidth, starting at top, whose narrower ellipse chord is at
		/// least left wide. Despite their names, left is the required width and maxWidth is the
		/// band height. Each too-narrow band is retried 1 pixel lower. This continues until the top
		/// or bottom line misses the ellipse, and then the method returns false.
		/// </summary>
		private bool CalculateLimitRectangle(Rect theSpace, double top, double left, double maxWidth, out Rect result)
		{
			var bottom = top + maxWidth;

			//查找top和bottom与椭圆相交的交点
			System.Windows.Point[] topCrossPoints = ClipLineSegment(theSpace, new System.Windows.Point(theSpace.X, top), new System.Windows.Point(theSpace.Right, top), false);

			System.Windows.Point[] bottomCrossPoints = ClipLineSegment(theSpace, new System.Windows.Point(theSpace.X, bottom), new System.Windows.Point(theSpace.Right, bottom), false);

			if ((topCrossPoints.Length == 2) && (bottomCrossPoints.Length == 2))
			{
				//确定最窄交点宽度
				var topCrossDelta = Math.Abs(topCrossPoints[0].X - topCrossPoints[1].X);
				var bottomCrossDelta = Math.Abs(bottomCrossPoints[0].X - bottomCrossPoints[1].X);
				if (Math.Min(topCrossDelta, bottomCrossDelta) < left)//交点过窄
					//下移一个像素重试
					return CalculateLimitRectangle(theSpace, top + 1, left, maxWidth, out result);
				else
				{
					//top与bottom各自以最窄处表示
					result = (topCrossDelta < bottomCrossDelta) ? new Rect(new System.Windows.Point(topCrossPoints[0].X, top), new System.Windows.Point(topCrossPoints[1].X, bottom))
																: new Rect(new System.Windows.Point(bottomCrossPoints[0].X, top), new System.Windows.Point(bottomCrossPoints[1].X, bottom));
					return true;
				}
			}
			else //不相交
			{
				result = default;
				return false;
			}
		}
		/// <summary>
		/// Measures a line height from one sample character and fits the first line to the chord at
		/// the top. Each line is then dropped to the first band wide enough for it and centered
		/// there, and the next line is wrapped to the width of the band below it. Drawing stops
		/// when the text runs out or no band fits.
		/// </summary>
		private void DrawText(DrawingContext dc, string text, Rect rect, double lineSize)
		{
			if (string.IsNullOrWhiteSpace(text)) return;
			// Keeps the first line at least 1 pixel below the top of the text area.
			lineSize = Math.Max(lineSize, 1.0);

			var top = rect.Y + lineSize;
			var height = new FormattedText("高", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
										   new Typeface(FontFamily?.Source ?? "微软雅黑"), FontSize, Foreground).Height;

			// The result is ignored here. If the ellipse is missed, maxSize stays default with
			// width 0, and the next line falls back to the first word.
			CalculateLimitRectangle(rect, top, 0, height, out Rect maxSize);

			int beginIndex = 0;
			// A width of 1 or less becomes -1, which makes GetFormattedText return just the first
			// word.
			var formattedText = GetFormattedText(text, ref beginIndex, maxSize.Width > 1.0 ? maxSize.Width : -1.0, true);
			while (formattedText != null)
			{
				// An empty segment, as between two spaces, measures zero height, so the sample
				// height is used to keep the layout moving down.
				var actualHeight = (formattedText.Height > 0.01) ? formattedText.Height : height;

				//开始检测交点
				if (!CalculateLimitRectangle(rect, top, formattedText.Width, actualHeight, out maxSize))
					break;

				//居中
				dc.DrawText(formattedText, new System.Windows.Point(maxSize.X + (maxSize.Width - formattedText.Width) * 0.5, maxSize.Y));

				top = maxSize.Bottom;
				// The band below is measured with a required width of 0, only to get the chord
				// width for wrapping the next line.
				if (!CalculateLimitRectangle(rect, top, 0.0, actualHeight, out maxSize))
					break;

				formattedText = GetFormattedText(text, ref beginIndex, maxSize.Width, false);
			}
		}

		#endregion
	}

	/// <summary>
	/// HeaderedSeparator is tested before Separator, so it gets its own style even if it would also
	/// match a later test. Any style left unset returns null.
	/// </summary>
	public class ComboBoxStyleSelector : StyleSelector
	{
		public Style ComboBoxItemStyle { get; set; }
		public Style SeparatorStyle { get; set; }
		public Style HeaderedSeparatorStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (container is HeaderedSeparator)
				return HeaderedSeparatorStyle;
			else if (container is Separator)
				return SeparatorStyle;
			else if (container is ComboBoxItem)
				return ComboBoxItemStyle;
			else
				return base.SelectStyle(item, container);
		}
	}
}
