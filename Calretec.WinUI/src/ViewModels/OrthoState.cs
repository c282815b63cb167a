/*
 * Decodes one picture file for full-resolution viewing and cuts the decoded bitmap into a grid of
 * tiles, recording progress in OrthoPhase and OrthoScaleMode. Ortho_DecodeAndTexture must start in
 * OrthoInit: it opens the file under a file lock, runs a pyramid decode command and, on success,
 * calls Ortho_MakeTextures, which requires OrthoProcessed. Tiles are cropped in parallel on worker
 * threads, while texture preparation and the final placement into moImageArray run on the view's
 * UI thread. Dispose sets a flag, aborts the decode and resets the phase; work still running
 * checks the flag, skips tiling or discards its tiles, and finishes in OrthoInit.
 */
using GraphicProcessor;
using GraphicProcessor.Commands;
using System.Collections.Concurrent;
using System.Windows.Media.Imaging;
using Calretec.Models;
using uCoreServices;
using uCoreServices.Interfaces;
using Calretec.BusinessLogic;
using static Calretec.BusinessLogic.OrthoView;
using uCoreServices.Enumerations;
using uStorage.Data;
using Windows.Graphics.DirectX;
using static GraphicProcessor.Providers.GraphicDecode_WinLinux_TurboJpeg;
using GraphicProcessor.Providers;
using System.Diagnostics.CodeAnalysis;
using Point = System.Windows.Point;
using Microsoft.UI.Input;
using System.Drawing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using CommunityToolkit.WinUI.Controls;
using Calretec.WinUI;

namespace Calretec.WinUI.ViewModels;

public class OrthoState : IDisposable
{
	/// <summary>
	/// Moves OrthoInit, OrthoProcessing, OrthoProcessed, OrthoTextureing, OrthoComplete; becomes
	/// OrthoError when no bitmap exists or tiling throws.
	/// </summary>
	public OrthoPhase OrthoPhase;
	public GraphicCmd_PyramidDecode cmdDecode;
	public IPictureFile PictureFile;
	public uPhoto.Controls.ThumbInfo Thumbnail;
	public OrthoScaleMode OrthoScaleMode;
	/// <summary>
	/// Stream, decode and access-violation failures record ArgumentIsNull here; failures inside
	/// Ortho_MakeTextures only set OrthoError.
	/// </summary>
	public FileError FileErrorKind;
	public System.Drawing.Size BitmapSize;

	/// <summary>
	/// Tile grid size; the last column or row is partial when the bitmap size is not a multiple of
	/// the tile width.
	/// </summary>
	public int ColumnCount;
	public int RowCount;
	/// <summary>
	/// Set only after a successful decode.
	/// </summary>
	public byte[] IccProfile;

	private bool isDisposed;

	public ManualResetEventSlim IsReadyEvent = new ManualResetEventSlim(false);
	/// <summary>
	/// Indexed [column, row] and filled on the UI thread by MissingHighLevels, so cells stay null
	/// until then.
	/// </summary>
	public OrthoTile[,] moImageArray;

