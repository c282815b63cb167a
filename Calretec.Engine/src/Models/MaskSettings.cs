/*
 * Keeps four observable lists of mask filters (graduated, radial, paint and path) and turns any
 * change on a filter, or on a stroke inside a paint filter, into a property change of these
 * settings. The change is named by a path giving the list and the index. The constructor hooks
 * each list's CollectionChanged, and that handler attaches or detaches the per-item handlers,
 * adding stroke-list and per-stroke hooks for paint filters. The property handlers pass on old and
 * new values only when the event carries DetailedPropertyChangedEventArgs. Reset empties the
 * lists, and empty lists mean both default and identity.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

using Newtonsoft.Json;

using Calretec.Core.MVVM;


namespace Calretec.Engine.Models
{
    public class MaskSettings : SettingsBase
    {
        /// <summary>
        /// These lists are assigned only here and returned as-is by the properties below, so the
        /// CollectionChanged hooks set in the constructor stay attached for the life of the object.
        /// </summary>
        private ObservableCollection<GraduatedFilterInfo> _gradFilters = new();
        private ObservableCollection<RadialFilterInfo> _radialFilters = new();
        private ObservableCollection<PaintFilterInfo> _paintFilters = new();
        private ObservableCollection<PathFilterInfo> _pathFilters = new();


        public MaskSettings()
        {
            _gradFilters.CollectionChanged += CollectionChanged;
            _radialFilters.CollectionChanged += CollectionChanged;
            _paintFilters.CollectionChanged += CollectionChanged;
            _pathFilters.CollectionChanged += CollectionChanged;
        }

        /// <summary>
        /// Keeps event hooks in step with list contents: removed items lose their handlers and
        /// added items gain them, so a removed filter stops reporting changes. The foreach casts
        /// each item to AdjustmentsLayerInfo. A Reset notification, as raised by Clear, carries no
        /// OldItems, so nothing is detached in that case.
        /// </summary>
        private void CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems is not null)
            {
                foreach (AdjustmentsLayerInfo item in e.OldItems)
                {
                    item.PropertyChanged -= GradFilter_PropertyChanged;

                    if (item is PaintFilterInfo paintFilter)
                    {
                        paintFilter.Strokes.CollectionChanged -= StrokeCollection_CollectionChanged;

                        foreach (StrokeInfo stroke in paintFilter.Strokes)
                            stroke.PropertyChanged -= StrokeViewModel_PropertyChanged;
                    }
                }
            }

            if (e.NewItems is not null)
            {
                // Strokes already inside a paint filter when it is added are hooked here, and
                // strokes added to its list later are hooked by the stroke collection handler.
                foreach (AdjustmentsLayerInfo item in e.NewItems)
                {
                    item.PropertyChanged += GradFilter_PropertyChanged;

                    if (item is PaintFilterInfo paintFilter)
                    {
                        paintFilter.Strokes.CollectionChanged += StrokeCollection_CollectionChanged;

                        foreach (StrokeInfo stroke in paintFilter.Strokes)
                            stroke.PropertyChanged += StrokeViewModel_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Hooks or unhooks single strokes as they enter or leave any paint filter's stroke list;
        /// the sender list is not needed because the stroke handler finds its filter by searching.
        /// </summary>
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
        /// Finds the stroke's owner by scanning paint filters in order and stops at the first one
        /// holding it; a stroke found in no list raises nothing. For a stroke at index 0 of the
        /// second paint filter, the name is PaintFilters|[1]&gt;Strokes|[0]&gt; followed by the
        /// property name.
        /// </summary>
        private void StrokeViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e is not DetailedPropertyChangedEventArgs dpce)
                return;

            if (sender is not StrokeInfo svm)
                return;

            for (int i = 0; i < _paintFilters.Count; i++)
            {
                int j = _paintFilters[i].Strokes.IndexOf(svm);

                if (j == -1)
                    continue;

                string fullName = $"PaintFilters|[{i}]>Strokes|[{j}]>{e.PropertyName}";

                RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);

                break;
            }
        }

        /// <summary>
        /// Prefixes the changed property with the list name and the filter's index, using '.'
        /// before the property where stroke names use '&gt;'. For the third graduated filter the
        /// name is GradFilters|[2]. followed by the property name. A sender of none of the four
        /// types is ignored.
        /// </summary>
        private void GradFilter_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e is not DetailedPropertyChangedEventArgs dpce)
                return;

            if (sender is GraduatedFilterInfo gradFilter)
            {
                string fullName = $"GradFilters|[{_gradFilters.IndexOf(gradFilter)}].{e.PropertyName}";

                RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);
            }
            else if (sender is RadialFilterInfo radialFilter)
            {
                string fullName = $"RadialFilters|[{_radialFilters.IndexOf(radialFilter)}].{e.PropertyName}";

                RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);
            }
            else if (sender is PaintFilterInfo paintFilter)
            {
                string fullName = $"PaintFilters|[{_paintFilters.IndexOf(paintFilter)}].{e.PropertyName}";

                RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);
            }
            else if (sender is PathFilterInfo pathFilter)
            {
                string fullName = $"PathFilters|[{_pathFilters.IndexOf(pathFilter)}].{e.PropertyName}";

                RaisePropertyChanged(dpce.OldValue, dpce.NewValue, fullName);
            }
        }

        protected override void OnResetCore()
        {
            // Removing one item at a time from the end raises a Remove notification with the item
            // in OldItems, so CollectionChanged detaches its handlers; Clear would raise Reset
            // with no OldItems.
            while (_gradFilters.Count > 0)
                _gradFilters.RemoveAt(_gradFilters.Count - 1);

            while (_radialFilters.Count > 0)
                _radialFilters.RemoveAt(_radialFilters.Count - 1);

            while (_paintFilters.Count > 0)
                _paintFilters.RemoveAt(_paintFilters.Count - 1);

            while (_pathFilters.Count > 0)
                _pathFilters.RemoveAt(_pathFilters.Count - 1);
        }

        /// <summary>
        /// The settings count as default, and also as identity, only when all four lists are empty.
        /// </summary>
        public override bool IsDefault =>
            _gradFilters.Count == 0 &&
            _radialFilters.Count == 0 &&
            _paintFilters.Count == 0 &&
            _pathFilters.Count == 0;

        public override bool IsIdentity => IsDefault;

        public ObservableCollection<GraduatedFilterInfo> GraduatedFilters => _gradFilters;

        public ObservableCollection<RadialFilterInfo> RadialFilters => _radialFilters;

        public ObservableCollection<PaintFilterInfo> PaintFilters => _paintFilters;

        public ObservableCollection<PathFilterInfo> PathFilters => _pathFilters;

        /// <summary>
        /// Raises a change named after the class itself, with no old or new values, so listeners
        /// see the settings as changed without any specific path.
        /// </summary>
        internal void ForceChange()
        {
            RaisePropertyChanged(nameof(MaskSettings));
        }
    }
}
