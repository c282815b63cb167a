/*
 * Shows a photo frame's tiles on a Win2D swap chain placed in SwapChainHost, outlines the visible
 * faces on top, and passes the slideshow buttons and menu choices on to the view model. On first
 * load it creates the swap chain panel, asks the view model to open the photo, then sizes the
 * buffers and draws. Resizes draw again through Refresh, which drops a call that arrives while a
 * draw is running. A draw that cannot show the finished frame sets _refreshNeeded so that
 * RefreshIfSkipped can draw later. Tile textures are cached per frame and disposed when the frame
 * changes, when the swap chain is released or when the device is lost.
 */
using CommunityToolkit.WinUI.Animations;
using GraphicProcessor;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Markup;
using Calretec.BusinessLogic;
using Calretec.WinUI.ViewModels;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Numerics;
using System.Threading;
using uPhoto;
using Windows.UI;

namespace Calretec.WinUI
{
	public partial class ImageView : ImageViewProxy, IComponentConnector
	{
		/// <summary>
		/// Swap chains and tile textures are created on this device, and _device_DeviceLost
		/// replaces it.
		/// </summary>
		protected CanvasDevice _device;
		protected CanvasSwapChainPanel _swapChainPanel;
		protected CanvasSwapChain _swapChain;
		/// <summary>
		/// Set while _device_DeviceLost rebuilds the swap chain; resizing and Refresh return at
		/// once while it is set.
		/// </summary>
		private bool _isDeviceBusy;
		/// <summary>
		/// Makes ImageView_Loaded run once until ReleaseSwapChain clears it, so a repeated Loaded
		/// adds no second panel.
		/// </summary>
		private bool _isLoaded;
		private ImplicitAnimationSet _showAnimations;
		private ImplicitAnimationSet _hideAnimations;
		private string _noFile = ResourceStrings.ImageView.No_File;
		private string _fileIsCorrupted = ResourceStrings.ImageView.File_is_corrupted;
		private string _videoDurationLabel = ResourceStrings.ImageView.Video_duration;
		/// <summary>
		/// Set for the length of a draw in Refresh; a Refresh that finds it set is dropped, not
		/// queued.
		/// </summary>
		private readonly ManualResetEventSlim _drawing = new(false);
		public ImageView(ImageViewModel m) : base(m)
		{
			InitializeComponent();
			foreach (var item in MenuFlyoutItem2.Items.OfType<RadioMenuFlyoutItem>())
			{
				// Each item's Tag must hold an integer as a string (the interval), or int.Parse
				// throws; the item's text is formatted from that number.
				item.Text = ImageViewModel.FormatSlideshowInterval(int.Parse((string)item.Tag));
			}
			Loaded += ImageView_Loaded;
			// A right click opens the photo's context menu.
			SwapChainHost.RightTapped += (_, e) => SharedMenu.Show(SwapChainHost, e.GetPosition(SwapChainHost));
			SwapChainHost.SizeChanged += ImageView_SizeChanged;
			ImageView_SizeChanged();
			var mtc = new MyTransportControls
			{
				IsNextTrackButtonVisible = false,
				IsPreviousTrackButtonVisible = false,
				IsStopButtonVisible = false,
				IsStopEnabled = true
			};
			MediaPlayer.TransportControls = mtc;
			MediaPlayer.AreTransportControlsEnabled = true;
		}
		/// <summary>The photo is decoded each time the viewer loads (a viewer shown again decodes it anew).</summary>
		public virtual void OnLoad(RoutedEventArgs e) => ViewModel.Open();

		private void ImageView_SizeChanged()
		{
			// The slide-in offset uses ActualHeight as it is when this runs. Once built, these
			// sets are not rebuilt when the view resizes.
			_showAnimations = new ImplicitAnimationSet
			{
				new OpacityAnimation
				{
					Duration = TimeSpan.FromSeconds(0.35),
					From = 0F,
					To = 1F
				},
				new TranslationAnimation
				{
					Duration = TimeSpan.FromSeconds(0.4),
					From = $"0,0,{-this.ActualHeight}",
					To = "0,0,0"
				}
			};
			// Hiding fades the slideshow panel out over 0.4 s while its Height shrinks to 30 over
			// 0.35 s.
			_hideAnimations = new ImplicitAnimationSet
			{
				new OpacityAnimation
				{
					Duration = TimeSpan.FromSeconds(0.4),
					To = 0
				},
				new ScalarAnimation
				{
					Target = nameof(SlideshowPanel.Height),
					Duration = TimeSpan.FromSeconds(0.35),
					To = 30
				}
			};
			Implicit.SetShowAnimations(this.SlideshowPanel, _showAnimations);
			Implicit.SetHideAnimations(this.SlideshowPanel, _hideAnimations);
		}
		private void ImageView_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// The size is in device-independent units, matching the DPI the swap chain was created
			// with.
			if (_isDeviceBusy) return;
			var size = new Windows.Foundation.Size(ActualWidth, ActualHeight);

