/*
 * Raises PropertyChanged for a view-model object and passes each change on to the properties
 * declared, by attributes, to depend on it. The constructor reflects once over the runtime type's
 * properties and builds reverse maps from a changed name to the property names that must be raised
 * with it. RaisePropertyChanged walks the same-object map recursively. Outside objects and
 * collections are registered by name with AddDependencySource and listened to through the WPF weak
 * event managers. ReceiveWeakEvent maps each incoming event back to that name and raises the
 * dependents found in the external, collection or collection-item map, and for collections
 * registered with item listening it keeps the item subscriptions in step with the collection's
 * contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;

namespace Calretec.Controls.MVVM {
    /// <summary>
    /// Only the event field is updated atomically; the maps, the registration dictionaries and the
    /// any-change flag are plain fields with no locking, so handlers run on whichever thread raised
    /// the change.
    /// </summary>
    public abstract class NotifyPropertyChangedObject : INotifyPropertyChanged, IWeakEventListener {
        #region 関するフィールド

        /// <summary>
        /// Same-object map from a depended property name to the properties declared dependent on
        /// it. For example, Total marked on Price and Count gives Price→[Total] and Count→[Total].
        /// It is null when no property carries such an attribute.
        /// </summary>
        private readonly Dictionary<string, List<string>> _inverseInterProxyDic;
        /// <summary>
        /// Registered INotifyPropertyChanged sources mapped to the name they were registered under.
        /// The dictionary is created on first registration, so lookups can skip it until then.
        /// </summary>
        private readonly Lazy<Dictionary<INotifyPropertyChanged, string>> _inverseDependentProxyDic = new Lazy<Dictionary<INotifyPropertyChanged, string>>();
        /// <summary>
        /// External map: source name → source property name → own properties to raise. The
        /// empty-string property key holds the properties declared with no source property name.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, HashSet<string>>> _inverseExternalProxyDic;
        /// <summary>
        /// Registered collection sources mapped to their name, matched against the SourceName of
        /// the collection attributes.
        /// </summary>
        private readonly Lazy<Dictionary<INotifyCollectionChanged, string>> _inverseExternalCollectionProxyDic = new Lazy<Dictionary<INotifyCollectionChanged, string>>();
        /// <summary>
        /// Records, for each registered collection, whether its items are listened to, so that
        /// removal knows whether to detach them.
        /// </summary>
        private readonly Lazy<Dictionary<INotifyCollectionChanged, bool>> _inverseExternalCollectionIsListenItemsProxyDic = new Lazy<Dictionary<INotifyCollectionChanged, bool>>();
        /// <summary>
        /// Collection map: source name → own properties raised on every CollectionChanged of that
        /// source.
        /// </summary>
        private readonly Dictionary<string, HashSet<string>> _inverseCollectionProxyDic;
        /// <summary>
        /// Item map: source name → item property name → own properties raised when an item of that
        /// source changes that property.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, List<string>>> _inverseCollectionItemProxyDic;
        /// <summary>
        /// Each listened item mapped to the name of the collection it came from. An item can be
        /// held under one name only, because a second Add of the same item throws.
        /// </summary>
        private readonly Lazy<Dictionary<INotifyPropertyChanged, string>> _collectionItemProxyDic = new Lazy<Dictionary<INotifyPropertyChanged, string>>();

        /// <summary>
        /// Backing delegate of PropertyChanged. The add and remove accessors replace it as a whole
        /// and never change it in place.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Set while the dependents declared with no property name are being raised, so the
        /// changes they raise do not raise them again.
        /// </summary>
        private bool _isRaisingAnyChangeDependents;
        #endregion 関するフィールド

        #region 構築関係
        /// <summary>
        /// Builds the four attribute maps by reflection over GetType(). That call returns the
        /// runtime type, so a derived type's attributes are seen even though this runs in the base
        /// constructor; the work is repeated for every instance.
        /// </summary>
        public NotifyPropertyChangedObject() {
            _inverseInterProxyDic = MakeInverseInterProxyDic();
            _inverseExternalProxyDic = MakeInverseExternalProxyDic();
            _inverseCollectionProxyDic = MakeInverseCollectionProxyDic();
            _inverseCollectionItemProxyDic = MakeInverseCollectionItemProxyDic();
        }
        #endregion 構築関係

        #region イベント関係
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var invoker = _propertyChanged;
                PropertyChangedEventHandler comparand;
                // Delegates are immutable, so a new combined delegate is built and swapped in only
                // if the field still holds the delegate it was built from. If another thread
                // changed the field meanwhile, CompareExchange returns the newer value and the
                // loop retries with it, so no subscription is lost.
                do {
                    comparand = invoker;
                    var newInvoker = (PropertyChangedEventHandler)System.Delegate.Combine(comparand, value);
                    invoker = Interlocked.CompareExchange(ref _propertyChanged, newInvoker, comparand);
                }
                while(invoker != comparand);
            }
            remove {
                var invoker = _propertyChanged;
                PropertyChangedEventHandler comparand;
                // Uses the same retry loop as add. Delegate.Remove drops the last matching entry
                // and returns the list unchanged when the handler is absent.
                do {
                    comparand = invoker;
                    var newInvoker = (PropertyChangedEventHandler)System.Delegate.Remove(comparand, value);
                    invoker = Interlocked.CompareExchange(ref _propertyChanged, newInvoker, comparand);
                }
                while(invoker != comparand);
            }
        }

        /// <summary>
        /// プロパティ通知の処理を実行する。
        /// </summary>
        public void CheckAccessExecute(Action action) {
            Assert.IsNotNull(action, "action");
            // Runs the delegate at once on the calling thread.
            action();
        }

        /// <summary>
        /// プロパティ通知の処理を実行する。
        /// </summary>
        public void CheckAccessBeginExecute(Action action) {
            Assert.IsNotNull(action, "action");
            action();
        }

        /// <summary>
        /// プロパティ通知の処理を実行し、その結果を返す。
        /// </summary>
        public TResult CheckAccessExecute<TResult>(Func<TResult> func) {
            Assert.IsNotNull(func, "func");
            return func();
        }

        /// <summary>
        /// プロパティ変更通知イベントを発行する。
        /// </summary>
        /// <param name="propertyName">プロパティ名</param>
        protected virtual void RaisePropertyChanged(string propertyName, bool inter = true) {
            Debug.WriteLine(">RaisePropertyChanged:{0}", propertyName);
            // Copied to a local so that a handler removed on another thread between the null check
            // and the call cannot leave a null to invoke.
            var exec = _propertyChanged;
            if(exec != null) {
                exec(this, new PropertyChangedEventArgs(propertyName));
            }
            // Passing inter as false raises only this name. A null or empty name, which WPF reads
            // as "all properties", raises no dependents at all, so the empty-key dependents are
            // not treated as depending on it.
            if(inter && _inverseInterProxyDic != null && !string.IsNullOrEmpty(propertyName)) {
                // Each dependent is raised through RaisePropertyChanged again, so chains cascade.
                // If B depends on A and C depends on B, setting A raises A, then B, then C.
                InternalRaisePropertyChanged(_inverseInterProxyDic, propertyName);
                // Dependents declared with no property name are raised for every change, except
                // when they are the property that just changed, and not again for the changes
                // raised while they are raised: otherwise two of them (or one and a property that
                // depends on it) would raise each other forever.
                if(!_isRaisingAnyChangeDependents) {
                    // The flag is cleared in finally, so an exception thrown by a handler does not
                    // leave the any-change dependents switched off for good.
                    _isRaisingAnyChangeDependents = true;
                    try {
                        InternalRaisePropertyChanged(_inverseInterProxyDic, string.Empty, new[] { propertyName });
                    } finally {
                        _isRaisingAnyChangeDependents = false;
                    }
                }
            }
            Debug.WriteLine("<RaisePropertyChanged");
        }

        /// <summary>
        /// Stores the value and raises the caller's name only when the value differs, and returns
        /// whether it did. The name comes from CallerMemberName, so a property setter calls this
        /// without naming itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged<T>(ref T propertyDataField, T value, [CallerMemberName] string propertyName = null) {
            // Equality is decided in this order: the new value's IEquatable<T>.Equals when it has
            // one, object Equals for enums, and reference identity otherwise. A null value has no
            // IEquatable, so it falls to ReferenceEquals: null over null returns false, and null
            // over an object returns true.
            var equatable = value as IEquatable<T>;
            var isEqual = equatable != null
                ? equatable.Equals(propertyDataField)
                : (typeof(T).IsSubclassOf(typeof(Enum)) ? Equals(value, propertyDataField) : ReferenceEquals(value, propertyDataField));
            // The field is assigned before raising, so handlers that read the property see the new
            // value.
            if(!isEqual) {
                propertyDataField = value;
                this.RaisePropertyChanged(propertyName);
            }
            return !isEqual;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged(ref string propertyDataField, string value, [CallerMemberName] string propertyName = null) {
            // The comparison is ordinal, so a change of case counts as a change. Null equals only
            // null, so "" over null raises.
            if(string.Equals(propertyDataField, value, StringComparison.Ordinal)) {
                return false;
            } else {
                propertyDataField = value;
                this.RaisePropertyChanged(propertyName);
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged(ref int propertyDataField, int value, [CallerMemberName] string propertyName = null) {
            if(propertyDataField == value) {
                return false;
            } else {
                propertyDataField = value;
                this.RaisePropertyChanged(propertyName);
                return true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged(ref bool propertyDataField, bool value, [CallerMemberName] string propertyName = null) {
            if(propertyDataField == value) {
                return false;
            } else {
                propertyDataField = value;
                this.RaisePropertyChanged(propertyName);
                return true;
            }
        }

        /// <summary>
        /// Registers an outside object under a name used by ValueDependsOnExternalProperty
        /// attributes. The weak subscription with an empty property name delivers every property
        /// change of the source without the source keeping this object alive. Registering the same
        /// source twice throws from Dictionary.Add before any subscription is made.
        /// </summary>
        protected void AddDependencySource(string name, INotifyPropertyChanged source) {
            Assert.IsNotEmpty(name, "name", notNull: false);
            Assert.IsNotNull(source, "source");
            _inverseDependentProxyDic.Value.Add(source, name);
            PropertyChangedEventManager.AddListener(source, this, string.Empty);
        }

        protected void RemoveDependencySource(string name, INotifyPropertyChanged source) {
            Assert.IsNotEmpty(name, "name", notNull: false);
            Assert.IsNotNull(source, "source");
            // Unsubscribes first. The name is only checked; the entry is found by source.
            PropertyChangedEventManager.RemoveListener(source, this, string.Empty);
            _inverseDependentProxyDic.Value.Remove(source);
        }

        /// <summary>
        /// Registers a collection under a name matched by ValueDependsOnCollection and, with
        /// isListenItems set, by ValueDependsOnCollectionItemProperty. Items that do not implement
        /// INotifyPropertyChanged are skipped, and a source that is not IEnumerable attaches no
        /// items.
        /// </summary>
        protected void AddDependencySource(string name, INotifyCollectionChanged source, bool isListenItems = false) {
            Assert.IsNotEmpty(name, "name", notNull: false);
            Assert.IsNotNull(source, "source");
            _inverseExternalCollectionProxyDic.Value.Add(source, name);
            _inverseExternalCollectionIsListenItemsProxyDic.Value.Add(source, isListenItems);
            CollectionChangedEventManager.AddListener(source, this);
            if(isListenItems) {
                foreach(var item in (source as IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>()) {
                    AddCollectionItem(name, item);
                }
            }
        }

        protected void RemoveDependencySource(string name, INotifyCollectionChanged source) {
            Assert.IsNotEmpty(name, "name", notNull: false);
            Assert.IsNotNull(source, "source");
            // Read before the flag entry is removed below; afterwards IsListenItems would report
            // false and the current items would stay subscribed.
            var isListenItems = this.IsListenItems(source);
            CollectionChangedEventManager.RemoveListener(source, this);
            _inverseExternalCollectionProxyDic.Value.Remove(source);
            _inverseExternalCollectionIsListenItemsProxyDic.Value.Remove(source);
            if(isListenItems) {
                foreach(var item in (source as IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>()) {
                    RemoveCollectionItem(name, item);
                }
            }
        }

        /// <summary>
        /// Returns null for a source never registered, without creating the lazy dictionary.
        /// </summary>
        protected string GetDependencySourceName(INotifyPropertyChanged source) {
            string sourceName = null;
            if(_inverseDependentProxyDic.IsValueCreated) {
                _inverseDependentProxyDic.Value.TryGetValue(source, out sourceName);
            }
            return sourceName;
        }

        protected string GetDependencySourceName(INotifyCollectionChanged source) {
            string sourceName = null;
            if(_inverseExternalCollectionProxyDic.IsValueCreated) {
                _inverseExternalCollectionProxyDic.Value.TryGetValue(source, out sourceName);
            }
            return sourceName;
        }

        /// <summary>
        /// Returns false both for an unregistered collection and for one registered without item
        /// listening.
        /// </summary>
        protected bool IsListenItems(INotifyCollectionChanged source) {
            var isListenItems = false;
            if(_inverseExternalCollectionIsListenItemsProxyDic.IsValueCreated) {
                _inverseExternalCollectionIsListenItemsProxyDic.Value.TryGetValue(source, out isListenItems);
            }
            return isListenItems;
        }

        /// <summary>
        /// Subscribes an item for every property change and records the collection name it belongs
        /// to, which ReceiveWeakEvent uses to find the item-map entry.
        /// </summary>
        protected void AddCollectionItem(string name, INotifyPropertyChanged source) {
            Assert.IsNotEmpty(name, "name", notNull: false);
            Assert.IsNotNull(source, "source");
            _collectionItemProxyDic.Value.Add(source, name);
            PropertyChangedEventManager.AddListener(source, this, string.Empty);
        }

        protected void RemoveCollectionItem(string name, INotifyPropertyChanged source) {
            Assert.IsNotEmpty(name, "name", notNull: false);
            Assert.IsNotNull(source, "source");
            PropertyChangedEventManager.RemoveListener(source, this, string.Empty);
            _collectionItemProxyDic.Value.Remove(source);
        }

        protected string GetCollectionSourceName(INotifyPropertyChanged source) {
            string sourceName = null;
            if(_collectionItemProxyDic.IsValueCreated) {
                _collectionItemProxyDic.Value.TryGetValue(source, out sourceName);
            }
            return sourceName;
        }

        /// <summary>
        /// Dispatches by manager type and returns true for the two managers this class subscribes
        /// to. It is virtual so that derived types can extend it; the explicit interface method
        /// below calls it.
        /// </summary>
        protected virtual bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            if(managerType == typeof(PropertyChangedEventManager)) {
                var source = (INotifyPropertyChanged)sender;
                var args = (PropertyChangedEventArgs)e;

                // A sender may be both a registered source and a collection item, so both lookups
                // run for each property event.
                var sourceName = this.GetDependencySourceName(source);
                if(sourceName != null && _inverseExternalProxyDic != null && _inverseExternalProxyDic.TryGetValue(sourceName, out var names1)) {
                    // A named change raises the dependents of that property and then those
                    // declared without one. For example, with Title declared on (Model, Name) and
                    // Header on (Model), Model raising Name raises Title and then Header.
                    if(!string.IsNullOrEmpty(args.PropertyName)) {
                        InternalRaisePropertyChanged(names1, args.PropertyName);
                        InternalRaisePropertyChanged(names1, string.Empty);
                    } else {
                        // An empty or null name means all properties changed, so every dependent
                        // of the source is raised, each through RaisePropertyChanged so that
                        // same-object dependents cascade too.
                        foreach(var names in names1.Values) {
                            foreach(var name in names) {
                                this.RaisePropertyChanged(name);
                            }
                        }
                    }
                }

                var collSourceName = this.GetCollectionSourceName(source);
                // Items follow the same scheme, keyed by the name of the collection the item came
                // from rather than by the item itself.
                if(collSourceName != null && _inverseCollectionItemProxyDic != null && _inverseCollectionItemProxyDic.TryGetValue(collSourceName, out var names2)) {
                    if(!string.IsNullOrEmpty(args.PropertyName)) {
                        InternalRaisePropertyChanged(names2, args.PropertyName);
                        InternalRaisePropertyChanged(names2, string.Empty);
                    } else {
                        //突合せが出来ないので全部
                        foreach(var names in names2.Values) {
                            foreach(var name in names) {
                                this.RaisePropertyChanged(name);
                            }
                        }
                    }
                }
                return true;
            } else if(managerType == typeof(CollectionChangedEventManager)) {
                var source = (INotifyCollectionChanged)sender;
                var args = (NotifyCollectionChangedEventArgs)e;

                var name = this.GetDependencySourceName(source);
                var isListenItems = this.IsListenItems(source);
                if(name != null) {
                    // Note the lookup key is the registered source name, matched against
                    // ValueDependsOnCollection.SourceName. The map is null when the type declares
                    // no such attribute, e.g. only item-property ones.
                    if(_inverseCollectionProxyDic != null) {
                        // Every change of the collection, whatever its action, raises all
                        // properties declared on that source name.
                        InternalRaisePropertyChanged(_inverseCollectionProxyDic, name);
                    }
                    if(isListenItems) {
                        // Old items are detached before new ones are attached, so a Move, or a
                        // Replace of an item with itself, which name the same item in both, does
                        // not make Add hit the duplicate key.
                        if(args.OldItems != null) {
                            foreach(var item in args.OldItems.OfType<INotifyPropertyChanged>()) {
                                this.RemoveCollectionItem(name, item);
                            }
                        }
                        if(args.NewItems != null) {
                            foreach(var item in args.NewItems.OfType<INotifyPropertyChanged>()) {
                                this.AddCollectionItem(name, item);
                            }
                        }
                        // A Reset (e.g. Clear) carries no OldItems: the items listened to from this
                        // source are detached and those it holds now attached, so an item of a
                        // cleared collection is not listened to still, nor re-added on the
                        // duplicate key.
                        if(args.Action == NotifyCollectionChangedAction.Reset) {
                            // ToList takes a snapshot of the keys first, because
                            // RemoveCollectionItem removes from the same dictionary, and
                            // enumerating it while it changes would throw.
                            foreach(var item in _collectionItemProxyDic.Value.Where(pair => pair.Value == name).Select(pair => pair.Key).ToList()) {
                                this.RemoveCollectionItem(name, item);
                            }
                            // Reads the collection's current contents, which after a Clear are
                            // empty, so nothing is attached.
                            foreach(var item in (source as IEnumerable)?.OfType<INotifyPropertyChanged>() ?? Enumerable.Empty<INotifyPropertyChanged>()) {
                                this.AddCollectionItem(name, item);
                            }
                        }
                    }
                }
                return true;
            } else {
                // Any other manager is reported as not handled.
                return false;
            }
        }
        #endregion イベント関係

        #region メソッド
        /// <summary>
        /// The typed lookup returns DependsOnPropertyAttribute and every subclass of it, so both
        /// the value and the validation variants land in this single map.
        /// </summary>
        private Dictionary<string, List<string>> MakeInverseInterProxyDic() {
            // 自分の型のプロパティすべてを対象とする。
            var props = this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            // The map stays null until a first attribute is met, so types without any such
            // attribute leave the field null and RaisePropertyChanged skips the lookup.
            Dictionary<string, List<string>> inverseRevalidateProxyDic = null;
            foreach(var prop in props) {
                var attrs = prop.GetCustomAttributes(typeof(DependsOnPropertyAttribute), true).Cast<DependsOnPropertyAttribute>().ToArray();
                foreach(var attr in attrs) {
                    if(inverseRevalidateProxyDic == null) {
                        inverseRevalidateProxyDic = new Dictionary<string, List<string>>();
                    }
                    foreach(var dependedPropertyName in attr.PropertyNames) {
                        if(!inverseRevalidateProxyDic.TryGetValue(dependedPropertyName, out var inverseRevalidators)) {
                            inverseRevalidators = new List<string>();
                            inverseRevalidateProxyDic.Add(dependedPropertyName, inverseRevalidators);
                        }
                        // A List keeps duplicates, but InternalRaisePropertyChanged's Except
                        // raises each name only once.
                        inverseRevalidators.Add(prop.Name);
                    }
                }
            }
            return inverseRevalidateProxyDic;
        }

        /// <summary>
        /// For example, [ValueDependsOnExternalProperty("Model", "Name")] on Title and
        /// [ValueDependsOnExternalProperty("Model")] on Header give Model → {Name → {Title}, "" →
        /// {Header}}.
        /// </summary>
        private Dictionary<string, Dictionary<string, HashSet<string>>> MakeInverseExternalProxyDic() {
            Dictionary<string, Dictionary<string, HashSet<string>>> inverseExternalProxyDic = null;
            foreach(var prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                // Unlike the same-object scan, attributes are read here with inherit false.
                foreach(var attri in prop.GetCustomAttributes(false).OfType<ValueDependsOnExternalPropertyAttribute>()) {
                    if(inverseExternalProxyDic == null) {
                        inverseExternalProxyDic = new Dictionary<string, Dictionary<string, HashSet<string>>>();
                    }
                    if(!inverseExternalProxyDic.TryGetValue(attri.SourceName, out var inverseExternalProxyDicOfExternalSource)) {
                        inverseExternalProxyDicOfExternalSource = new Dictionary<string, HashSet<string>>();
                        inverseExternalProxyDic.Add(attri.SourceName, inverseExternalProxyDicOfExternalSource);
                    }
                    if(!inverseExternalProxyDicOfExternalSource.TryGetValue(attri.PropertyName, out var inverseExternalProxyDicOfExternalSourceDependsOnProperty)) {
                        inverseExternalProxyDicOfExternalSourceDependsOnProperty = new HashSet<string>();
                        inverseExternalProxyDicOfExternalSource.Add(attri.PropertyName, inverseExternalProxyDicOfExternalSourceDependsOnProperty);
                    }
                    inverseExternalProxyDicOfExternalSourceDependsOnProperty.Add(prop.Name);
                }
            }
            return inverseExternalProxyDic;
        }

        /// <summary>
        /// For example, [ValueDependsOnCollectionItemProperty("Rows", "Amount")] on Sum gives Rows
        /// → {Amount → [Sum]}, used only for collections registered with item listening.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> MakeInverseCollectionItemProxyDic() {
            Dictionary<string, Dictionary<string, List<string>>> inverseExternalCollectionItemProxyDic = null;
            foreach(var prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                foreach(var attri in prop.GetCustomAttributes(false).OfType<ValueDependsOnCollectionItemPropertyAttribute>()) {
                    if(inverseExternalCollectionItemProxyDic == null) {
                        inverseExternalCollectionItemProxyDic = new Dictionary<string, Dictionary<string, List<string>>>();
                    }
                    if(!inverseExternalCollectionItemProxyDic.TryGetValue(attri.SourceName, out var inverseExternalCollectionItemProxyDicOfExternalSource)) {
                        inverseExternalCollectionItemProxyDicOfExternalSource = new Dictionary<string, List<string>>();
                        inverseExternalCollectionItemProxyDic.Add(attri.SourceName, inverseExternalCollectionItemProxyDicOfExternalSource);
                    }
                    foreach(var name in attri.PropertyNames) {
                        if(!inverseExternalCollectionItemProxyDicOfExternalSource.TryGetValue(name, out var inverseExternalCollectionItemProxyDicOfExternalSourceDependsOnProperty)) {
                            inverseExternalCollectionItemProxyDicOfExternalSourceDependsOnProperty = new List<string>();
                            inverseExternalCollectionItemProxyDicOfExternalSource.Add(name, inverseExternalCollectionItemProxyDicOfExternalSourceDependsOnProperty);
                        }
                        inverseExternalCollectionItemProxyDicOfExternalSourceDependsOnProperty.Add(prop.Name);
                    }
                }
            }
            return inverseExternalCollectionItemProxyDic;
        }

        /// <summary>
        /// For example, [ValueDependsOnCollection("Rows")] on both Count and RowsText gives Rows →
        /// {Count, RowsText}.
        /// </summary>
        private Dictionary<string, HashSet<string>> MakeInverseCollectionProxyDic() {
            Dictionary<string, HashSet<string>> inverseExternalCollectionProxyDic = null;
            foreach(var prop in this.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                foreach(var attri in prop.GetCustomAttributes(false).OfType<ValueDependsOnCollectionAttribute>()) {
                    if(inverseExternalCollectionProxyDic == null) {
                        inverseExternalCollectionProxyDic = new Dictionary<string, HashSet<string>>();
                    }
                    if(!inverseExternalCollectionProxyDic.TryGetValue(attri.SourceName, out var names)) {
                        names = new HashSet<string>();
                        inverseExternalCollectionProxyDic.Add(attri.SourceName, names);
                    }
                    names.Add(prop.Name);
                }
            }
            return inverseExternalCollectionProxyDic;
        }

        /// <summary>
        /// Looks up the dependents of one key and raises each one not listed in overrideNames. A
        /// missing key raises nothing, and because Except yields distinct names, a dependent listed
        /// twice is raised once.
        /// </summary>
        private void InternalRaisePropertyChanged<TKey, TValue>(Dictionary<TKey, TValue> inverseProxyDic, TKey propertyName, string[] overrideNames = null) where TValue : IEnumerable<string> {
            if(!inverseProxyDic.TryGetValue(propertyName, out var inverseRevalidators))
                return;

            var exceptItems = inverseRevalidators.Except(overrideNames ?? new string[0]);
            foreach(var name in exceptItems) {
                this.RaisePropertyChanged(name);
            }
        }
        #endregion メソッド

        #region 実装
        /// <summary>
        /// Entry point for the weak event managers. It wraps the virtual handler in Debug.WriteLine
        /// traces, which compile only into DEBUG builds.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e) {
            Debug.WriteLine(">ReceiveWeakEvent:" + this.GetType().Name + ":" + managerType.Name + ":" + e.ToString(), e);
            var result = ReceiveWeakEvent(managerType, sender, e);
            Debug.WriteLine("<ReceiveWeakEvent");
            return result;
        }
        #endregion 実装
    }
}
