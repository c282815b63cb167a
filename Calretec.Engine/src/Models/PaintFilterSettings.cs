/*
 * Holds a list of paint filters and republishes changes on any filter, or on any of its strokes,
 * as property changes of these settings, named by list path. Adding or removing a filter rewires
 * the handlers on the filter, its stroke list and each stroke, then calls ForceChange. When a
 * stroke list gains or loses strokes, only those strokes are rewired. The settings are default and
 * identity only when the list is empty.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using Newtonsoft.Json;

using Calretec.Core.MVVM;

namespace Calretec.Engine.Models
{
    public class PaintFilterSettings : SettingsBase
    {
        private ObservableCollection<PaintFilterInfo> _paintFilters = [];


        public PaintFilterSettings()
        {
            PaintFilters.CollectionChanged += CollectionChanged;
        }

        /// <summary>
        /// Handlers are removed for old items before they are added for new ones, so a Replace
        /// moves the hooks from the old filter to the new one; ForceChange runs for every
        /// notification, including moves.
        /// </summary>
        private void CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems is not null)
            {
                foreach (PaintFilterInfo item in e.OldItems)
                {
                    item.Strokes.CollectionChanged -= StrokeCollection_CollectionChanged;
                    foreach (StrokeInfo stroke in item.Strokes)
                    {
                        stroke.PropertyChanged -= StrokeViewModel_PropertyChanged;
                    }
                    item.PropertyChanged -= PaintFilter_PropertyChanged;
                }
            }

            if (e.NewItems is not null)
            {
                foreach (PaintFilterInfo item in e.NewItems)
                {
                    item.PropertyChanged += PaintFilter_PropertyChanged;
                    foreach (StrokeInfo stroke in item.Strokes)
                    {
                        stroke.PropertyChanged += StrokeViewModel_PropertyChanged;
                    }
                    item.Strokes.CollectionChanged += StrokeCollection_CollectionChanged;
                }
            }

            ForceChange();
        }

        private void StrokeCollection_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems is not null)
            {
                foreach (StrokeInfo item in e.OldItems)
                {
                    item.PropertyChanged -= StrokeViewModel_PropertyChanged;
                }
            }

            if (e.NewItems is not null)
            {
                foreach (StrokeInfo item in e.NewItems)
                {
                    item.PropertyChanged += StrokeViewModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Finds the first paint filter whose stroke list contains the sender and builds a name
        /// such as PaintFilters|[0]&gt;Strokes|[2]&gt; followed by the property; args without old
        /// and new values are ignored.
        /// </summary>
        private void StrokeViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e is not DetailedPropertyChangedEventArgs dpce)
                return;

            PaintFilterInfo? paintFilter = PaintFilters.FirstOrDefault(i => i.Strokes.Contains(sender!));
            string fullName = $"PaintFilters|[{PaintFilters.IndexOf(paintFilter!)}]>Strokes|[{paintFilter!.Strokes.IndexOf((sender as StrokeInfo)!)}]>{e.PropertyName}";

            RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);
        }

        private void PaintFilter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e is not DetailedPropertyChangedEventArgs dpce)
                return;

            // Filter-level names use '.' before the property, for example
            // PaintFilters|[1].InvertMask.
            string fullName = $"PaintFilters|[{PaintFilters.IndexOf((sender as PaintFilterInfo)!)}].{e.PropertyName}";

            RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);
        }

        protected override void OnResetCore()
        {
            // Removing from the end one item at a time produces Remove notifications carrying
            // OldItems, so each filter is unhooked; Clear would raise Reset without them.
            while (PaintFilters.Count > 0)
                PaintFilters.RemoveAt(PaintFilters.Count - 1);
        }

        public override bool IsDefault => PaintFilters.Count == 0;

        public override bool IsIdentity => IsDefault;

        public ObservableCollection<PaintFilterInfo> PaintFilters => _paintFilters;
    }
}
