/*
 * Keeps mask models held in a settings object in step with view models that wrap them, and tracks
 * a selection over the view models through a CollectionViewSource. The settings object and its
 * model list are found by reflection on first use and cached. Each list's changes are mirrored to
 * the other by a collection-changed handler, guarded by a flag so the mirrored change does not
 * echo back. Selection changes rewire PropertyChanged and call CopyParameters, and new masks get
 * PasteParameters, so subclasses sync their working values through those two hooks. Masks, View
 * and the selection exist only between OnAttach and OnDetach.
 */
using Editor.DesignSurface.Tools;
using Calretec.Core.MVVM;
using Calretec.Engine.Models;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using Calretec.Controls.Commands;
using System.Windows.Input;
using Key = System.Windows.Input.Key;

namespace Calretec.Engine.Tools.Behaviors
{
    public partial class MaskBaseBehavior<TModel, TViewModel, TSettings> : ToolBehavior
    where TModel : LayerInfo
    where TViewModel : LayerInfoViewModel<TModel>
    where TSettings : SettingsBase
    {
        #region Attach

        /// <summary>
        /// View models wrapping each model in _Masks at the same index; null outside attach.
        /// </summary>
        private ObservableCollection<TViewModel> _masksViewModels;
        /// <summary>
        /// The current item of its view is the selection; there is no separate selected-item field.
        /// </summary>
        private CollectionViewSource _collectionViewSource;
        /// <summary>
        /// Cached result of the reflection lookup in Settings.
        /// </summary>
        private TSettings _settings;
        /// <summary>
        /// Cached result of the reflection lookup in _Masks.
        /// </summary>
        private ObservableCollection<TModel> _settingsMasks;
        /// <summary>
        /// Previous selection, kept so OnSelectedItemChanged can unhook its PropertyChanged
        /// handler.
        /// </summary>
        private TViewModel _oldSelectedItem;
        /// <summary>
        /// Set while this class itself edits the model list, so Masks_CollectionChanged ignores
        /// that change instead of mirroring it back into Masks.
        /// </summary>
        private bool _suppressSelfNotify;


        /// <summary>
        /// Each command pairs an action with its enable check from the handlers below.
        /// </summary>
        public MaskBaseBehavior(ToolBehaviorContext toolContext) : base(toolContext)
        {
            DuplicateCommand = new RelayCommandOld(OnDuplicate, CanDuplicate);
            UnselectCommand = new RelayCommandOld(OnUnselect, CanUnselect);
            DeleteCommand = new RelayCommandOld(OnDelete, CanDelete);
            ClearCommand = new RelayCommandOld(OnClear, CanClear);
            ResetCommand = new RelayCommandOld(OnReset, CanReset);
            NewCommand = new RelayCommandOld(OnNew, CanNew);
            CreateCommand = new RelayCommandOld(OnCreate, CanCreate);
            SelectNextCommand = new RelayCommandOld(OnSelectNext, CanSelectNext);
            SelectPreviousCommand = new RelayCommandOld(OnSelectPrevious, CanSelectPrevious);
        }

        #region Commands

        public RelayCommandOld DuplicateCommand { get; private set; }
        public RelayCommandOld UnselectCommand { get; private set; }

        public RelayCommandOld DeleteCommand { get; private set; }
        public RelayCommandOld ClearCommand { get; private set; }
        public RelayCommandOld ResetCommand { get; private set; }
        public RelayCommandOld NewCommand { get; private set; }
        public RelayCommandOld CreateCommand { get; private set; }
        public RelayCommandOld SelectNextCommand { get; private set; }
        public RelayCommandOld SelectPreviousCommand { get; private set; }

        #endregion
        /// <summary>
        /// Builds a model and its view model for the Create command; parameter picks the model
        /// constructor. Null uses the parameterless constructor. An object[] of one or two elements
        /// passes its elements as arguments. Any other object is passed as the single argument. For
        /// example new object[] { a, b } calls TModel(a, b), while an empty or three-element array
        /// throws ArgumentException.
        /// </summary>
        protected TViewModel CreateNewMask(object parameter)
        {
            TModel model;
            if (parameter == null) {
                model = Activator.CreateInstance(typeof(TModel)) as TModel;
            } else if (parameter is object[]) {
                object[] pars = (object[])parameter;
                if (pars.Length == 1) {
                    model = Activator.CreateInstance(typeof(TModel), pars[0]) as TModel;
                } else if (pars.Length == 2) {
                    model = Activator.CreateInstance(typeof(TModel), pars[0], pars[1]) as TModel;
                } else {
                    throw new ArgumentException("Unsupported number of mask constructor arguments.", nameof(parameter));
                }
            } else {
                model = Activator.CreateInstance(typeof(TModel), parameter) as TModel;
            }

            // TViewModel needs a constructor taking this behavior and the model, in that order.
            // PasteParameters then gives the new mask the behavior's current working values.
            TViewModel viewModel = Activator.CreateInstance(typeof(TViewModel), this, model) as TViewModel;
            PasteParameters(viewModel);
            model.IsActive = true;

            return viewModel;
        }
        /// <summary>
        /// Wraps an existing model, as when loading the settings list or mirroring a model added
        /// there. Unlike CreateNewMask it keeps the model's own values and skips PasteParameters. A
        /// null model is replaced by a default one.
        /// </summary>
        protected TViewModel CreateMask(TModel model)
        {
            if (model == null) {
                model = Activator.CreateInstance(typeof(TModel)) as TModel;
            }
            TViewModel viewModel = Activator.CreateInstance(typeof(TViewModel), this, model) as TViewModel;

            model.IsActive = true;

            return viewModel;
        }



        /// <summary>
        /// Adding to Masks triggers OnMasksChanged, which inserts the model into the settings list
        /// and selects the new mask.
        /// </summary>
        protected virtual void OnCreate(object parameter)
        {
            _suppressSelfNotify = true;
            Masks.Add(CreateNewMask(parameter));
            _suppressSelfNotify = false;
        }
        protected virtual void OnReset(object parameter)
        {
            Settings.ResetCommand.Execute(parameter);
        }
        protected virtual bool CanReset(object parameter)
        {
            return Settings != null && Settings.ResetCommand.CanExecute(parameter);
        }
        /// <summary>
        /// Moving the view's current item to null clears the selection and runs the CurrentChanged
        /// path.
        /// </summary>
        protected virtual void OnUnselect(object parameter)
        {
            _collectionViewSource.View.MoveCurrentTo(null);
        }
        protected virtual bool CanUnselect(object parameter)
        {
            return SelectedItem != null;
        }


        /// <summary>
        /// Duplication stays disabled unless a subclass overrides this check and OnDuplicate.
        /// </summary>
        protected virtual bool CanDuplicate(object parameter)
        {
            return false;
        }

        #region Settings / Masks Models

        /// <summary>
        /// Finds the first public property of the Settings type whose type is TSettings, reads it
        /// from ActiveViewModel.Settings and caches the result. If no property has that type, First
        /// throws.
        /// </summary>
        internal TSettings Settings
        {
            get
            {
                if (_settings == null) {
                    _settings = typeof(Settings).GetProperties().First(p => p.PropertyType == typeof(TSettings)).GetValue(ActiveViewModel.Settings, null) as TSettings;
                }
                return _settings;
            }
        }



        protected void Select(TViewModel item)
        {
            _collectionViewSource.View.MoveCurrentTo(item);
        }
        protected virtual void OnDuplicate(object parameter)
        {
        }
        /// <summary>
        /// A TViewModel argument is removed; anything else falls back to the selection. Removing
        /// from Masks runs OnMasksChanged, which disposes the view model and deletes its model from
        /// the settings.
        /// </summary>
        protected virtual void OnDelete(object parameter)
        {
            TViewModel item = parameter as TViewModel;
            if (item == null) item = SelectedItem;
            Masks.Remove(item);
        }
        /// <summary>
        /// Removes from the end one item at a time. Each removal then raises a Remove event, which
        /// OnMasksChanged mirrors and disposes, rather than a Reset.
        /// </summary>
        protected virtual void OnClear(object parameter)
        {
            while (Masks.Count > 0) {
                Masks.Remove(Masks[Masks.Count - 1]);
            }
        }
        protected virtual void OnSelectNext(object parameter)
        {
            _collectionViewSource.View.MoveCurrentToNext();
        }


        protected virtual void OnSelectPrevious(object parameter)
        {
            _collectionViewSource.View.MoveCurrentToPrevious();
        }

        protected virtual void OnNew(object parameter)
        {
            _collectionViewSource.View.MoveCurrentTo(null);
        }


        /// <summary>
        /// New only clears the selection, so it is enabled only while something is selected.
        /// </summary>
        protected virtual bool CanNew(object parameter)
        {
            return HasSelection;
        }
        protected virtual bool CanCreate(object parameter)
        {
            return true;
        }
        protected virtual bool CanDelete(object parameter)
        {
            return parameter != null || HasSelection;
        }
        /// <summary>
        /// Requires at least two masks; a single mask is left to Delete.
        /// </summary>
        protected virtual bool CanClear(object parameter)
        {
            return Masks.Count > 1;
        }

        /// <summary>
        /// Enabled only with a selection that is not last in the list. For example, with three
        /// masks and the third selected, next is disabled while previous stays enabled.
        /// </summary>
        protected virtual bool CanSelectNext(object parameter)
        {
            return Masks.Count > 1 && SelectedItem != null && SelectedItem != Masks.Last();
        }
        protected virtual bool CanSelectPrevious(object parameter)
        {
            return Masks.Count > 1 && SelectedItem != null && SelectedItem != Masks.First();
        }

        #endregion

        #region Masks ViewModels (UI)
        /// <summary>
        /// Null before attach, after detach, or when the view is positioned on no item.
        /// </summary>
        public TViewModel SelectedItem
        {
            get
            {
                if (_collectionViewSource == null) return null;
                return _collectionViewSource.View.CurrentItem as TViewModel;
            }
        }
        public bool HasSelection
        {
            get
            {
                return SelectedItem != null;
            }
        }


        /// <summary>
        /// The first TSettings property typed ObservableCollection&lt;TModel&gt;, read from the
        /// settings object and cached on first read; First throws if there is none.
        /// </summary>
        private ObservableCollection<TModel> _Masks
        {
            get
            {
                if (_settingsMasks == null) {
                    _settingsMasks = typeof(TSettings).GetProperties().First(p => p.PropertyType == typeof(ObservableCollection<TModel>)).GetValue(Settings, null) as ObservableCollection<TModel>; ;
                }
                return _settingsMasks;
            }
        }

        /// <summary>
        /// Null before attach and after detach, so members that read it need an attached behavior.
        /// </summary>
        public ObservableCollection<TViewModel> Masks
        {
            get
            {
                return _masksViewModels;
            }
        }





        #endregion

        #region Attach

        /// <summary>
        /// Order matters here. View models are built from the models before the
        /// CollectionViewSource sees them, and both collection handlers are hooked only after that
        /// fill. The initial adds are therefore not mirrored back into the settings list as
        /// duplicates.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            _masksViewModels = new ObservableCollection<TViewModel>();
            foreach (TModel mask in _Masks) {
                _masksViewModels.Add(CreateMask(mask));
            }
            _collectionViewSource = new CollectionViewSource();
            _collectionViewSource.Source = _masksViewModels;
            _collectionViewSource.View.CurrentChanging += On_collectionViewSource_CurrentChanging;
            _collectionViewSource.View.CurrentChanged += On_collectionViewSource_CurrentChanged;
            // Attachment starts with no selection.
            _collectionViewSource.View.MoveCurrentTo(null);
            _Masks.CollectionChanged += Masks_CollectionChanged;
            _masksViewModels.CollectionChanged += OnMasksChanged;
            RaisePropertyChanged(nameof(ActiveMask));
            // Settings notifications are re-raised under the same property name on this behavior,
            // so bindings to the behavior follow settings changes.
            Settings.PropertyChanged += Settings_PropertyChanged;
        }

        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }
        /// <summary>
        /// Undoes OnAttach: disposes every view model, discards the view and reports the final null
        /// selection.
        /// </summary>
        protected override void OnDetach()
        {
            base.OnDetach();
            Settings.PropertyChanged -= Settings_PropertyChanged;


            // Both handlers are unhooked before the view models are emptied, so these removals are
            // not mirrored as deletions from the settings' model list.
            _Masks.CollectionChanged -= Masks_CollectionChanged;
            _masksViewModels.CollectionChanged -= OnMasksChanged;
            while (_masksViewModels.Count > 0) {
                (_masksViewModels[_masksViewModels.Count - 1] as IDisposable)?.Dispose();
                _masksViewModels.RemoveAt(_masksViewModels.Count - 1);
            }

            _collectionViewSource.View.MoveCurrentTo(null);
            _collectionViewSource.View.CurrentChanging -= On_collectionViewSource_CurrentChanging;
            _collectionViewSource.View.CurrentChanged -= On_collectionViewSource_CurrentChanged;
            _collectionViewSource = null;
            _masksViewModels = null;
            // With the view gone SelectedItem is null, so this unhooks the last selected item's
            // PropertyChanged handler.
            InvokeSelectionChanged();
            RaisePropertyChanged(nameof(ActiveMask));
        }
        /// <summary>
        /// Reports the change from the recorded selection to the current one, then records the
        /// current one for the next call.
        /// </summary>
        private void InvokeSelectionChanged()
        {
            OnSelectedItemChanged(_oldSelectedItem, SelectedItem);
            _oldSelectedItem = SelectedItem;
        }
        /// <summary>
        /// Unhooks the old item, pulls the new item's values into the behavior through
        /// CopyParameters before hooking it, and re-raises ActiveMask.
        /// </summary>
        protected virtual void OnSelectedItemChanged(TViewModel oldValue, TViewModel newValue)
        {
            if (oldValue != null) {
                oldValue.PropertyChanged -= Item_PropertyChanged;
            }
            if (newValue != null) {
                CopyParameters(SelectedItem);
                newValue.PropertyChanged += Item_PropertyChanged;
            }
            RaisePropertyChanged(nameof(ActiveMask));
        }

        /// <summary>
        /// Any property change on the selected mask reloads all working values from it.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CopyParameters(SelectedItem);
        }

        /// <summary>
        /// Valid only while attached, since Masks is null otherwise.
        /// </summary>
        public int MaskCount
        {
            get
            {
                return Masks.Count;
            }
        }

        /// <summary>
        /// Mirrors view-model list changes into the settings model list; the Masks notification is
        /// raised even for suppressed changes.
        /// </summary>
        protected virtual void OnMasksChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(Masks));
            if (_suppressCollectionChanged) return;
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    // Models are inserted at the same indices as the new view models. Each new
                    // item becomes the selection in turn, so after a multi-item add the last one
                    // is selected.
                    int at = e.NewStartingIndex;
                    foreach (TViewModel item in e.NewItems) {
                        _suppressSelfNotify = true;
                        _Masks.Insert(at++, item.Model);
                        _suppressSelfNotify = false;
                        _collectionViewSource.View.MoveCurrentTo(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Each removed view model is disposed if it implements IDisposable, and its
                    // model is removed from the settings by reference.
                    _suppressSelfNotify = true;
                    foreach (TViewModel rit in e.OldItems) {
                        (rit as IDisposable)?.Dispose();
                        _Masks.Remove(rit.Model);
                    }
                    _suppressSelfNotify = false;
                    break;

                // Relies on both lists sharing one order so the indices match.
                case NotifyCollectionChangedAction.Move:
                    _suppressSelfNotify = true;
                    _Masks.Move(e.OldStartingIndex, e.NewStartingIndex);
                    _suppressSelfNotify = false;
                    break;

                // Empties the model list from the end.
                case NotifyCollectionChangedAction.Reset:
                    _suppressSelfNotify = true;
                    while (_Masks.Count > 0) {
                        (Masks.LastOrDefault() as IDisposable)?.Dispose();
                        _Masks.RemoveAt(_Masks.Count - 1);
                    }
                    _suppressSelfNotify = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors changes made directly to the settings model list into the view-model list,
        /// skipping those this class made itself.
        /// </summary>
        private void Masks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_suppressSelfNotify) return;
            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                    int at = e.NewStartingIndex;
                    foreach (TModel item in e.NewItems) {
                        // New models are wrapped by CreateMask, so they keep their own values, and
                        // each one becomes the selection.
                        TViewModel tItem = CreateMask(item);
                        _suppressCollectionChanged = true;
                        Masks.Insert(at++, tItem);
                        _suppressCollectionChanged = false;
                        _collectionViewSource.View.MoveCurrentTo(tItem);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (TModel item in e.OldItems) {
                        // The view model is found by its Model reference; First throws if no view
                        // model wraps the removed model.
                        TViewModel tItem = Masks.First(m => m.Model == item);
                        (tItem as IDisposable)?.Dispose();
                        _suppressCollectionChanged = true;
                        Masks.Remove(tItem);
                        _suppressCollectionChanged = false;
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    // Like the other cases, this move is guarded, so OnMasksChanged does not
                    // repeat it on the collection that raised it.
                    _suppressCollectionChanged = true;
                    Masks.Move(e.OldStartingIndex, e.NewStartingIndex);
                    _suppressCollectionChanged = false;
                    break;

                // Disposes and removes every view model, starting from the end.
                case NotifyCollectionChangedAction.Reset:
                    _suppressCollectionChanged = true;
                    while (Masks.Count > 0) {
                        (Masks.Last() as IDisposable)?.Dispose();
                        Masks.RemoveAt(Masks.Count - 1);
                    }
                    _suppressCollectionChanged = false;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Set while this class itself edits Masks, so OnMasksChanged skips mirroring into the
        /// model list.
        /// </summary>
        bool _suppressCollectionChanged;


        /// <summary>
        /// Null when detached.
        /// </summary>
        public ICollectionView View
        {
            get
            {
                if (_collectionViewSource == null) return null;
                return _collectionViewSource.View;
            }
        }


        private void _maskViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }
        /// <summary>
        /// Runs the selection-changed logic, then copies parameters from any new selection; a null
        /// selection leaves the working values as they were.
        /// </summary>
        private void On_collectionViewSource_CurrentChanged(object sender, EventArgs e)
        {
            InvokeSelectionChanged();
            if (SelectedItem == null) return;
            CopyParameters(SelectedItem);

        }

        private void On_collectionViewSource_CurrentChanging(object sender, CurrentChangingEventArgs e)
        {
        }
        /// <summary>
        /// Subclasses override this to load the behavior's working values from src; it does nothing
        /// here.
        /// </summary>
        protected virtual void CopyParameters(TViewModel src)
        {

        }

        /// <summary>
        /// Subclasses override this to write the behavior's working values into dst; CreateNewMask
        /// calls it for each new mask.
        /// </summary>
        protected virtual void PasteParameters(TViewModel dst)
        {
        }

        #endregion
        #endregion

        #region Applying


        #region Service Interface

        /// <summary>
        /// The base value reports the behavior as identity; subclasses can override it.
        /// </summary>
        public virtual bool IsIdentity
        {
            get
            {
                return true;
            }
        }


        #endregion

        #endregion

        #region Internal Parameters


        private Point? _pointerPosition;
        private Point? _dragStartPosition;
        private Point? _dragCurrentPosition;
        private bool _showMask;
        private TViewModel _hoverMask;

        /// <summary>
        /// Like the other position properties, it notifies only when the value changes.
        /// </summary>
        public virtual Point? PointerPosition
        {
            get { return _pointerPosition; }
            set { SetAndRaisePropertyChanged(ref _pointerPosition, value); }
        }

        public Point? DragStartPosition
        {
            get { return _dragStartPosition; }
            set { SetAndRaisePropertyChanged(ref _dragStartPosition, value); }
        }

        public Point? DragCurrentPosition
        {
            get { return _dragCurrentPosition; }
            set { SetAndRaisePropertyChanged(ref _dragCurrentPosition, value); }
        }

        public bool ShowMask
        {
            get { return _showMask; }
            set { SetAndRaisePropertyChanged(ref _showMask, value); }
        }
        /// <summary>
        /// A pressed Delete key is reported as handled even when CanDelete refuses the deletion.
        /// Key releases and other keys go to the base handler.
        /// </summary>
        protected override bool OnKey(Key key, bool isDown)
        {
            if (key == Key.Delete && isDown) {
                if (CanDelete(null)) {
                    OnDelete(null);
                }
                return true;
            }
            return base.OnKey(key, isDown);
        }
        /// <summary>
        /// Notifies only when a different item is set.
        /// </summary>
        public TViewModel HoverItem
        {
            get { return _hoverMask; }
            set
            {
                if (_hoverMask == value) return;
                _hoverMask = value;
                RaisePropertyChanged(nameof(HoverItem));
            }
        }


        #endregion
    }



}
