/*
 * Draws each TextBoxInfo of the view model's text settings as its own DrawingVisual child of the
 * adorner, and keeps one visual per text box in _visuals. When the adorner becomes visible,
 * BuildLink assigns TextBoxes and subscribes to SizeChanged; when it is hidden, ClearLink sets
 * TextBoxes to null and unsubscribes. The TextBoxes setter and the collection-change handler keep
 * Children and _visuals in step with the collection and its order. DrawVisualText turns each box's
 * relative position, size and rich text (RTF or XAML) into pixel drawing commands. After a size
 * change, UpdateBoxes redraws every visual through the dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Calretec.Engine.Models;
using Calretec.Engine.Views;
using System.ComponentModel;
using System.Windows.Documents;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Markup;

namespace Calretec.Engine.Adorners
{
	public class FormattedTextAdorner : AdornerBase
	{
		/// <summary>
		/// No visuals are built here; they are created once IsVisibleChanged reports the adorner as
		/// visible.
		/// </summary>
		public FormattedTextAdorner(EngineView view, UIElement adornedElement) : base(view, adornedElement)
		{
			this.IsHitTestVisible = true;
			this.IsVisibleChanged += this.OnVisibleChanged;
		}

		/// <summary>
		/// The adorner links and builds visuals when shown and tears them down when hidden, so a
		/// hidden adorner holds no visuals and no SizeChanged subscription.
		/// </summary>
		private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (this.IsVisible)
			{
				BuildLink();
			}
			else
			{
				ClearLink();
			}
			this.InvalidateVisual();
		}

		/// <summary>
		/// A new collection first replaces the old one: each old box's visual is removed from
		/// Children and _visuals and its handler dropped. Then a fresh visual is built for every
		/// box of the new collection in collection order, so child index matches item index.
		/// Assigning the same instance does nothing, and assigning null leaves no visuals.
		/// </summary>
		public ObservableCollection<TextBoxInfo> TextBoxes
		{
			get { return _textboxes; }
			set
			{
				if (_textboxes == value)
					return;
				if (_textboxes != null)
				{
					_textboxes.CollectionChanged -= OnTextBoxesChanged;
					foreach (var textbox in _textboxes)
					{
						if (_visuals.TryGetValue(textbox, out DrawingVisual visual))
						{
							this.Children.Remove(visual);
							_visuals.Remove(textbox);
						}
						textbox.PropertyChanged -= OnTextBoxPropertyChanged;
					}
				}
				// After the old collection is detached, no children may remain, because every
				// child should have come from _visuals; a leftover child breaks the
				// one-visual-per-box rule and throws.
				if (this.Children.Count > 0)
					throw new Exception("Wrong implementation!");
				_textboxes = value;
				this.RaisePropertyChanged("TextBoxes");
				if (_textboxes == null)
					return;
				foreach (var textbox in _textboxes)
				{
					var visual = CreateDrawingVisual(textbox);
					_visuals.Add(textbox, visual);
					this.Children.Add(visual);

					textbox.PropertyChanged += OnTextBoxPropertyChanged;
				}
				_textboxes.CollectionChanged += OnTextBoxesChanged;
			}
		}

		/// <summary>
		/// Each collection change is applied to Children at the same indices, so drawing order
		/// follows list order; for example, adding two boxes at NewStartingIndex 3 inserts their
		/// visuals at child indices 3 and 4.
		/// </summary>
		private void OnTextBoxesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					int insertIndex = e.NewStartingIndex;
					foreach (TextBoxInfo textbox in e.NewItems)
					{
						_visuals.Add(textbox, CreateDrawingVisual(textbox));
						this.Children.Insert(insertIndex++, _visuals[textbox]);
						textbox.PropertyChanged += OnTextBoxPropertyChanged;
						Console.WriteLine("Added textbox.");
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					foreach (TextBoxInfo textbox in e.OldItems)
					{
						textbox.PropertyChanged -= OnTextBoxPropertyChanged;
						this.Children.Remove(_visuals[textbox]);
						_visuals.Remove(textbox);
						Console.WriteLine("Removed textbox.");
					}
					break;
				case NotifyCollectionChangedAction.Replace:
					foreach (TextBoxInfo textbox in e.OldItems)
					{
						textbox.PropertyChanged -= OnTextBoxPropertyChanged;
						this.Children.Remove(_visuals[textbox]);
						_visuals.Remove(textbox);
					}
					insertIndex = e.NewStartingIndex;
					foreach (TextBoxInfo textbox in e.NewItems)
					{
						_visuals.Add(textbox, CreateDrawingVisual(textbox));
						this.Children.Insert(insertIndex++, _visuals[textbox]);
						textbox.PropertyChanged += OnTextBoxPropertyChanged;
					}
					Console.WriteLine("List changed!");
					break;
				// Move reuses the visual already stored in _visuals: it is taken out of Children
				// and reinserted at NewStartingIndex without being redrawn.
				case NotifyCollectionChangedAction.Move:
					foreach (TextBoxInfo textbox in e.OldItems)
					{
						textbox.PropertyChanged -= OnTextBoxPropertyChanged;
						this.Children.Remove(_visuals[textbox]);
						Console.WriteLine("Moved textbox (Remove).");
					}
					insertIndex = e.NewStartingIndex;
					foreach (TextBoxInfo textbox in e.NewItems)
					{
						this.Children.Insert(insertIndex++, _visuals[textbox]);
						textbox.PropertyChanged += OnTextBoxPropertyChanged;
						Console.WriteLine("Moved textbox (Insert).");
					}
					break;
				// Reset removes every tracked visual rather than only the items named in the
				// event, because a reset event carries no OldItems.
				case NotifyCollectionChangedAction.Reset:
					Console.WriteLine("RESET: " + _visuals.Count + " items");
					// Enumerates a copy of _visuals, since entries are removed from the map inside
					// the loop.
					foreach (var kvp in new List<KeyValuePair<TextBoxInfo, DrawingVisual>>(_visuals))
					{
						var textbox = kvp.Key;
						textbox.PropertyChanged -= OnTextBoxPropertyChanged;
						this.Children.Remove(_visuals[textbox]);
						_visuals.Remove(textbox);
					}
					break;
			}
		}

		private void OnTextBoxPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
		}

		private TextSettings GetTextModel()
		{
			return this.ViewModel.Settings.Text;
		}

		private ObservableCollection<TextBoxInfo> _textboxes;
		private Dictionary<TextBoxInfo, DrawingVisual> _visuals = new Dictionary<TextBoxInfo, DrawingVisual>();

		/// <summary>
		/// Box geometry is relative to the frame size, so the visuals are redrawn on every
		/// SizeChanged of the view model.
		/// </summary>
		private void BuildLink()
		{
			this.TextBoxes = this.GetTextModel().TextBoxes;
			this.ViewModel.SizeChanged += UpdateBoxes;
		}

		/// <summary>
		/// Each redraw is queued through the dispatcher; RenderOpen replaces the visual's previous
		/// content, so the box is drawn afresh at the new frame size.
		/// </summary>
		private void UpdateBoxes(object sender, EventArgs e)
		{
			foreach (var kvp in _visuals)
			{
				Application.Current.Dispatcher.BeginInvoke(() =>
				{
					DrawingContext dc = kvp.Value.RenderOpen();
					DrawVisualText(dc, kvp.Key);
					dc.Close();
				});
			}
		}

		/// <summary>
		/// Setting TextBoxes to null removes all visuals and per-box handlers through the setter
		/// before SizeChanged is unsubscribed.
		/// </summary>
		private void ClearLink()
		{
			this.TextBoxes = null;
			this.ViewModel.SizeChanged -= UpdateBoxes;
		}

		private void DrawVisualText(DrawingContext context, TextBoxInfo textInfo)
		{
			// All drawing of a box is clipped to the frame area inside the view model's padding.
			var clipThickness = this.ViewModel.Padding;
			context.PushClip(new RectangleGeometry(new Rect(clipThickness.Left, clipThickness.Top, ViewModel.PixelWidthWithoutFrame, ViewModel.PixelHeightWithoutFrame)));

			double zoom = 1;

			double dpix = Math.Min(ViewModel.PixelWidthWithoutFrame, ViewModel.PixelHeightWithoutFrame);
			// tf is a tenth of the smaller frame side; for an 800x600 frame, dpix is 600 and tf is
			// 60, which scales the padding and border thicknesses below.
			double tf = dpix * .1;

			// TranslateX/Y and Width/Height are fractions of the frame; with a width of 800,
			// Padding.Left 10 and TranslateX 0.25, the box starts at x = 0.25 * 800 + 10 = 210.
			double globalTranslationX = textInfo.TranslateX * ViewModel.PixelWidthWithoutFrame + this.ViewModel.Padding.Left;
			double globalTranslationY = textInfo.TranslateY * ViewModel.PixelHeightWithoutFrame + this.ViewModel.Padding.Top;

			double width = textInfo.Width * ViewModel.PixelWidthWithoutFrame;
			double height = textInfo.Height * ViewModel.PixelHeightWithoutFrame;
			var boundingCoords = new Rect(-.0f, -.0f, width, height);

			var center = boundingCoords.Center();
			var transformGroup = new TransformGroup();
			// The box centre is moved to the origin first so that scale and rotation act around
			// it; the last translation moves it back and adds the box position.
			transformGroup.Children.Add(new TranslateTransform(-center.X, -center.Y));

			transformGroup.Children.Add(new ScaleTransform(textInfo.ScaleX, textInfo.ScaleY));

			transformGroup.Children.Add(new RotateTransform(textInfo.Angle));
			transformGroup.Children.Add(new TranslateTransform(globalTranslationX + center.X, globalTranslationY + center.Y));

			Brush background = null, border = null;
			// Opacity is pushed only below 0.999, and the final Pop uses the same test, so pushes
			// and pops stay paired.
			if (textInfo.Opacity < .999)
				context.PushOpacity(textInfo.Opacity);

			if (!string.IsNullOrEmpty(textInfo.BackgroundXaml))
			{
				// Fill and border brushes are parsed from XAML strings and frozen; an empty string
				// means no fill or no border.
				background = (Brush)XamlReader.Parse(textInfo.BackgroundXaml, true);
				background?.Freeze();
			}
			if (!string.IsNullOrEmpty(textInfo.BorderXaml))
			{
				border = (Brush)XamlReader.Parse(textInfo.BorderXaml, true);
				border?.Freeze();
			}
			context.PushTransform(transformGroup);
			if (background != null)
				context.DrawRectangle(background, null, boundingCoords);

			var padding = textInfo.Padding;
			var borderSize = textInfo.BorderThickness;

			// Padding and border thickness scale by tf, then the border is added to the padding so
			// text starts inside the border; with tf 60, padding 0.1 and border 0.05, the left
			// inset is 6 + 3 = 9 pixels.
			padding.Left *= tf;
			padding.Top *= tf;
			padding.Right *= tf;
			padding.Bottom *= tf;

			borderSize.Left *= tf;
			borderSize.Top *= tf;
			borderSize.Right *= tf;
			borderSize.Bottom *= tf;

			padding.Left += borderSize.Left;
			padding.Top += borderSize.Top;
			padding.Right += borderSize.Right;
			padding.Bottom += borderSize.Bottom;

			// Draw text.
			double actualHeight = height - padding.Height(), actualWidth = width - padding.Width();

			// Text is skipped when padding and border leave no positive area, but the background
			// and border are still drawn.
			if (actualHeight > 0 && actualWidth > 0)
			{
				var textDocument = new FlowDocument();

				// The factor passed to AdjustFontSize comes from dpix; a dpix of 600 gives 600 *
				// 0.01 / 1.3333… = 4.5.
				var txt = TextBoxInfo.AdjustFontSize(textInfo.XamlText, dpix * .01 / 1.3333333333333333);

				if (!string.IsNullOrEmpty(txt))
				{
					// Text whose first character is '{' is loaded as RTF, and anything else as
					// XAML.
					using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(txt)))
						new TextRange(textDocument.ContentStart, textDocument.ContentEnd).Load(stream, textInfo.XamlText[0] == '{' ? DataFormats.Rtf : DataFormats.Xaml);
				}

				// FlowDocument to FormattedText instance.
				var pos = 0.0;

				var texts = new List<FormattedText>();
				var positions = new List<double>();
				foreach (Block block in textDocument.Blocks)
				{
					if (block is Paragraph paragraph)
					{
						// Each Paragraph becomes one FormattedText, built from its plain text with
						// the paragraph's font; other block types are not drawn.
						var formattedText = new FormattedText(new TextRange(paragraph.ContentStart, paragraph.ContentEnd).Text, CultureInfo.CurrentCulture,
							FlowDirection.LeftToRight, new Typeface(paragraph.FontFamily.Source),
							paragraph.FontSize * zoom, paragraph.Foreground);

						formattedText.SetFontStyle(paragraph.FontStyle);
						formattedText.SetFontWeight(paragraph.FontWeight);
						formattedText.SetTextDecorations(paragraph.TextDecorations);

						var runs = new List<Run>();
						// Inlines are collected through a queue: each Span is expanded into its
						// children, and only Runs are kept.
						var inlineQueue = new Queue<Inline>();
						foreach (var inline in paragraph.Inlines)
							inlineQueue.Enqueue(inline);

						// Enumerate all inlines.
						while (inlineQueue.Count > 0)
						{
							var inline = inlineQueue.Dequeue();
							if (inline is Run run)
								runs.Add(run);
							else if (inline is Span span)
								span.Inlines.ForEach(item => inlineQueue.Enqueue((Inline)item));
						}

						// Apply individal styles.
						int runStart = 0;
						// runStart holds each run's character offset in the paragraph string, and
						// only properties that differ from the paragraph's are applied to that
						// range; runs of lengths 4 and 6 cover ranges 0–4 and 4–10.
						foreach (var run in runs)
						{
							int len = run.Text.Length;
							if (run.FontFamily != paragraph.FontFamily)
								formattedText.SetFontFamily(run.FontFamily, runStart, len);
							if (run.Foreground != paragraph.Foreground)
								formattedText.SetForegroundBrush(run.Foreground, runStart, len);
							if (run.FontSize != paragraph.FontSize * zoom)
								formattedText.SetFontSize(run.FontSize * zoom, runStart, len);
							if (run.FontStyle != paragraph.FontStyle)
								formattedText.SetFontStyle(run.FontStyle, runStart, len);
							if (run.FontWeight != paragraph.FontWeight)
								formattedText.SetFontWeight(run.FontWeight, runStart, len);
							if (run.TextDecorations != paragraph.TextDecorations)
								formattedText.SetTextDecorations(run.TextDecorations, runStart, len);
							runStart += len;
						}

						formattedText.TextAlignment = paragraph.TextAlignment;
						// MaxTextWidth leaves out 10 pixels, which pairs with the 5-pixel x offset
						// used when drawing, so lines wrap with 5 pixels on each side.
						formattedText.MaxTextWidth = Math.Max(0, actualWidth - 10);
						formattedText.Trimming = TextTrimming.None;

						texts.Add(formattedText);
						positions.Add(pos);
						// Paragraphs stack vertically: each position is the sum of the heights
						// before it, and pos ends as the total text height.
						pos += formattedText.Height;
					}
				}

				// With actualHeight 100 and a text height of 60, Center gives an offset of 20 and
				// Bottom gives 40; text taller than the box gives a negative offset, which is
				// clamped to 0 so the text starts at the top.
				double offset = 0;
				if (textInfo.VerticalAlignment == VerticalAlignment.Center)
					offset = (actualHeight - pos) * .5;
				else if (textInfo.VerticalAlignment == VerticalAlignment.Bottom)
					offset = actualHeight - pos;
				double verticalOffset = offset < 0 ? 0 : offset;

				// Text is clipped to the box inset by padding plus border; the Pop after drawing
				// removes only this clip.
				context.PushClip(new RectangleGeometry(boundingCoords.Inflate(-padding.Left, -padding.Top, -padding.Right, -padding.Bottom)));

				for (int i = 0; i < texts.Count; i++)
				{
					context.DrawText(texts[i], new Point(5d + padding.Left, padding.Top + verticalOffset + positions[i]));
				}

				context.Pop();
			}

			if (border != null && !borderSize.IsClose(new Thickness()))
			{
				// The border is the box rectangle minus the rectangle inset by the border
				// thickness, filled as a ring with the border brush.
				var borderRect = Geometry.Combine(new RectangleGeometry(boundingCoords), new RectangleGeometry(boundingCoords.Inflate(-borderSize.Left, -borderSize.Top, -borderSize.Right, -borderSize.Bottom)), GeometryCombineMode.Exclude, null);
				context.DrawGeometry(border, null, borderRect);
			}

			// Together with the conditional pop below, these pops match the frame clip, the
			// optional opacity and the transform pushed earlier.
			context.Pop();
			context.Pop();

			if (textInfo.Opacity < .999)
				context.Pop();
		}

		/// <summary>
		/// Creates a visual holding the box's current content; later redraws go through
		/// UpdateBoxes.
		/// </summary>
		private DrawingVisual CreateDrawingVisual(TextBoxInfo textBoxInfo)
		{
			var drawingVisual = new DrawingVisual();
			var drawingContext = drawingVisual.RenderOpen();
			DrawVisualText(drawingContext, textBoxInfo);
			drawingContext.Close();
			return drawingVisual;
		}
	}
}