	public void Ortho_MakeTextures(OrthoState state, ImageView View)
	{
		// Calling this twice throws, because the phase moves on right below.
		if (state.OrthoPhase != OrthoPhase.OrthoProcessed)
			throw new InvalidOperationException("OrthoDrawMap != file_processing");

		// Set state
		state.OrthoPhase = OrthoPhase.OrthoTextureing;

		// 01 Create texture
		int tileWidth = uPhoto.BasicConstant.OrthoQuadSize;

		// A decode that produced no bitmap ends in OrthoError with no tiles.
		var bmp = state.cmdDecode?.Output?.Bitmap;
		if (bmp == null)
		{
			state.OrthoPhase = OrthoPhase.OrthoError;
			return;
		}
		var bmpWidth = bmp.PixelWidth;
		var bmpHeigth = bmp.PixelHeight;
		state.BitmapSize = new Size(bmpWidth, bmpHeigth);
		// Ceiling division: with a tile width of 256 and a bitmap 1000 pixels wide, 1000 % 256 =
		// 232, so 3 + 1 = 4 columns.
		state.ColumnCount = bmpWidth % tileWidth > 0 ?
			(bmpWidth / tileWidth) + 1 : bmpWidth / tileWidth;
		state.RowCount = bmpHeigth % tileWidth > 0 ?
			(bmpHeigth / tileWidth) + 1 : bmpHeigth / tileWidth;

		// Boundary measurements
		var indexMaxX = bmpWidth % tileWidth > 0 ? state.ColumnCount - 1 : -1;
		// Index of the partial last column or row, or -1 when the size divides evenly so no index
		// matches and every tile is full size; in the 1000-pixel example indexMaxX is 3 and that
		// column is 232 wide.
		var indexMaxY = bmpHeigth % tileWidth > 0 ? state.RowCount - 1 : -1;

		// Set total texture count
		state.moImageArray = new OrthoTile[state.ColumnCount, state.RowCount];

		// The crop below assumes 4 bytes per pixel, so any other pixel format is converted to
		// Bgra32 first.
		var format = bmp.Format == System.Windows.Media.PixelFormats.Bgra32 ?
			bmp : new FormatConvertedBitmap(bmp, System.Windows.Media.PixelFormats.Bgra32, null, 0);
		// Freezing lets the parallel workers read the bitmap from other threads.
		format.Freeze();

		int stride = tileWidth * 4;

		// Pregenerate all
		var done = new ManualResetEventSlim(false);
		// PrepareTextures must run on the view's UI thread; from any other thread it is enqueued,
		// and this thread waits on done until it has run.
		if (View.DispatcherQueue.HasThreadAccess)
		{
			OrthoTile.PrepareTextures(state.RowCount * state.ColumnCount);
			done.Set();
		}
		else
			View.DispatcherQueue.TryEnqueue(() =>
			{
				OrthoTile.PrepareTextures(state.RowCount * state.ColumnCount);
				done.Set();
			});
		var tiles = new ConcurrentBag<OrthoTile>();
		done.Wait();

		try
		{
			// Tiles are numbered row by row: with 4 columns, i = 6 gives x = 2, y = 1.
			Parallel.For(0, state.RowCount * state.ColumnCount,
					new ParallelOptions
					{
						MaxDegreeOfParallelism = Environment.ProcessorCount
					},
				i =>
				{
					// Make tiles
					var x = i % state.ColumnCount;
					var y = i / state.ColumnCount;
					var twidth = x == indexMaxX ? bmpWidth % tileWidth : tileWidth;
					var theight = y == indexMaxY ? bmpHeigth % tileWidth : tileWidth;

					// Crop one block
					var pixels = new byte[twidth * theight * 4];
					format.CopyPixels(new System.Windows.Int32Rect(
						x * tileWidth, y * tileWidth,
						twidth, theight),
						pixels, twidth * 4, 0);

					// Image
					var bitmapTile = new WriteableBitmap(twidth, theight, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
					bitmapTile.WritePixels(new System.Windows.Int32Rect(0, 0, twidth, theight), pixels, twidth * 4, 0);
					// Frozen, so the view reads the tile's pixels on the UI thread to make its texture.
					bitmapTile.Freeze();

					// Pixel origin of the tile, later divided by the tile width to recover its
					// grid cell.
					var coordinate = new System.Drawing.Point(x * tileWidth, y * tileWidth);

					var tile = new OrthoTile(state, bitmapTile, twidth, theight, coordinate);

					// Workers add tiles concurrently and in no fixed order, which is why each tile
					// carries its coordinate.
					tiles.Add(tile);
				});

			// When enqueued, this method returns while the phase is still OrthoTextureing; the
			// phase is finished only in MissingHighLevels.
			if (View.DispatcherQueue.HasThreadAccess)
				MissingHighLevels(state, tiles, tileWidth, View);
			else
				View.DispatcherQueue.TryEnqueue(() => MissingHighLevels(state, tiles, tileWidth, View));
		}
		catch
		{
			// Any exception from cropping or enqueueing falls back to the background cache.
			state.OrthoScaleMode = OrthoScaleMode.OrthoBgCache;
			state.OrthoPhase = OrthoPhase.OrthoError;
		}
	}

	void MissingHighLevels(OrthoState state, ConcurrentBag<OrthoTile> tiles, int tileWidth, ImageView view)
	{
		// After a Dispose, each tile is still written to its cell and then disposed.
		tiles.ToList().ForEach(p =>
		{
			state.moImageArray[p.Coordinate.X / tileWidth, p.Coordinate.Y / tileWidth] = p;
			if (state.isDisposed)
			{
				p.Dispose();
				return;
			}
		});

		// Disposal during tiling ends in OrthoBgCache and OrthoInit with no refresh; otherwise the
		// view switches to hi-res and is refreshed.
		state.OrthoScaleMode = state.isDisposed ? OrthoScaleMode.OrthoBgCache : OrthoScaleMode.OrthoHiRes;
		state.OrthoPhase = state.isDisposed ? OrthoPhase.OrthoInit : OrthoPhase.OrthoComplete;
		if (!state.isDisposed)
			view?.RefreshIfSkipped();
	}

	/// <summary>
	/// Decodes and tiles on the calling thread; with skipTexturing, or when the decode fails, it
	/// stops at OrthoProcessed with OrthoBgCache.
	/// </summary>
	public void Ortho_DecodeAndTexture(OrthoState state, ImageView View, bool skipTexturing = false)
	{
		if (state.OrthoPhase != OrthoPhase.OrthoInit)
			throw new InvalidOperationException("OrthoPhase != file_init");

		// Set state
		state.OrthoPhase = OrthoPhase.OrthoProcessing;

		// The cast requires PictureFile to be the storage PictureFile type.
		var vFilePath = uStorage.DB.DBInstance.Executor.Pic_GetFullFilePath((uStorage.Data.PictureFile)state.PictureFile);

		// Proper file paths
		var vFull = new uCoreServices.FAL.FileInfoExt(vFilePath);

		// Lock & work
		using (uCoreServices.FileLock.Wait(vFull.FullName))
		{
			// Open source
			System.IO.Stream strm = null;
			// A file that cannot be opened ends at OrthoProcessed and the background cache without
			// any decode.
			try { strm = uCoreServices.FAL.FAL.GetFileStream(vFull); }
			catch
			{
				state.OrthoPhase = OrthoPhase.OrthoProcessed;
				state.OrthoScaleMode = OrthoScaleMode.OrthoBgCache;
				state.FileErrorKind = FileError.ArgumentIsNull;
				return;
			}

			// Wic JPEG load and processing
			state.cmdDecode = GraphicCmd_PyramidDecode.ForViewing(
				vFull,
				new Size(state.PictureFile.MetaDataArray.Width, state.PictureFile.MetaDataArray.Height),
				Settings.ProjectSettings.ImageProcessing.RAWFullDecode);
			// The picture is turned upright by its EXIF orientation, as its thumbnail is.
			state.cmdDecode.Input.Metadata = state.PictureFile.MetaDataArray;

			if (uCoreServices.FAL.FAL.GetFileFormat(vFull) == BinaryFormat.WicRAW)
				state.cmdDecode.Input.SkipColorConversion = true;

			// Run command; the stream is closed even when the command throws
			try
			{
				GraphicProcessor.Commands.CommandBase.RunCommand(state.cmdDecode);
			}
			finally
			{
				strm.Close();
			}

			// Set state
			state.OrthoPhase = OrthoPhase.OrthoProcessed;
			// The background cache stays in use until tiling succeeds, even after a successful
			// decode.
			state.OrthoScaleMode = OrthoScaleMode.OrthoBgCache;

			// Pass ICC profile
			if (state.cmdDecode.Result == ResultCode.Success)
			{
				// Get ICC profile
				state.IccProfile = state.cmdDecode.Output?.IccProfile;

				// Make tile pyramid
				if (!(skipTexturing || isDisposed))
				{
					// A Dispose that arrives while the decode runs skips tiling.
					try
					{
						Ortho_MakeTextures(state, View);
					}
					catch (AccessViolationException)
					{
						// An access violation while tiling is recorded as a file error, and
						// OrthoScaleMode stays at OrthoBgCache.
						state.FileErrorKind = FileError.ArgumentIsNull;
						return;
					}

					// Update state: the hi-res tiles are used only when tiling did not fail
					if (state.OrthoPhase != OrthoPhase.OrthoError)
						state.OrthoScaleMode = OrthoScaleMode.OrthoHiRes;
				}
			}
			else
				state.FileErrorKind = FileError.ArgumentIsNull;
		}
	}

	/// <summary>
	/// May arrive while the decode or tiling is still running; the flag is read by
	/// Ortho_DecodeAndTexture and MissingHighLevels to drop the remaining work.
	/// </summary>
	public void Dispose()
	{
		isDisposed = true;
		// Nothing is aborted when no decode command has been created.
		cmdDecode?.Abort();
		OrthoPhase = OrthoPhase.OrthoInit;
	}
}