			// Zero sizes occur before layout; this overload is also called with null arguments at
			// the end of loading.
			if (size.Width > 0 && size.Height > 0 && _swapChainPanel is not null)
			{
				_swapChainPanel.SwapChain.ResizeBuffers(size);
				Refresh();
			}
		}

		private void ImageView_Loaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded) return;
			_isLoaded = true;

			_device = CanvasDevice.GetSharedDevice();
			var rasterizationScale = this.XamlRoot.RasterizationScale;
			var size = new Windows.Foundation.Size(
				Convert.ToInt32(this.ActualWidth * rasterizationScale),
				Convert.ToInt32(ActualHeight * rasterizationScale));

			// Starts at 200×200 with DPI 96 × scale, two buffers and premultiplied alpha; the
			// ImageView_SizeChanged call at the end of loading sets the real size.
			_swapChainPanel = new()
			{
				VerticalAlignment = VerticalAlignment.Stretch,
				HorizontalAlignment = HorizontalAlignment.Stretch,
				SwapChain = new(_device,
					Convert.ToSingle(200),
					Convert.ToSingle(200),
					Convert.ToSingle(96.0d * rasterizationScale),
					Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized,
					2,
					CanvasAlphaMode.Premultiplied)
			};
			SwapChainHost.Children.Add(_swapChainPanel);

			// The photo is opened before the first resize and draw. If its frame is not complete
			// yet, that draw shows only the background and marks the refresh as skipped.
			OnLoad(e);
			ImageView_SizeChanged(null, null);
		}
		public override void NavigatedFrom()
		{
			ViewModel.Dispose();
			FilmStripGL.Dispose();
			ReleaseSwapChain();
		}
		private void ReleaseSwapChain()
		{
			// The field is cleared first, so Refresh and SizeChanged find no panel and return.
			// _swapChain is disposed separately only when device loss has made it a different
			// object from the panel's, which avoids disposing one object twice.
			var swapChainPanel = _swapChainPanel;
			_swapChainPanel = null;
			CanvasSwapChain swapChain = null;
			if (swapChainPanel != null)
			{
				swapChain = swapChainPanel.SwapChain;
				swapChainPanel.SwapChain = null;
				SwapChainHost.Children.Remove(swapChainPanel);
			}
			swapChain?.Dispose();
			ClearTextures();
			if (!ReferenceEquals(_swapChain, swapChain))
			{
				_swapChain?.Dispose();
			}
			_swapChain = null;
			_isLoaded = false;
		}
		/// <summary>
		/// Draws the photo once its frame has made the tiles: each tile at its place in the picture,
		/// which is drawn at the view model's scale (fitted while it is 0) from the middle of the
		/// view, moved by its shift. Until then only the background, and the draw counts as skipped,
		/// so the frame's completion draws again.
		/// </summary>
		public virtual void OnDrawContent(CanvasDrawingSession ds)
		{
			ds.Clear(ViewModel.BackgroundColor);
			OrthoState frame = ViewModel.CurrentFrame;
			if (frame.OrthoPhase != OrthoView.OrthoPhase.OrthoComplete || frame.OrthoScaleMode != OrthoView.OrthoScaleMode.OrthoHiRes)
			{
				_refreshNeeded = true;
				return;
			}
			// Textures are keyed by tile, so a new frame object frees every texture of the old
			// one.
			if (!ReferenceEquals(_texturedFrame, frame))
			{
				ClearTextures();
				_texturedFrame = frame;
			}
			double pixels = XamlRoot?.RasterizationScale ?? 1;
			// Drawing is in pixels, so the size is scaled: 800 wide at scale 1.5 gives 1200
			// pixels.
			double width = _swapChainPanel.SwapChain.Size.Width * pixels, height = _swapChainPanel.SwapChain.Size.Height * pixels;
			System.Drawing.RectangleF picture = ImageViewModel.PictureRect(frame.BitmapSize, ViewModel.Scale, ViewModel.Shift, width, height);
			// A 4000-pixel-wide bitmap fitted to 1200 gives 0.3, so a tile at X 1024 and 512 wide
			// lands at picture.X + 307.2 and is 153.6 wide.
			double scale = picture.Width / frame.BitmapSize.Width;
			foreach (OrthoView.OrthoTile tile in frame.moImageArray)
			{
				var target = new Windows.Foundation.Rect(picture.X + tile.Coordinate.X * scale, picture.Y + tile.Coordinate.Y * scale, tile.Width * scale, tile.Height * scale);
				// Tiles wholly outside the view are skipped and get no texture.
				if (target.Right > 0 && target.Bottom > 0 && target.Left < width && target.Top < height)
				{
					ds.DrawImage(TextureOf(tile), target, new Windows.Foundation.Rect(0, 0, tile.Width, tile.Height));
				}
			}
			// The faces, each a frame at its place on the picture (their rectangles are fractions of it).
			foreach (GLRect face in ViewModel.Faces.Where(f => f.Visible))
			{
				ds.DrawRectangle(new Windows.Foundation.Rect(picture.X + face.Rectangle.X * picture.Width, picture.Y + face.Rectangle.Y * picture.Height,
					face.Rectangle.Width * picture.Width, face.Rectangle.Height * picture.Height), Microsoft.UI.Colors.White, 2);
			}
		}

		// The textures of the tiles of the frame drawn, made on the device as they are first drawn.
		private readonly System.Collections.Generic.Dictionary<OrthoView.OrthoTile, CanvasBitmap> _textures = new();
		private OrthoState _texturedFrame;

		private CanvasBitmap TextureOf(OrthoView.OrthoTile tile)
		{
			// Copies the tile's four-byte pixels with a stride of Width × 4 and builds the texture
			// on the current device once per tile.
			if (!_textures.TryGetValue(tile, out CanvasBitmap texture))
			{
				var pixels = new byte[tile.Width * tile.Height * 4];
				tile.Bitmap.CopyPixels(pixels, tile.Width * 4, 0);
				texture = _textures[tile] = CanvasBitmap.CreateFromBytes(_device, pixels, tile.Width, tile.Height,
					Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized);
			}
			return texture;
		}

		private void ClearTextures()
		{
			foreach (CanvasBitmap texture in _textures.Values)
			{
				texture.Dispose();
			}
			_textures.Clear();
			// With no frame recorded, the next draw records its frame again.
			_texturedFrame = null;
		}
		/// <summary>
		/// RefreshIfSkipped redraws only while this is set.
		/// </summary>
		private volatile bool _refreshNeeded;
		public void RefreshIfSkipped()
		{
			if (_refreshNeeded)
			{
				Refresh();
			}
		}
		public void Refresh()
		{
			if (_swapChainPanel == null) return;
			if (_isDeviceBusy) return;
			if (!_drawing.IsSet)
			{
				try
				{
					_drawing.Set();
					// In the Idle phase nothing is drawn and the refresh is marked as skipped.
					if (ViewModel.CurrentFrame.OrthoPhase != OrthoView.OrthoPhase.Idle)
					{
						// Cleared before drawing; OnDrawContent sets it again if the frame is not
						// complete.
						_refreshNeeded = false;
						using (var ds = _swapChainPanel.SwapChain
							.CreateDrawingSession(Color.FromArgb(255, 0, 0, 255)))
						{
							ds.Units = CanvasUnits.Pixels;
							OnDrawContent(ds);
						}
						// Presents without waiting for a vertical blank.
						_swapChainPanel.SwapChain.Present(0);
					}
					else
					{
						_refreshNeeded = true;
					}
				}
				catch (Exception ex)
				{
					// Device loss is announced through a message. Any other error just drops this
					// draw.
					if (_device.IsDeviceLost(ex.HResult))
					{
						Messages.Instance.Publish(new DeviceLost());
					}
					return;
				}
				finally
				{
					// Reset in finally so a failed draw does not block later ones.
					_drawing.Reset();
				}
			}
		}
		protected void _device_DeviceLost()
		{
			// Guards against re-entry; the flag also keeps resizing and Refresh out while the
			// rebuild runs.
			if (_isDeviceBusy) return;
			_isDeviceBusy = true;

			try
			{
				if (_swapChain != null)
				{
					_swapChain.Dispose();
					_swapChain = null;
				}
				// The textures belong to the lost device.
				ClearTextures();

				_device = CanvasDevice.GetSharedDevice();

				var w = (float)SwapChainHost.ActualWidth;
				var h = (float)SwapChainHost.ActualHeight;
				// A host with no size yet gets a 200×200 chain, as the first load does.
				if (w <= 0.0f || h <= 0.0f)
				{
					w = 200.0f;
					h = 200.0f;
				}

				_swapChain = new(_device,
					w,
					h,
					Convert.ToSingle(96.0d * this.XamlRoot.RasterizationScale),
					Windows.Graphics.DirectX.DirectXPixelFormat.B8G8R8A8UIntNormalized,
					2,
					CanvasAlphaMode.Premultiplied);
				this._swapChainPanel.SwapChain = _swapChain;
			}
			catch (Exception)
			{
				return;
			}
			finally
			{
				_isDeviceBusy = false;
			}
		}

		private void Slideshow_Interval(object sender, RoutedEventArgs e)
		{
			// Both the checked and the unchecked radio item raise this; only the checked one sends
			// its interval and text.
			if (sender is RadioMenuFlyoutItem menuItem)
			{
				if (menuItem.IsChecked)
				{
					ViewModel.SlideshowInterval(int.Parse(menuItem.Tag?.ToString()), menuItem.Text);
				}
			}
		}
		private void SlideshowBegin(object sender, RoutedEventArgs e)
		{
			// The slideshow buttons only forward to the view model.
			ViewModel.SlideshowBegin();
		}
		private void SlideshowBackward(object sender, RoutedEventArgs e)
		{
			ViewModel.SlideshowBackward();
		}
		private void SlideshowStartPause(object sender, RoutedEventArgs e)
		{
			ViewModel.SlideshowStartPause();
		}
		private void SlideshowForward(object sender, RoutedEventArgs e)
		{
			ViewModel.SlideshowForward();
		}
		private void SlideshowExit(object sender, RoutedEventArgs e)
		{
			ViewModel.SlideshowExit();
		}
	}
}
