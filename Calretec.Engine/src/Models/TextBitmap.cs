/*
 * Draws rich-text boxes over the pixels that the base class copies from its source. For each box,
 * the code works out the pixel rectangle it covers after scale, rotation and translation, and
 * keeps only the part inside the requested rectangle. That part is drawn into a DrawingVisual:
 * background, paragraphs laid out as FormattedText with per-run formatting and vertical alignment,
 * then the border. The visual is rasterized to Pbgra32, converted to premultiplied 128-bit float,
 * optionally into ProPhotoRGB, and composited over the buffer.
 */
using Calretec.Imaging.BitmapSources;
using Calretec.Engine.Models;
using Calretec.Imaging;
using System;
using System.Collections.Generic;
using System.Colorimetry;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Calretec.Engine.Models
{
	public class TextBitmap : ChainedBitmap
	{
		private ICCProfile _ICCProfile;
		private List<TextData> _TextData;
		private double _textScale;
		private bool _isProPhotoRGB;

		public TextBitmap(BitmapSource source, IEnumerable<TextData> textBoxes, double scale, bool isProPhotoRGB = true) : base(source)
		{
			// A profile taken from a Bgr24 color context serves as the source profile when
			// rendered text is converted to ProPhotoRGB.
			_ICCProfile = new ICCProfile(new ColorContext(PixelFormats.Bgr24).GetProfileBytes());
			_isProPhotoRGB = isProPhotoRGB;
			_textScale = scale;
			// The boxes are copied into a new list, so later changes to the caller's sequence do
			// not affect rendering.
			_TextData = [.. textBoxes];
		}

		public new TextBitmap Clone()
		{
			return (TextBitmap)base.Clone();
		}

		public new TextBitmap CloneCurrentValue()
		{
			return (TextBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// The base copy runs first; text is then blended over the pixels it wrote.
		/// </summary>
		protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

			foreach (var tb in _TextData)
			{
				// if any intersection was found, copy the pixels
                Rect bbox = new Rect(0, 0, tb.Width, tb.Height);
				var center = bbox.Center();

				var t = new CompositeTransform() { TranslateX = tb.TranslateX, TranslateY = tb.TranslateY, ScaleX = tb.ScaleX, ScaleY = tb.ScaleY, Rotation = tb.Angle };
				var m = t.Value;
				// Prepending -center and appending +center makes the scale and rotation act about
				// the box center; translation still applies on top.
				m.TranslatePrepend(-center.X, -center.Y);
				m.Translate(center.X, center.Y);
				// The transformed box's axis-aligned bounds are rounded outward to whole pixels,
				// so partly covered edge pixels are included.
				var target = m.Transform(bbox).AsInt32RectRoundOut();

				// Only the overlap with the requested rectangle is rendered; a box entirely
				// outside is skipped.
				var visiblePart = target.Intersect(sourceRect);
				if (!visiblePart.IsEmpty && visiblePart.Height > 0)
				{
					// Offsets of the visible part within the output buffer; for example,
					// sourceRect.X 100 and visiblePart.X 130 give dstX 30.
					var dstX = visiblePart.X - sourceRect.X;
					var dstY = visiblePart.Y - sourceRect.Y;
					var srcBytesPerPixel = Format.BytesPerPixel();

					var rt = new RotateTransform(tb.Angle, center.X, center.Y);
					// layout the whole bounding box in memory
					var boundingBox = rt.TransformBounds(bbox);
					var rtb = new DrawingVisual();
					var dc = rtb.RenderOpen();
					// Shifts the drawing so the visible part's top-left lands at the render
					// target's origin; a box cut off by 20 pixels on the left is moved a further
					// 20 pixels left.
					dc.PushTransform(new TranslateTransform(-boundingBox.X - (visiblePart.X - target.X), -boundingBox.Y - (visiblePart.Y - target.Y)));
					dc.PushTransform(rt);
					// Thickness is a struct, so adding the border widths changes this local copy
					// and not tb.Padding.
					var padding = tb.Padding;
					padding.Left += tb.BorderThickness.Left;
					padding.Top += tb.BorderThickness.Top;
					padding.Right += tb.BorderThickness.Right;
					padding.Bottom += tb.BorderThickness.Bottom;
					if (tb.Background != null)
					{
						dc.DrawRectangle(tb.Background, null, bbox);
					}
					var availableHeight = tb.Height - padding.Height();
					var availableWidth = tb.Width - padding.Width();

					// Text layout is skipped when padding and border leave no positive content
					// area; background and border are still drawn.
					if (availableHeight > 0 && availableWidth > 0)
					{
                        FlowDocument fd = new FlowDocument();
                        if (!string.IsNullOrEmpty(tb.XamlText))
                        {
                            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(tb.XamlText)))
                            {
                                // Text starting with '{' is loaded as RTF, anything else as XAML.
                                new TextRange(fd.ContentStart, fd.ContentEnd).Load(ms,
                                    tb.XamlText[0] == '{' ? DataFormats.Rtf : DataFormats.Xaml);
                            }
                        }

                        var y = 0.0;

                        var paragraphs = new List<FormattedText>();
                        var positions = new List<double>();
						foreach (var b in fd.Blocks)
						{
							if (b is Paragraph paragraph)
							{
								// The queue flattens nested Spans into a list of Runs; other
								// inline kinds add no formatting overrides.
								var context = new Queue<Inline>();
                                var text = new FormattedText(
                                    new TextRange(paragraph.ContentStart, paragraph.ContentEnd).Text,
                                    System.Globalization.CultureInfo.CurrentCulture,
                                    FlowDirection.LeftToRight,
                                    new Typeface(paragraph.FontFamily.Source),
                                    paragraph.FontSize * _textScale,
                                    paragraph.Foreground);
                                text.SetFontStyle(paragraph.FontStyle);
                                text.SetFontWeight(paragraph.FontWeight);
                                text.SetTextDecorations(paragraph.TextDecorations);
                                var runs = new List<Run>();
								paragraph.Inlines.ForEach(o => context.Enqueue((Inline)o));
                                while (context.Count > 0)
                                {
                                    var i = context.Dequeue();
                                    if (i is Run run) runs.Add(run);
									else if (i is Span span) span.Inlines.ForEach(o => context.Enqueue((Inline)o));
								}
								// Running character offset that maps each run onto its range in
								// the paragraph's plain text.
								var index = 0;
								foreach (var run in runs)
								{
									var length = run.Text.Length;
									if (run.FontFamily != paragraph.FontFamily) text.SetFontFamily(run.FontFamily, index, length);
									if (run.Foreground != paragraph.Foreground) text.SetForegroundBrush(run.Foreground, index, length);
									if (run.FontSize != paragraph.FontSize * _textScale) text.SetFontSize(run.FontSize * _textScale, index, length);
									if (run.FontStyle != paragraph.FontStyle) text.SetFontStyle(run.FontStyle, index, length);
									if (run.FontWeight != paragraph.FontWeight) text.SetFontWeight(run.FontWeight, index, length);
									if (run.TextDecorations != paragraph.TextDecorations) text.SetTextDecorations(run.TextDecorations, index, length);
									index += length;
                                }
								text.TextAlignment = paragraph.TextAlignment;
								// Width is reduced by 10 to match the 5-pixel left inset used when
								// drawing, and clamped at zero.
								text.MaxTextWidth = Math.Max(0, availableWidth - 10);
								text.Trimming = TextTrimming.None;
								paragraphs.Add(text);
								positions.Add(y);
								// Paragraphs are stacked with no spacing; y ends as the total text
								// height used for alignment.
								y += text.Height;
							}
						}
						var yoffset = 0.0;
						// With availableHeight 100 and text height 60, Center gives offset 20 and
						// Bottom gives 40; text taller than the area gets a negative offset,
						// clamped to 0 below.
						if (tb.VerticalAlignment == VerticalAlignment.Center) yoffset = (availableHeight - y) * 0.5;
						else if (tb.VerticalAlignment == VerticalAlignment.Bottom) yoffset = availableHeight - y;
						var finalOffset = yoffset < 0 ? 0 : yoffset;

						// clip to the text box bounds
						dc.PushClip(new RectangleGeometry(bbox.Inflate(-padding.Left, -padding.Top, -padding.Right, -padding.Bottom)));
						// draw the formatted paragraphs
						for (var i = 0; i < paragraphs.Count; i++)
						{
							dc.DrawText(paragraphs[i], new Point(5 + padding.Left, padding.Top + finalOffset + positions[i]));
						}
						// Removes the clip so the border is drawn outside the padded content area.
						dc.Pop();
                    }
					if (tb.Border != null)
					{
						var outerRect = new RectangleGeometry(bbox);
						var innerRect = new RectangleGeometry(bbox.Inflate(-tb.BorderThickness.Left, -tb.BorderThickness.Top, -tb.BorderThickness.Right, -tb.BorderThickness.Bottom));
						// The border is the ring between the box and the box inset by the border
						// thickness on each side.
						var outline = Geometry.Combine(outerRect, innerRect, GeometryCombineMode.Exclude, null);
						dc.DrawGeometry(tb.Border, null, outline);
					}
					// These two pops match the rotation and translation pushed before drawing
					// began.
					dc.Pop();
					dc.Pop();

					dc.Close();


					rtb.Opacity = tb.Opacity;
					// Sized to the visible part only, at 96 DPI so one drawing unit maps to one
					// pixel.
					var bmapt = new RenderTargetBitmap(visiblePart.Width, visiblePart.Height, 96, 96, PixelFormats.Pbgra32);
					bmapt.Render(rtb);
					if (_isProPhotoRGB)
					{
						// The rendered text is color-converted from the Bgr24 profile into
						// ProPhotoRGB as premultiplied floats before blending.
						var mem = new MemoryBitmap(new ColorTransformedBitmap(bmapt, _ICCProfile, ColorSpaces.ProPhotoRGB, PixelFormats.Prgba128Float), 16, new Int32Size(16, 1));
						mem.Freeze();
						var alpha = new float4(1, 1, 1, (float)Math.Pow(tb.Opacity, 1.8));
						// blend the text over the buffer
						var pSrcBase = mem.Buffer;
						var srcStride = mem.Stride;
						for (var y = 0; y < visiblePart.Height; y++)
						{
							var pSrc = (float4*)(pSrcBase + y * srcStride);
							// Destination pixels are 16 bytes each, so dstX is scaled by 16 within
							// the row selected by y + dstY.
							var pDst = (float4*)(buffer + (y + dstY) * stride + dstX * 16);
							for (var x = 0; x < visiblePart.Width; x++)
							{
								var src = *pSrc++;
								*pDst = src + *pDst * (1 - src.W);
								pDst++;
							}
						}
					}
					else
					{
						// Other path: Pbgra32 pixels are format-converted to premultiplied 128-bit
						// float pixels with no color profile conversion.
						var pt = new IppImage(new FormatConvertedBitmap(bmapt, PixelFormats.Prgba128Float, null, 0), bmapt.Bounds());
						// blend the text over the buffer
						var pSrcBase = pt.Buffer;
						var srcStride = pt.Stride;
						for (var y = 0; y < visiblePart.Height; y++)
						{
							var pSrc = (float4*)(pSrcBase + y * srcStride);
							var pDst = (float4*)(buffer + (y + dstY) * stride + dstX * 16);
							for (var x = 0; x < visiblePart.Width; x++)
							{
								var src = *pSrc++;
								*pDst = src + *pDst * (1 - src.W);
								pDst++;
							}
						}
						// The converted image is released once its pixels have been blended.
						pt.Dispose();
					}
				}
            }
        }

		protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		}


	}
}
