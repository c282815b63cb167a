/*
 * Keeps a selection mask as an 8-bit indexed WriteableBitmap. Each byte is a selection level from
 * 0 to 255, shown through a palette as translucent red. Writes follow one pattern: Lock, change
 * the back buffer directly or through a helper, AddDirtyRect for each changed area, then Unlock.
 * The outermost Unlock rescans the pixels into a cached uniform value and raises Changed. Shapes
 * and gradients are first rendered white on black into a RenderTargetBitmap, then merged byte by
 * byte by a combiner chosen from the combine mode. Brush strokes keep a builder alive from a Begin
 * call, through repeated stroke calls, until EndBrush.
 */
using Calretec.Imaging.BitmapSources;
using Calretec.Imaging.Helpers;
using Calretec.Imaging.Memory;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace Calretec.Imaging
{
    /// <summary>
    /// 選択範囲を表すクラス
    /// </summary>
    public class AdjustmentsMask
    {

        /// <summary>
        /// PhotoClip用のマスクを作成する
        /// </summary>
        public static bool IsPhotoClip = false;

        #region コンストラクタ

        /// <summary>
        /// 別の選択範囲からコピーを作成する
        /// </summary>
        /// <param name="mask"></param>
        public AdjustmentsMask(AdjustmentsMask mask)
        {
            // The bitmap is copied through CloneCurrentValue, so the copy owns separate pixels.
            // Changed handlers, lock depth and pending dirty rects are not carried over; those
            // fields start fresh in the new instance.
            _value       = new int[256];
            _source      = mask._source.CloneCurrentValue();

            for (int i = 0 ; i < 256 ; i++)
            {
                _value[i] = mask._value[i];
            }
            _constant    = mask._constant;
        }

        /// <summary>
        /// サイズを指定して空の選択範囲を作成する。
        /// Bufferをクリアしていないので本来使用しないこと。
        /// </summary>
        /// <param name="pixelWidth"></param>
        /// <param name="pixelHeight"></param>
        public AdjustmentsMask(int pixelWidth, int pixelHeight)
        {
            _value       = new int[256];
            // _value[0] holds the pixel count, e.g. 640 × 480 gives 307200; the other 255 entries
            // stay zero.
            _value[0]    = pixelWidth * pixelHeight;
            _source      = new WriteableBitmap(pixelWidth, pixelHeight, 96, 96, PixelFormats.Indexed8, CreatePalette());
            // With _constant at 0, IsBlack and IsEmpty report true until an Unlock with dirty
            // rects rescans the real pixels.
            _constant    = 0;
        }

        /// <summary>
        /// 指定したビットマップソースの内容で選択範囲を作成する。
        /// </summary>
        /// <param name="source"></param>
        public AdjustmentsMask(BitmapSource source)
        {
            _value       = new int[256];
            _value[0]    = source.PixelWidth * source.PixelHeight;
            _source      = new WriteableBitmap(source.PixelWidth, source.PixelHeight, 96, 96, PixelFormats.Indexed8, CreatePalette());
            _constant    = 0;

            // Fill copies source pixels using this mask's stride, so the source needs one byte per
            // pixel and at least the mask's size. The Unlock inside Fill then sets _constant from
            // the copied content.
            Fill(source);
        }

        /// <summary>
        /// Builds the 256-entry palette that maps each stored byte to a display colour; the stored
        /// byte values themselves are unaffected.
        /// </summary>
        private BitmapPalette CreatePalette()
        {
            if (IsPhotoClip)
            {
                // PhotoClip layout: byte 0 shows as half-transparent red, byte 1 as
                // half-transparent green, and bytes 2 to 255 as fully transparent.
                Color[] palette = new Color[256];
                palette[0] = Color.FromArgb(127, 255, 0, 0);
                palette[1] = Color.FromArgb(127, 0, 255, 0);
                palette[2] = Colors.Transparent;
                palette[3] = Colors.Transparent;
                for (int i = 4 ; i < 256 ; i++)
                {
                    palette[i] = Colors.Transparent;
                }
                return new BitmapPalette(palette);
            }
            else
            {
                Color[] palette;
                // Alpha ramp: byte i shows as red with alpha i, so 0 is invisible, 128 about half
                // covered and 255 opaque red.
                var c = Colors.Red;
                palette = new Color[256];
                for (int i = 0 ; i < 256 ; i++)
                {
                    palette[i] = Color.FromArgb((byte)i, c.R, c.G, c.B);
                }
                return new BitmapPalette(palette);
            }
        }

        #endregion

        /// <summary>
        /// 画像の幅を返す。
        /// </summary>
        public int PixelWidth
        {
            get { return _source.PixelWidth; }
        }

        /// <summary>
        /// 画像の高さを返す。
        /// </summary>
        public int PixelHeight
        {
            get { return _source.PixelHeight; }
        }

        /// <summary>
        /// 選択範囲に対して読み書きを開始する。Unlock()をかならず呼ぶ必要がある。
        /// </summary>
        public void Lock()
        {
            // Each Lock must be paired with one Unlock. _lockNest counts the depth, so an
            // operation that locks inside a caller's Lock defers the rescan and the Changed event
            // to the outermost Unlock.
            _source.Lock();
            _lockNest++;
        }

        /// <summary>
        /// Lock()の代わりに使用する。
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns>false when the lock timed out; Unlock must then not be called.</returns>
        public bool TryLock(Duration timeout)
        {
            // On failure the counter is left unchanged, which is why Unlock must not follow a
            // false result.
            if (_source.TryLock(timeout))
            {
                _lockNest++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// 対象画像のlockを解除するためもとのAdjustmentsMaskに対して
        /// ロックしたらかならずすぐにlockを解除する必要がある
        /// </summary>
        public void Unlock(bool skipChanging = false)
        {
            bool lastLock = false;
            // Decrement first; reaching 0 means this call is the outermost Unlock.
            _lockNest--;
            if (_lockNest == 0)
            {
                // The rescan and the Changed event only happen when something was marked dirty; a
                // Lock/Unlock pair with no AddDirtyRect raises nothing.
                if (_dirtyRects.Count > 0)
                {
                    // Passing true skips the full-mask scan. The callers that do so, Fill(uint),
                    // Fill(AdjustmentsMask) and DrawGrabCutRect, assign _constant themselves right
                    // after.
                    if (!skipChanging)
                    {
                        // UpdateFlag reads the back buffer, so it must run here, before
                        // _source.Unlock below.
                        UpdateFlag();
                    }
                    lastLock = true;
                    _dirtyRects.Clear();
                    _unionDirtyRect = Int32Rect.Empty;
                } 
            }
            _source.Unlock();

            if (lastLock)
            {
                // Raised after the bitmap is unlocked, so handlers can lock or read the mask
                // again.
                RaiseMaskContentChanged();
            }
        }


        /// <summary>
        /// 画素のフォーマットを返す。
        /// </summary>
        public PixelFormat Format
        {
            get { return _source.Format; }
        }

        /// <summary>
        /// バッファのアドレスを返す。
        /// </summary>
        public IntPtr Buffer
        {
            // Direct reads and writes through this pointer belong between Lock and Unlock.
            get { return _source.BackBuffer; }
        }

        /// <summary>
        /// バッファのサイズを返す。
        /// </summary>
        public int BufferSize
        {
            // Includes row padding. For example, a stride of 104 and a height of 10 give 1040
            // bytes, even if the width is only 101.
            get { return _source.BackBufferStride * _source.PixelHeight; }
        }

        /// <summary>
        /// バッファ上の1行に対して使用されているバイト数を返す。
        /// </summary>
        public int BufferStride
        {
            // With one byte per pixel, the byte for column x of row y sits at y * BufferStride +
            // x. BufferStride can exceed PixelWidth.
            get { return _source.BackBufferStride; }
        }

        /// <summary>
        /// 1行に対して使用されているバイト数を返す。
        /// </summary>
        public int Stride
        {
            // Returns the same value as BufferStride.
            get { return _source.BackBufferStride; }
        }


        /// <summary>
        /// 最後にLockしてからの操作で変更された領域を追加する。
        /// </summary>
        /// <param name="dirtyRect"></param>
        public void AddDirtyRect(Int32Rect dirtyRect)
        {
            // Forwarded to the WriteableBitmap so that area is redrawn; every caller in this class
            // does this between Lock and Unlock.
            _source.AddDirtyRect(dirtyRect);

            // A non-empty list is what makes the outermost Unlock rescan the mask and raise
            // Changed.
            _dirtyRects.Add(dirtyRect);
            if (_dirtyRects.Count == 1)
            {
                // The first rect is taken as is rather than unioned with the Empty starting value.
                _unionDirtyRect = dirtyRect;
            }
            else
            {
                _unionDirtyRect = _unionDirtyRect.Union(dirtyRect);
            }
        }

        /// <summary>
        /// 選択範囲の情報を格納したBitmapSourceを返す。
        /// </summary>
        public WriteableBitmap Source
        {
            // Returns the live bitmap, not a copy; writes made through it skip the dirty tracking
            // above.
            get { return _source; }
        }


        /// <summary>
        /// 選択範囲が更新されたときに発生する。
        /// </summary>
        public event EventHandler Changed;



        /// <summary>
        /// 選択範囲の状態を更新する。
        /// </summary>
        private void UpdateFlag()
        {
            // Scans the whole mask. The result is the byte shared by all pixels, or uint.MaxValue
            // as soon as two bytes differ.
            _constant = GetValue(new Int32Rect(0, 0, PixelWidth, PixelHeight));
        }

        /// <summary>
        /// 選択範囲が空かどうか判定する。
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // (uint)~0 >> 24 is 0xFFFFFFFF shifted right by 24, which is 255. So this is true
                // when every pixel is 0 or every pixel is 255.
                return
                    _constant == 0 ||
                    _constant == unchecked((uint)~0 >> 24)
                    ;
            }
        }
        /// <summary>
        /// 選択範囲の状態を返す。
        /// </summary>

        public uint Flags
        {
            get
            {
                // Same value as Constant: 0 to 255 when the mask is uniform, uint.MaxValue when it
                // is mixed.
                return _constant;
            }

        }
            /// <summary>
            /// 選択範囲が空かどうか判定する。
            /// </summary>
        public bool IsBlack
        {
            get
            {
                // True only when the cached value says every pixel is 0.
                return _constant == 0;
            }
        }

        /// <summary>
        /// 選択範囲が全体かどうか判定する。
        /// </summary>
        public bool IsWhite
        {
            get
            {
                // True only when the cached value says every pixel is 255.
                return _constant == unchecked((uint)~0 >> 24);
            }
        }
        /// <summary>
        /// マスクの値が均一かどうか。
        /// </summary>
        public bool IsConstant
        {
            get
            {
                // uint.MaxValue is the mixed-content marker set by GetValue or DrawGrabCutRect.
                return _constant != uint.MaxValue;
            }
        }
        /// <summary>
        /// マスクが均一な場合のその値を返す。
        /// </summary>
        public uint Constant
        {
            get
            {
                return _constant;
            }
        }

        /// <summary>
        /// 領域内の値が均一ならばその値を、そうでなければuint.MaxValueを返す。
        /// </summary>
        /// <param name="rect"></param>
        /// <returns></returns>
        private uint GetValue(Int32Rect rect)
        {
            unsafe
            {
                // rect must lie inside the mask and the bitmap must be locked. The first byte of
                // the rect is the reference that every other byte is compared with.
                IntPtr buffer = IntPtr.Add(this.Buffer, rect.Y * this.BufferStride + rect.X);
                uint value = *(byte*)buffer;
                for (int y = 0 ; y < rect.Height ; y++)
                {
                    byte* b = (byte*)IntPtr.Add(buffer, y * this.BufferStride);
                    for (int x = 0 ; x < rect.Width ; x++)
                    {
                        if (*b != value)
                        {
                            // Exits at the first mismatch. For example, a 2×2 rect holding 255,
                            // 255, 255, 0 returns uint.MaxValue at the fourth byte.
                            return uint.MaxValue;
                        }
                        b++;
                    }
                }
                // Reached only when every byte equals the first, so the result is 0 to 255 and
                // never equals the mixed marker.
                return value;
            }
        }

        /// <summary>
        /// Public, so code outside this class can raise Changed as well; Unlock goes through it
        /// too.
        /// </summary>
        public void RaiseMaskContentChanged()
        {
            OnMaskContentChanged();
        }


        /// <summary>
        /// Changedイベントを発生をさせる。
        /// </summary>
        private void OnMaskContentChanged()
        {
            if (Changed != null)
            {
                Changed(this, EventArgs.Empty);
            }
        }



        /// <summary>
        /// 選択範囲のコピーを作成する。
        /// </summary>
        /// <returns></returns>
        public AdjustmentsMask Clone()
        {
            // Deep copy through the copy constructor, so later writes to either mask do not affect
            // the other.
            return new AdjustmentsMask(this);
        }


        /// <summary>
        /// 選択範囲を反転させる。
        /// </summary>
        public unsafe void Invert()
        {
            // Takes its own lock, so it also works nested inside a caller's Lock; in that case the
            // rescan waits for the caller's outer Unlock.
            this.Lock();
            var buffer = this.Buffer;
            for (int y = 0 ; y < this.PixelHeight ; y++)
            {
                // Rows are addressed by BufferStride, but only PixelWidth bytes per row are
                // flipped, leaving padding alone. Each byte becomes 255 minus itself, e.g. 0 to
                // 255 and 200 to 55.
                byte* iterator = (byte*)IntPtr.Add(buffer, y * this.BufferStride);
                for (int x = 0 ; x < this.PixelWidth ; x++)
                {
                    *iterator = (byte)(255 - *iterator);
                    iterator++;
                }
            }
            // The whole mask is marked dirty so Unlock rescans it. A uniform 0 mask comes back as
            // IsWhite after inversion.
            this.AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            this.Unlock();
        }

        #region Combiner

        /// <summary>
        /// Merges one existing mask byte with one incoming byte. SelectInternal calls it once per
        /// pixel and writes the result back.
        /// </summary>
        public interface ICombiner
        {
            /// <summary>
            /// a is the current mask byte and b the value rendered from the new shape or image.
            /// </summary>
            byte Combine(byte a, byte b);
            /// <summary>
            /// All four implementations below throw NotSupportedException for this overload.
            /// </summary>
            ushort Combine(ushort a, ushort b);
        }

        public class SelectionUnion : ICombiner
        {
            public SelectionUnion()
            {

            }
            public byte Combine(byte a, byte b)
            {
                // Saturating add: 200 + 100 = 300 is clamped to 255, while 100 + 50 stays 150.
                int result = a + b;
                if (result <= byte.MaxValue)
                {
                    return (byte)result;
                }
                else
                {
                    return byte.MaxValue;
                }
            }

            public ushort Combine(ushort a, ushort b)
            {
                throw new System.NotSupportedException();
            }
        }
        public class SelectionIntersect : ICombiner
        {
            public SelectionIntersect()
            {

            }
            /// <summary>
            /// Integer division truncates, e.g. 128 × 128 = 16384, and 16384 / 255 gives 64.
            /// </summary>
            public byte Combine(byte a, byte b)
            {
                // Intersect multiplies the two values scaled back to 0–255, e.g. 255 × 100 gives
                // 100, while 0 with anything gives 0.
                int result = a * b / 255;
                if (result < byte.MinValue)
                {
                    return byte.MinValue;
                }
                else if (result > byte.MaxValue)
                {
                    return byte.MaxValue;
                }
                else
                {
                    return (byte)result;
                }
            }
            public ushort Combine(ushort a, ushort b)
            {
                throw new System.NotSupportedException();
            }
        }
        public class SelectionExclude : ICombiner
        {
            public SelectionExclude()
            {

            }
            public byte Combine(byte a, byte b)
            {
                // Subtraction clamped at 0: 255 − 100 gives 155, and 100 − 180 gives 0.
                int result = a - b;
                if (result < byte.MinValue)
                {
                    return byte.MinValue;
                }
                else
                {
                    return (byte)result;
                }
            }
            public ushort Combine(ushort a, ushort b)
            {
                throw new System.NotSupportedException();
            }
        }
        public class SelectionNew : ICombiner
        {
            public SelectionNew()
            {

            }
            public byte Combine(byte a, byte b)
            {
                // Ignores the current byte, so the incoming image replaces the mask inside the
                // processed rect.
                return b;
            }
            public ushort Combine(ushort a, ushort b)
            {
                throw new System.NotSupportedException();
            }
        }

        #endregion

        #region 選択範囲の作成
        /// <summary>
        /// ICombinerを得る
        /// </summary>
        /// <param name="combineMode"></param>
        /// <returns></returns>
        ICombiner GetCombiner(AdjustmentsMaskCombineMode combineMode)
        {
            // Any mode other than Union, Intersect or Exclude falls back to SelectionNew.
            switch (combineMode)
            {
                case AdjustmentsMaskCombineMode.Union: return new SelectionUnion();
                case AdjustmentsMaskCombineMode.Intersect: return new SelectionIntersect();
                case AdjustmentsMaskCombineMode.Exclude: return new SelectionExclude();
                default: return new SelectionNew();
            }
        }
        /// <summary>
        /// ソースビットマップから結合モードに従って選択範囲を選択する。
        /// </summary>
        /// <param name="source"></param>
        /// <param name="sourceRect"></param>
        /// <param name="combineMode"></param>
        private unsafe void SelectInternal(BitmapSource source, Int32Rect sourceRect, AdjustmentsMaskCombineMode combineMode)
        {
            // Clips to the mask. sourceRect is a value copy, so the rect that callers return keeps
            // its unclipped size.
            sourceRect = sourceRect.Intersect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            // Returns before locking, so nothing is written and Changed is not raised.
            if (sourceRect.Width <= 0 || sourceRect.Height <= 0)
            {
                return;
            }

            ICombiner combiner = this.GetCombiner(combineMode);

            this.Lock();
            var iterator = IntPtr.Add(this.Buffer, sourceRect.Y * this.BufferStride + sourceRect.X);
            // Holds one source row at 4 bytes per pixel. A source that is not 32 bits per pixel
            // makes CopyPixels fail, which is why the channel fills convert to Bgra32 first.
            var sourceLine = new byte[sourceRect.Width * 4];

            for (int y = 0 ; y < sourceRect.Height ; y++)
            {
                // The source is read at the same coordinates as the mask, so it must cover the
                // clipped rect.
                source.CopyPixels(new Int32Rect(sourceRect.X, sourceRect.Y + y, sourceRect.Width, 1), sourceLine, sourceRect.Width * 4, 0);
                byte* rowIterator = (byte*)IntPtr.Add(iterator, y * BufferStride);
                // Only the first byte of each 4-byte pixel is used. For the black, white and gray
                // images rendered here, every colour channel carries the same level.
                for (int x = 0 ; x < sourceRect.Width ; x++)
                {
                    *rowIterator = combiner.Combine(*rowIterator, sourceLine[x * 4]);
                    rowIterator++;
                }
            }
            // The clipped rect is marked dirty, so the Unlock that follows rescans and raises
            // Changed.
            this.AddDirtyRect(sourceRect);
            this.Unlock();
        }

        /// <summary>
        /// 指定した矩形領域を選択する。
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="value"></param>
        /// <param name="combineMode"></param>
        public Int32Rect FillRectangle(Rect rect, int value, AdjustmentsMaskCombineMode combineMode)
        {
            // The rectangle is drawn white on a black canvas the size of the mask. Inside the
            // shape the rendered value is 255, and outside it is 0.
            var rtb = new RenderTargetBitmap(PixelWidth, PixelHeight, 96, 96, PixelFormats.Default);
            var canvas = new Canvas() {
                Background = Brushes.Black,
                Width = PixelWidth,
                Height = PixelHeight,
            };
            var path = new Rectangle() {
                Width = rect.Width,
                Height = rect.Height,
                Fill = Brushes.White,
            };
            Canvas.SetLeft(path, rect.X);
            Canvas.SetTop(path, rect.Y);
            canvas.Children.Add(path);
            // The canvas is not in a visual tree, so Measure and Arrange are needed to lay it out
            // before Render.
            canvas.Measure(new Size(PixelWidth, PixelHeight));
            canvas.Arrange(new Rect(0, 0, PixelWidth, PixelHeight));
            rtb.Render(canvas);

            // New and Intersect rewrite the whole mask so that the area outside the shape becomes
            // black (0); Union and Exclude only touch the shape's bounding box.
            var dirtyRect = combineMode == AdjustmentsMaskCombineMode.New || combineMode == AdjustmentsMaskCombineMode.Intersect ? new Int32Rect(0, 0, PixelWidth, PixelHeight) : rect.AsInt32Rect();
            // For Union and Exclude, only the shape's box is merged. Black pixels there leave the
            // mask unchanged under both modes, because 0 added or subtracted changes nothing.
            SelectInternal(rtb, dirtyRect, combineMode);
            // Returns the rect before clipping, so it can reach outside the mask.
            return dirtyRect;
        }
        /// <summary>
        /// 指定した楕円領域を選択する。
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="value"></param>
        /// <param name="combineMode"></param>
        public Int32Rect FillEllipse(Rect rect, int value, AdjustmentsMaskCombineMode combineMode)
        {
            // Same flow as FillRectangle, with the ellipse inscribed in rect.
            var rtb = new RenderTargetBitmap(PixelWidth, PixelHeight, 96, 96, PixelFormats.Default);
            var canvas = new Canvas() {
                Background = Brushes.Black,
                Width = PixelWidth,
                Height = PixelHeight,
            };
            var path = new Ellipse() {
                Width = rect.Width,
                Height = rect.Height,
                Fill = Brushes.White,
            };
            Canvas.SetLeft(path, rect.X);
            Canvas.SetTop(path, rect.Y);
            canvas.Children.Add(path);
            canvas.Measure(new Size(PixelWidth, PixelHeight));
            canvas.Arrange(new Rect(0, 0, PixelWidth, PixelHeight));
            rtb.Render(canvas);

            // New and Intersect process the whole mask so that the black outside the ellipse
            // clears or reduces it; Union and Exclude only touch the ellipse's box.
            var dirtyRect = combineMode == AdjustmentsMaskCombineMode.New || combineMode == AdjustmentsMaskCombineMode.Intersect ? new Int32Rect(0, 0, PixelWidth, PixelHeight) : rect.AsInt32Rect();
            SelectInternal(rtb, dirtyRect, combineMode);
            return dirtyRect;
        }

        /// <summary>
        /// 指定したグラデーションを使用して選択領域を作成する。
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="combineMode"></param>
        /// <returns></returns>
        public Int32Rect FillLinearGradient(Point startPoint, Point endPoint, AdjustmentsMaskCombineMode combineMode)
        {
            var rtb = new RenderTargetBitmap(PixelWidth, PixelHeight, 96, 96, PixelFormats.Default);
            var canvas = new Canvas() {
                Background = Brushes.Black,
                Width = PixelWidth,
                Height = PixelHeight,
            };
            // Replaces the black background. With Absolute mapping, white sits at startPoint and
            // black at endPoint, both in pixel coordinates.
            canvas.Background = new LinearGradientBrush(Colors.White, Colors.Black, startPoint, endPoint) {
                MappingMode = BrushMappingMode.Absolute,
            };
            canvas.Measure(new Size(PixelWidth, PixelHeight));
            canvas.Arrange(new Rect(0, 0, PixelWidth, PixelHeight));
            rtb.Render(canvas);

            // The gradient covers the whole canvas, so every combine mode processes the full mask.
            var dirtyRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
            SelectInternal(rtb, dirtyRect, combineMode);

            return dirtyRect;
        }
        /// <summary>
        /// 指定したグラデーションを使用して選択領域を作成する。
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="combineMode"></param>
        /// <returns></returns>
        public Int32Rect FillRadialGradient(Point startPoint, Point endPoint, AdjustmentsMaskCombineMode combineMode)
        {
            var rtb = new RenderTargetBitmap(PixelWidth, PixelHeight, 96, 96, PixelFormats.Default);
            var canvas = new Canvas() {
                Background = Brushes.Black,
                Width = PixelWidth,
                Height = PixelHeight,
            };
            // The two points are opposite corners of the ellipse's box. For example, (10,20) and
            // (110,60) give centre (60,40), RadiusX 50 and RadiusY 20, fading from white at the
            // centre to black at the edge.
            var diff = endPoint - startPoint;
            canvas.Background = new RadialGradientBrush(Colors.White, Colors.Black) {
                MappingMode = BrushMappingMode.Absolute,
                Center = startPoint + diff * 0.5,
                GradientOrigin = startPoint + diff * 0.5,
                RadiusX = Math.Abs(diff.X * 0.5),
                RadiusY = Math.Abs(diff.Y * 0.5),
            };
            canvas.Measure(new Size(PixelWidth, PixelHeight));
            canvas.Arrange(new Rect(0, 0, PixelWidth, PixelHeight));
            rtb.Render(canvas);

            var dirtyRect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
            SelectInternal(rtb, dirtyRect, combineMode);

            return dirtyRect;
        }

        /// <summary>
        /// 指定した図形領域を選択する。
        /// </summary>
        /// <param name="geometry"></param>
        /// <param name="value"></param>
        /// <param name="combineMode"></param>
        public unsafe Int32Rect FillGeometry(Geometry geometry, int value, AdjustmentsMaskCombineMode combineMode)
        {
            // Clips the geometry to the mask area. Combine returns a new geometry, so the
            // Transform set further down does not change the caller's object.
            geometry = Geometry.Combine(geometry, new RectangleGeometry(new Rect(0, 0, PixelWidth, PixelHeight)), GeometryCombineMode.Intersect, null);
            if (geometry.Bounds.IsEmpty)
            {
                // Returns Empty when the geometry misses the mask, without locking or raising
                // Changed.
                return Int32Rect.Empty;
            }
            if (combineMode == AdjustmentsMaskCombineMode.New || combineMode == AdjustmentsMaskCombineMode.Intersect)
            {
                var rtb = new RenderTargetBitmap(PixelWidth, PixelHeight, 96, 96, PixelFormats.Default);
                var canvas = new Canvas() {
                    Background = Brushes.Black,
                    Width = PixelWidth,
                    Height = PixelHeight,
                };
                // Stretch.Fill with the bounds' width and height, placed at the bounds' corner,
                // lets the shape cover exactly its own box on the full-size canvas.
                var path = new Path() {
                    Width = geometry.Bounds.Width,
                    Height = geometry.Bounds.Height,
                    Data = geometry,
                    Fill = Brushes.White,
                    Stretch = Stretch.Fill,
                };
                Canvas.SetLeft(path, geometry.Bounds.X);
                Canvas.SetTop(path, geometry.Bounds.Y);
                canvas.Children.Add(path);
                canvas.Measure(new Size(PixelWidth, PixelHeight));
                canvas.Arrange(new Rect(0, 0, PixelWidth, PixelHeight));
                rtb.Render(canvas);

                var dirtyRect = combineMode == AdjustmentsMaskCombineMode.New || combineMode == AdjustmentsMaskCombineMode.Intersect ? new Int32Rect(0, 0, PixelWidth, PixelHeight) : geometry.Bounds.AsInt32Rect();
                SelectInternal(rtb, dirtyRect, combineMode);

                return dirtyRect;
            }
            else
            {
                // Union and Exclude render only the geometry's bounding box, whose size and corner
                // come from the AsInt32RectRound helper.
                var srcBounds = geometry.Bounds.AsInt32RectRound();
                // Shifts the geometry so its box corner lands at (0,0) of the small bitmap below.
                geometry.Transform = new TranslateTransform(-srcBounds.X, -srcBounds.Y);

                // This bitmap is only as large as the box, so row y and column x here match mask
                // pixel (srcBounds.X + x, srcBounds.Y + y).
                var rtb = new RenderTargetBitmap(srcBounds.Width, srcBounds.Height, 96, 96, PixelFormats.Default);
                var canvas = new Canvas() {
                    Background = Brushes.Black,
                    Width = rtb.PixelWidth,
                    Height = rtb.PixelHeight,
                };
                var path = new Path() {
                    Data = geometry,
                    Fill = Brushes.White,
                    Stretch = Stretch.None,
                    Width = rtb.PixelWidth,
                    Height = rtb.PixelHeight,
                };
                canvas.Children.Add(path);
                canvas.Measure(new Size(rtb.PixelWidth, rtb.PixelHeight));
                canvas.Arrange(new Rect(0, 0, rtb.PixelWidth, rtb.PixelHeight));
                rtb.Render(canvas);

                // New and Intersect take the whole-mask path above; Union and Exclude are handled here.
                if (combineMode == AdjustmentsMaskCombineMode.Union)
                {
                    this.Lock();

                    var line = new byte[rtb.PixelWidth * 4];
                    // Starts writing at the box corner in the mask; each row then advances by one
                    // stride.
                    var iterator = (byte*)(this.Buffer + this.Source.OffsetTo(srcBounds.X, srcBounds.Y));
                    int offset = this.Stride;
                    // The table is indexed with the mask byte in the low 8 bits and the shape byte
                    // in the high 8 bits. For example, mask 100 and shape 255 read entry 100 +
                    // 65280 = 65380.
                    var blendLut = BlendHelper.GetLut(BlendMode.Add);
                    int width = rtb.PixelWidth;
                    for (int y = 0 ; y < rtb.PixelHeight ; y++)
                    {
                        byte* rowIterator = iterator + y * offset;
                        rtb.CopyPixels(new Int32Rect(0, y, width, 1), line, width * 4, 0);
                        // srcBounds.Width equals rtb.PixelWidth, because rtb was created from
                        // srcBounds.
                        for (int x = 0 ; x < srcBounds.Width ; x++)
                        {
                            *rowIterator = blendLut[*rowIterator + (line[x * 4] << 8)];
                            rowIterator++;
                        }
                    }

                    // Returns the box it actually wrote, unlike the New and Intersect branch
                    // above, which returns the whole mask.
                    this.AddDirtyRect(srcBounds);
                    this.Unlock();
                    return srcBounds;
                }
                else if (combineMode == AdjustmentsMaskCombineMode.Exclude)
                {
                    this.Lock();

                    var yield = new byte[rtb.PixelWidth * 4];
                    var iterator = (byte*)(this.Buffer + this.Source.OffsetTo(srcBounds.X, srcBounds.Y));
                    int offset = this.Stride;
                    // Uses the LinearBurn table, the same mode that GetBlendMode maps Exclude to
                    // for brushes.
                    var blendLut = BlendHelper.GetLut(BlendMode.LinearBurn);
                    int width = rtb.PixelWidth;
                    for (int y = 0 ; y < rtb.PixelHeight ; y++)
                    {
                        byte* rowIterator = iterator + y * offset;
                        rtb.CopyPixels(new Int32Rect(0, y, width, 1), yield, width * 4, 0);
                        for (int x = 0 ; x < srcBounds.Width ; x++)
                        {
                            *rowIterator = blendLut[*rowIterator + (yield[x * 4] << 8)];
                            rowIterator++;
                        }
                    }

                    this.AddDirtyRect(srcBounds);
                    this.Unlock();
                    return srcBounds;
                }
                else
                {
                    throw new System.NotSupportedException();
                }
            }
        }
        #endregion

        /// <summary>
        /// 対象画像の外側にはみ出ていたら見切る
        /// </summary>
        /// <param name="sourceRect"></param>
        /// <param name="destinationX"></param>
        /// <param name="destinationY"></param>
        /// <param name="destinationPixelWidth"></param>
        /// <param name="destinationPixelHeight"></param>
        /// <returns></returns>
        public bool Validate(ref Int32Rect sourceRect, ref int destinationX, ref int destinationY, int destinationPixelWidth, int destinationPixelHeight)
        {
            // Clips the destination rect to the target and moves the source rect by the same
            // amount. For example, source (0,0,10,10) at destination (-3,5) on 100×100 becomes
            // source (3,0,7,10) at destination (0,5).
            var outerRect = new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height);
            var innerRect = outerRect.Intersect(new Int32Rect(0, 0, destinationPixelWidth, destinationPixelHeight));
            int deltaX = innerRect.X - outerRect.X;
            int deltaY = innerRect.Y - outerRect.Y;
            sourceRect = new Int32Rect(sourceRect.X + deltaX, sourceRect.Y + deltaY, innerRect.Width, innerRect.Height);
            destinationX = destinationX + deltaX;
            destinationY = destinationY + deltaY;
            // False when nothing is left to copy; callers then skip the draw.
            return sourceRect.HasArea;
        }

        /// <summary>
        /// 選択範囲の選択モードから切抜きモードに換算する。
        /// </summary>
        /// <param name="combineMode"></param>
        /// <returns></returns>
        BlendMode GetBlendMode(AdjustmentsMaskCombineMode combineMode)
        {
            // Maps combine modes to blend modes for brush writes; unlisted modes use Normal, which
            // matches SelectionNew.
            switch (combineMode)
            {
                case AdjustmentsMaskCombineMode.Union: return BlendMode.Add;
                case AdjustmentsMaskCombineMode.Intersect: return BlendMode.Multiply;
                case AdjustmentsMaskCombineMode.Exclude: return BlendMode.LinearBurn;
                default: return BlendMode.Normal;
            }
        }

        #region GrabCut用ブラシ

        /// <summary>
        /// グラブカット用のブラシ描画を開始し、
        /// 指定した値で塗りつぶしてヒストグラムを更新する。
        /// </summary>
        /// <param name="brushSize"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public Int32Rect BeginBrushPaint(int brushSize, Point position, byte value, int[] histogram)
        {
            // The builder and mode stored here are reused by BrushPaint until EndBrush. The stroke
            // state is set even when the first stamp falls outside the mask.
            _combineMode = AdjustmentsMaskCombineMode.New;
            _brushSize = brushSize;
            _brushBuilder = new OldBrushBuilder();
            _brushBuilder.Feather = 0;
            _brushBuilder.Opacity = 1;
            _brushBuilder.Begin(position);
            _brushBuilder.BrushSize = brushSize;
            // The builder may adjust the requested size, so the stamp is placed and sized with
            // ActualBrushSize.
            brushSize = _brushBuilder.ActualBrushSize;

            var brushImage = _brushBuilder.BrushImage;
            // Centres the square stamp on the pointer. For example, size 10 at (50.4,30) gives a
            // corner at (45,25); Math.Round sends exact halves to the even number.
            int x = (int)System.Math.Round(position.X - brushSize * 0.5);
            int y = (int)System.Math.Round(position.Y - brushSize * 0.5);
            var brushRect = new Int32Rect(0, 0, brushSize, brushSize);
            if (!Validate(ref brushRect, ref x, ref y, PixelWidth, PixelHeight))
            {
                // Returns Empty without locking when the stamp lies wholly outside the mask.
                return Int32Rect.Empty;
            }
            Lock();

            // The Draw helper receives the painted value and the caller's histogram together with
            // the clipped stamp.
            _source.Draw(brushRect, brushImage.Buffer, brushImage.BufferSize, brushImage.Stride, x, y, value, histogram);

            var dirtyRect = new Int32Rect(x, y, brushRect.Width, brushRect.Height);
            AddDirtyRect(dirtyRect);

            Unlock();
            return dirtyRect;
        }

        /// <summary>
        /// 長方形を指定してGrabCutを表現する
        /// </summary>
        /// <param name="bounds"></param>
        /// <returns></returns>
        public unsafe Int32Rect DrawGrabCutRect(Int32Rect bounds, int[] histogram)
        {
            // Resets the mask to a GrabCut starting state: 0 outside bounds, and 255 inside except
            // where pixels already hold 2. Bounds are not clipped, so they must lie inside the
            // mask.
            if (bounds.Width * bounds.Height <= 0)
            {
                return Int32Rect.Empty;
            }

            // The direct byte writes below assume one byte per pixel.
            if (Format.BytesPerPixel() != 1)
            {
                throw new System.InvalidOperationException(Language.InvalidOperationExceptionIndexed8);
            }

            this.Lock();

            // Counts the pixels that will be 0 outside bounds. For example, a 100×100 mask with
            // 40×30 bounds gives 10000 − 1200 = 8800.
            histogram[0] = this.PixelWidth * this.PixelHeight - (bounds.Width * bounds.Height);
            histogram[1] = 0;
            histogram[2] = 0;
            histogram[3] = 0;
            // Only entries 0, 1, 2, 3 and 255 are reset, so the histogram needs at least 256
            // entries; other entries keep their old counts.
            histogram[0xff] = 0;

            if (bounds.Y > 0)
            {
                // Clears every row above bounds, padding included, in one fill.
                MemoryUtil.FillMemory(this.Buffer, this.BufferStride * bounds.Y, 0);
            }

            // Byte offset just past the last bounds row. For example, stride 104 and bounds ending
            // at row 50 give 5200, and the remaining rows below are cleared from there.
            int y2 = (bounds.Y + bounds.Height) * this.BufferStride;
            int z = (this.BufferStride * this.PixelHeight) - y2;
            if (z > 0)
            {
                MemoryUtil.FillMemory(this.Buffer + y2, z, 0);
            }

            for (int y = 0 ; y < bounds.Height ; y++)
            {
                byte* dst = (byte*)(this.Buffer + (y + bounds.Y) * this.BufferStride);
                int x = 0;
                // Clears the bytes left of bounds in this row.
                for (; x < bounds.X ; )
                {
                    *(dst++) = 0;
                    x++;
                }
                // Pixels holding 2 keep their value and every other byte becomes 255; each
                // resulting byte is counted in the histogram.
                for (int dx = 0 ; dx < bounds.Width ; dx++)
                {
                    *(dst) = (*(dst) == 2) ? *dst : (byte)255;
                    histogram[*dst]++;
                    x++;
                    dst++;
                }
                // Clears the rest of the row up to PixelWidth, leaving padding untouched.
                for (; x < this.PixelWidth ;)
                {
                    *(dst++) = 0;
                    x++;
                }
            }

            this.AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));

            // Skips the rescan; the content is known to be mixed, so _constant is set directly
            // next.
            this.Unlock(true);

            // 0xffffffff equals uint.MaxValue, so IsConstant becomes false without a scan.
            _constant = 0xffffffff;

            return new Int32Rect(0, 0, PixelWidth, PixelHeight);
        }

        /// <summary>
        /// 指定した座標をブラシで塗る
        /// </summary>
        /// <param name="position"></param>
        public Int32Rect BrushPaint(Point position, byte value, int[] histogram)
        {
            // Needs a builder from BeginBrushPaint or BeginBrush. Append returns the points to
            // stamp along the movement, and returns an empty list when none are due yet.
            var points = _brushBuilder.Append(position);
            if (points.Count <= 0)
            {
                return Int32Rect.Empty;
            }
            else
            {
                int brushSize = _brushBuilder.ActualBrushSize;

                Int32Rect dirtyRect = Int32Rect.Empty;
                var brushImage = _brushBuilder.BrushImage;
                Lock();
                foreach (var p in points)
                {
                    // Each point is centred with the same rounding as in BeginBrushPaint; stamps
                    // clipped away by Validate are skipped.
                    int x = (int)System.Math.Round((double)p.X - brushSize * 0.5);
                    int y = (int)System.Math.Round((double)p.Y - brushSize * 0.5);
                    var brushRect = new Int32Rect(0, 0, brushSize, brushSize);
                    if (Validate(ref brushRect, ref x, ref y, PixelWidth, PixelHeight))
                    {
                        _source.Draw(brushRect, brushImage.Buffer, brushImage.BufferSize, brushImage.Stride, x, y, value, histogram);
                        dirtyRect = dirtyRect.Union(new Int32Rect(x, y, brushRect.Width, brushRect.Height));
                    }
                }
                // One dirty rect covering the union of all stamps, so the whole movement causes a
                // single rescan and Changed event.
                AddDirtyRect(dirtyRect);
                Unlock(false);

                return dirtyRect;
            }
        }

        #endregion




        #region ブラシ

        /// <summary>
        /// Stroke state shared by the Begin methods, the stroke calls and EndBrush.
        /// </summary>
        private AdjustmentsMaskCombineMode _combineMode;
        private int _brushSize;
        private OldBrushBuilder _brushBuilder;

        /// <summary>
        /// 結合モードを指定してブラシ描画を開始する
        /// </summary>
        /// <param name="brushSize"></param>
        /// <param name="position"></param>
        /// <param name="combineMode"></param>
        /// <returns></returns>
        public Int32Rect BeginBrush(int brushSize, Point position, AdjustmentsMaskCombineMode combineMode)
        {
            // Like BeginBrushPaint, but it stores the caller's combine mode, and the stamp is
            // blended into the mask instead of drawn with a fixed value.
            _combineMode = combineMode;
            _brushSize = brushSize;
            _brushBuilder = new OldBrushBuilder();
            _brushBuilder.Feather = 0;
            _brushBuilder.Opacity = 1;
            _brushBuilder.Begin(position);
            _brushBuilder.BrushSize = brushSize;
            brushSize = _brushBuilder.ActualBrushSize;

            int left = (int)System.Math.Round(position.X - brushSize * 0.5);
            int top = (int)System.Math.Round(position.Y - brushSize * 0.5);
            var area = new Int32Rect(0, 0, brushSize, brushSize);
            if (!Validate(ref area, ref left, ref top, PixelWidth, PixelHeight))
            {
                return Int32Rect.Empty;
            }
            var brushImage = _brushBuilder.BrushImage;
            Lock();

            // The blend mode comes from GetBlendMode, so Union adds, Intersect multiplies and
            // Exclude burns the brush image into the mask.
            _source.WritePixels(area, brushImage.Buffer, brushImage.BufferSize, brushImage.Stride, left, top, GetBlendMode(combineMode));

            var changed = new Int32Rect(left, top, area.Width, area.Height);
            AddDirtyRect(changed);

            Unlock();
            return changed;
        }

        /// <summary>
        /// 指定した座標まで結合モードに従ってブラシで塗る
        /// </summary>
        /// <param name="position"></param>
        /// <returns></returns>
        public Int32Rect Brush(Point position)
        {
            // Continues a stroke begun by BeginBrush, blending with the combine mode stored there.
            var points = _brushBuilder.Append(position);
            if (points.Count <= 0)
            {
                return Int32Rect.Empty;
            }

            int size = _brushBuilder.ActualBrushSize;
            Int32Rect changed = Int32Rect.Empty;
            var brushImage = _brushBuilder.BrushImage;
            Lock();
            foreach (var point in points)
            {
                int left = (int)System.Math.Round(point.X - size * 0.5);
                int top = (int)System.Math.Round(point.Y - size * 0.5);
                var area = new Int32Rect(0, 0, size, size);
                if (Validate(ref area, ref left, ref top, PixelWidth, PixelHeight))
                {
                    // Every stamp in this call uses the mode stored by the last Begin call.
                    _source.WritePixels(area, brushImage.Buffer, brushImage.BufferSize, brushImage.Stride, left, top, GetBlendMode(_combineMode));
                    changed = changed.Union(new Int32Rect(left, top, area.Width, area.Height));
                }
            }
            AddDirtyRect(changed);
            Unlock(false);
            return changed;
        }

        #endregion

        /// <summary>
        /// 他の選択範囲の内容をこの選択範囲にコピーする。
        /// </summary>
        /// <param name="mask"></param>
        /// <param name="sourceRect"></param>
        /// <returns></returns>
        public bool Fill(AdjustmentsMask mask, Int32Rect sourceRect, int destinationX, int destinationY)
        {
            // No clipping is done here: sourceRect must lie inside mask, and the destination rect
            // inside this mask, e.g. after Validate.
            this.Lock();
            mask.Lock();
            for (int y = 0 ; y < sourceRect.Height ; y++)
            {
                // Copies sourceRect.Width bytes per row, because both masks store one byte per
                // pixel.
                MemoryUtil.CopyUnmanagedMemory(
                    IntPtr.Add(mask.Buffer, ((sourceRect.Y + y) * mask.BufferStride) + sourceRect.X),
                    IntPtr.Add(this.Buffer, ((destinationY + y) * this.BufferStride) + destinationX),
                    (uint)sourceRect.Width);
            }
            // No dirty rect is added to the source mask, so its Unlock raises no Changed for this
            // read.
            mask.Unlock();

            this.AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));

            this.Unlock();
            return true;
        }

        /// <summary>
        /// ブラシ描画を終了する
        /// </summary>
        public void EndBrush()
        {
            // After this a new Begin call is needed before BrushPaint or Brush.
            _brushBuilder.Dispose();
            _brushBuilder = null;
        }

        /// <summary>
        /// 選択範囲をPNGファイルに保存する
        /// </summary>
        /// <param name="fileName"></param>
        public void SavePng(string fileName)
        {
            Lock();

            // Reinterprets the stored bytes as Gray8 and ignores the palette, so 0 is saved as
            // black and 255 as white. The lock holds the buffer still while it is read.
            var bs = BitmapSource.Create(PixelWidth, PixelHeight, 96, 96, PixelFormats.Gray8, null, this.Buffer, BufferStride * PixelHeight, BufferStride);

            bs.SavePng(fileName);
            Unlock();
        }


        /// <summary>
        /// Same as SavePng(string), but only sourceRect is written to the file.
        /// </summary>
        public void SavePng(string fileName, Int32Rect sourceRect)
        {
            Lock();
            BitmapSource bs = BitmapSource.Create(this.PixelWidth, this.PixelHeight, 96, 96, PixelFormats.Gray8, null, this.Buffer, this.BufferStride * this.PixelHeight, this.BufferStride);
            // sourceRect must lie inside the mask for CroppedBitmap.
            var cropped = new CroppedBitmap(bs, sourceRect);
            cropped.SavePng(fileName);
            Unlock();
        }

        public bool Fill(BitmapSource bs, Channel channel)
        {
            // The channel image is passed to Fill(BitmapSource), which copies a full mask-sized
            // rect at one byte per pixel.
            var newbs = bs.GetChannelImage(channel);
            return this.Fill(newbs);
        }
        public bool FillUnion(BitmapSource bs, Channel channel)
        {
            var newbs = bs.GetChannelImage(channel);
            // Converted to Bgra32 because SelectInternal reads 4 bytes per pixel; the blue byte of
            // each pixel becomes the incoming value.
            SelectInternal(new FormatConvertedBitmap(newbs, PixelFormats.Bgra32, null, 0), Bounds, AdjustmentsMaskCombineMode.Union);
            return true;
        }
        public bool FillIntersect(BitmapSource bs, Channel channel)
        {
            var newbs = bs.GetChannelImage(channel);
            SelectInternal(new FormatConvertedBitmap(newbs, PixelFormats.Bgra32, null, 0), Bounds, AdjustmentsMaskCombineMode.Intersect);
            return true;
        }
        public bool FillExclude(BitmapSource bs, Channel channel)
        {
            var newbs = bs.GetChannelImage(channel);
            SelectInternal(new FormatConvertedBitmap(newbs, PixelFormats.Bgra32, null, 0), Bounds, AdjustmentsMaskCombineMode.Exclude);
            return true;
        }

        /// <summary>
        /// 指定したPNGファイルの内容を選択範囲の指定位置に落とし込む。
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="destinationX"></param>
        /// <param name="destinationY"></param>
        /// <returns></returns>
        public bool LoadPng(string fileName, int destinationX, int destinationY)
        {
            BitmapFrame bi;
            try
            {
                using (System.IO.FileStream fs = System.IO.File.OpenRead(fileName))
                {
                    // Decodes the first frame and keeps its pixel format, so it must be one byte
                    // per pixel to match the mask.
                    bi = BitmapDecoder.Create(fs, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None).Frames[0];

                    Lock();
                    try
                    {
                        // For example, stride 104 and destination (10,3) give an offset d of 322
                        // bytes.
                        var rect = new Int32Rect(0, 0, bi.PixelWidth, bi.PixelHeight);

                        // Byte offset of the destination corner; the space passed is only what
                        // remains after it, so an image that does not fit makes CopyPixels throw,
                        // the finally still unlocks, and the catch turns that into false.
                        int d = destinationY * BufferStride + destinationX;
                        bi.CopyPixels(rect, IntPtr.Add(Buffer, d), BufferStride * PixelHeight - d, BufferStride);

                        AddDirtyRect(new Int32Rect(destinationX, destinationY, bi.PixelWidth, bi.PixelHeight));
                    }
                    finally
                    {
                        Unlock();
                    }
                    // Reached only after a copy that did not throw and an Unlock.
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// ビットマップソースの指定矩形をこのビットマップの指定場所に転送する。
        /// ただし、ビットマップソースの指定矩形や、転送先矩形がはみ出て意る場合自動的に見切る。
        /// </summary>
        /// <param name="source"></param>
        /// <param name="sourceRect"></param>
        /// <param name="destinationX"></param>
        /// <param name="destinationY"></param>
        /// <returns></returns>
        public bool Fill(BitmapSource source, Int32Rect sourceRect, int destinationX, int destinationY)
        {
            Lock();

            // Placement and any clipping are left to the WritePixels helper; the dirty rect below
            // uses the rect as passed.
            _source.WritePixels(sourceRect, source, destinationX, destinationY);

            AddDirtyRect(new Int32Rect(destinationX, destinationY, sourceRect.Width, sourceRect.Height));

            Unlock();
            return true;
        }

        /// <summary>
        /// 選択領域に(255で可視、0で不可視)のバイナリマップからデータをロードする
        /// </summary>
        /// <param name="fileName"></param>
        public bool LoadPng(string fileName)
        {
            try
            {
                using (System.IO.FileStream fs = System.IO.File.OpenRead(fileName))
                {
                    // Same decode as the positioned overload, but the copy always starts at the
                    // mask's origin and covers the whole mask.
                    var bi = BitmapDecoder.Create(fs, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None).Frames[0];

                    Lock();
                    try
                    {
                        var rect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
                        // The file must be at least as large as the mask and store one byte per
                        // pixel, because its format is kept as it is; otherwise CopyPixels throws,
                        // the finally still unlocks, and the catch returns false.
                        bi.CopyPixels(rect, Buffer, BufferStride * PixelHeight, BufferStride);

                        AddDirtyRect(rect);
                    }
                    finally
                    {
                        Unlock();
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 指定したビットマップソースの内容を選択範囲に落とし込む。
        /// </summary>
        /// <param name="bs"></param>
        /// <returns></returns>
        public bool Fill(BitmapSource bs)
        {
            Lock();
            var rect = new Int32Rect(0, 0, PixelWidth, PixelHeight);
            // Uses this mask's stride, so bs needs one byte per pixel and at least the mask's
            // size, or CopyPixels throws.
            bs.CopyPixels(rect, Buffer, BufferStride * PixelHeight, BufferStride);

            AddDirtyRect(rect);

            Unlock();
            return true;
        }

        /// <summary>
        /// 他の選択範囲の内容をこの選択範囲にコピーする。
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public bool Fill(AdjustmentsMask mask)
        {
            Lock();

            var rect = new Int32Rect(0, 0, PixelWidth, PixelHeight);

            mask.Lock();
            // Copies this mask's full buffer size, which assumes both masks have the same stride
            // and height.
            MemoryUtil.CopyUnmanagedMemory(mask.Buffer, this.Buffer, this.BufferStride * this.PixelHeight);
            mask.Unlock();

            AddDirtyRect(rect);

            Unlock(true);
            // Takes the source's cached state, because Unlock(true) skipped the rescan.
            _constant = mask._constant;

            return true;
        }

        /// <summary>
        /// 選択範囲全体を指定した値で塗る
        /// </summary>
        /// <param name="value"></param>
        public void Fill(uint value)
        {
            Lock();
            // Every byte, padding included, gets the low byte of value.
            MemoryUtil.FillMemory(this.Buffer, this.BufferStride * this.PixelHeight, (byte)value);
            AddDirtyRect(new Int32Rect(0, 0, PixelWidth, PixelHeight));
            Unlock(true);

            // Set without a scan. For example, Fill(255) makes IsWhite and IsEmpty true, and
            // Fill(0) makes IsBlack true.
            _constant = value;
        }

        /// <summary>
        /// The Indexed8 bitmap that holds the mask bytes.
        /// </summary>
        WriteableBitmap _source;
        /// <summary>
        /// Nesting depth of Lock and TryLock calls that have not yet been matched by Unlock.
        /// </summary>
        uint _lockNest = 0;
        /// <summary>
        /// Areas changed since the outermost Lock; the final Unlock clears them.
        /// </summary>
        List<Int32Rect> _dirtyRects = new List<Int32Rect>();
        Int32Rect _unionDirtyRect = Int32Rect.Empty;
        /// <summary>
        /// Cached result of GetValue over the whole mask: the shared byte, or uint.MaxValue when
        /// mixed.
        /// </summary>
        uint _constant;
        /// <summary>
        /// 256 entries; the constructors put the pixel count in entry 0, and the copy constructor
        /// copies all entries.
        /// </summary>
        int[] _value;


        /// <summary>
        /// 計算領域を返す
        /// </summary>
        public Int32Rect Bounds { get { return new Int32Rect(0, 0, PixelWidth, PixelHeight); } }
        /// <summary>
        /// ROIを返す
        /// </summary>
        public Int32Rect RegionOfInterest { get { return new Int32Rect(0, 0, PixelWidth, PixelHeight); } }
    }
}
