/*
 * Holds a photo montage's settings: a background image path, a list of placed elements, a crop
 * rectangle and flags, all raising change notifications. Element changes travel upward. The
 * collection handler hooks each added element and unhooks each removed one, and the element
 * handler re-raises detailed changes under an indexed name. The background path resolves to a full
 * path, a cached pixel size and a thumbnail. That size turns the first element's relative
 * placement into a render matrix.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Newtonsoft.Json;

using Calretec.Engine.Tools;
using Calretec.Engine.Tools.Behaviors;
using Calretec.Core.MVVM;
using Calretec.Imaging;

namespace Calretec.Engine.Models
{
    public class PhotoMontageSettings : SettingsBase
    {
        private bool _IsRelative;
        private string _Background;
        private bool _IsEditing;
        private ObservableCollection<MontageElementInfo> _Elements = new ObservableCollection<MontageElementInfo>();
        private Rect _CropRect = new Rect(0, 0, 1, 1);

        public PhotoMontageSettings()
        {
            // Elements has no setter, so this one subscription covers every later add and remove.
            Elements.CollectionChanged += Elements_CollectionChanged;
        }

        /// <summary>
        /// Shared by all instances and keyed by full path. Entries are never removed, so a file
        /// replaced at the same path keeps its first measured size.
        /// </summary>
        static Dictionary<string, Int32Size> _backgroundSizeCache = new Dictionary<string, Int32Size>();

        /// <summary>
        /// Only Elements[0] is used, so the list must hold at least one element or the indexer
        /// throws. Size and translation are stored as fractions of the background. For example, a
        /// 1000x500 background with Width 0.2 and Height 0.4 gives a 200x200 box centred at
        /// (100,100), and TranslateX 0.1 becomes 100 px.
        /// </summary>
        public Matrix GetRenderMatrix(Int32Size backgroundSize)
        {
            double width = Elements[0].Width * backgroundSize.Width;
            double height = Elements[0].Height * backgroundSize.Height;

            CompositeTransform ct = new CompositeTransform()
            {
                TranslateX = Elements[0].TranslateX * backgroundSize.Width,
                TranslateY = Elements[0].TranslateY * backgroundSize.Height,
                ScaleX = Elements[0].ScaleX,
                ScaleY = Elements[0].ScaleY,
                Rotation = Elements[0].Angle
            };
            Matrix mtx = ct.Value;
            Point centre = new Point(width * 0.5, height * 0.5);
            // Prepending a shift by minus the centre and appending one by plus the centre makes
            // scale and rotation act about the element's centre rather than its top-left corner.
            mtx.TranslatePrepend(-centre.X, -centre.Y);
            mtx.Translate(centre.X, centre.Y);
            return mtx;
        }

        public float3x3 GetRenderTransform(Int32Size backgroundSize)
        {
            return new float3x3(GetRenderMatrix(backgroundSize));
        }

        public Int32Size GetBackgroundSize(string fileName = null)
        {
            // A null or empty argument falls back to the current background. A missing file
            // returns Int32Size.Empty without reading anything.
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = BackgroundFullName;
            }

            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return Int32Size.Empty;
            }

            Int32Size size;
            if (!_backgroundSizeCache.TryGetValue(fileName, out size))
            {
                size = ThumbnailHelper.GetImageSize(fileName);
                _backgroundSizeCache.Add(fileName, size);
            }

            return size;
        }

        /// <summary>
        /// A replace both unhooks the old element and hooks the new one. A Clear raises Reset with
        /// no OldItems, which is why OnResetCore removes items singly.
        /// </summary>
        private void Elements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (NotificationObject r in e.OldItems)
                {
                    r.PropertyChanged -= Element_PropertyChanged;
                }
            }

            if (e.NewItems == null) return;

            foreach (NotificationObject r in e.NewItems)
            {
                r.PropertyChanged += Element_PropertyChanged;
            }
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only detailed args carry the old and new values that RaisePropertyChanged forwards.
            if (!(e is DetailedPropertyChangedEventArgs))
                return;

            DetailedPropertyChangedEventArgs args = (DetailedPropertyChangedEventArgs)e;
            // Joins the element's current index with its property name via the Index_Name_Format
            // resource. A sender no longer in the list gives index -1.
            string name = string.Format(Calretec.Engine.Properties.StringTable.Index_Name_Format, _Elements.IndexOf(sender as MontageElementInfo), e.PropertyName);
            RaisePropertyChanged(args.OldValue, args.NewValue, name);
        }

        protected override void OnResetCore()
        {
            // Each RemoveAt raises a Remove event, so every element's handler is detached.
            while (Elements.Count > 0)
            {
                Elements.RemoveAt(Elements.Count - 1);
            }
        }

        public override bool IsDefault
        {
            get
            {
                return Elements.Count == 0;
            }
        }

        public ObservableCollection<MontageElementInfo> Elements { get { return _Elements; } }

        public bool IsRelative
        {
            get { return _IsRelative; }
            set { SetAndRaisePropertyChanged(ref _IsRelative, value, "IsRelative"); }
        }

        /// <summary>
        /// Excluded from JSON because it is derived. Relative names resolve under
        /// Backdrop.BackdropRoot, and rooted ones pass through unchanged.
        /// </summary>
        [JsonIgnore]
        public string BackgroundFullName
        {
            get
            {
                if (Background == null) return null;
                if (!Path.IsPathRooted(Background))
                    return System.IO.Path.Combine(Backdrop.BackdropRoot, Background);
                return Background;
            }
        }

        /// <summary>
        /// Reloaded on every read at size 256.
        /// </summary>
        [JsonIgnore]
        public BitmapSource BackgroundThumbnail
        {
            get
            {
                if (Background != null)
                    return ThumbnailHelper.LoadThumbnail(BackgroundFullName, 256, BitmapCreateOptions.None, false);
                return null;
            }
        }

        public string Background
        {
            get
            {
                return _Background;
            }
            set
            {
                if (!SetAndRaisePropertyChanged(ref _Background, value, "Background"))
                    return;

                RaisePropertyChanged("BackgroundFullName");
                RaisePropertyChanged("BackgroundThumbnail");
            }
        }

        [JsonIgnore]
        public bool IsEditing
        {
            get { return _IsEditing; }
            set { SetAndRaisePropertyChanged(ref _IsEditing, value, "IsEditing"); }
        }

        public Rect CropRect
        {
            get { return _CropRect; }
            set { SetAndRaisePropertyChanged(ref _CropRect, value, "CropRect"); }
        }

    }
}
