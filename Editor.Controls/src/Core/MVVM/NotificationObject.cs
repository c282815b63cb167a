/*
 * Base class for objects that announce property changes through INotifyPropertyChanged. Handlers
 * are added and removed without locks, and each raise invokes a snapshot of the handler list. The
 * SetAndRaisePropertyChanged overloads store a value and raise only when it differs from the old
 * one, returning whether it changed. The generic overload reports old and new values through
 * DetailedPropertyChangedEventArgs; the bool, int and string overloads send plain arguments.
 */
namespace Calretec.Core.MVVM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// A base class for objects that can have PropertyChanged called on them.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        /// <summary>
        /// The PropertyChanged event, for INotifyPropertyChanged support.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="NotificationObject"/> class.
        /// </summary>
        protected NotificationObject()
        {
        }

        /// <summary>
        /// INotifyPropertyChanged member EventHandler.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Retries Combine and compare-exchange until no other thread replaced the delegate
            // between the read and the swap, so concurrent subscriptions are not lost.
            add
            {
                PropertyChangedEventHandler prior = propertyChanged;
                PropertyChangedEventHandler curr;

                do
                {
                    curr = prior;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Combine(curr, value);
                    prior = Interlocked.CompareExchange(ref propertyChanged, updated, curr);

                } while (prior != curr);

            }
            // Same retry loop as add; removing a handler that was never added leaves the delegate
            // unchanged.
            remove
            {
                PropertyChangedEventHandler prior = propertyChanged;
                PropertyChangedEventHandler curr;

                do
                {
                    curr = prior;
                    PropertyChangedEventHandler updated = (PropertyChangedEventHandler)Delegate.Remove(curr, value);
                    prior = Interlocked.CompareExchange(ref propertyChanged, updated, curr);
                } while (prior != curr);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event for the specified property expression.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            // The name comes from the expression body, e.g. () => Title gives "Title";
            // ExtractPropertyName throws for fields, methods or static properties.
            this.RaisePropertyChanged(PropertySupport.ExtractPropertyName(propertyExpression));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Copying the field first means a handler removed on another thread between the check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler? handler = propertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void RaisePropertyChanged(object oldValue, object newValue, [CallerMemberName] string? propertyName = null)
        {
            PropertyChangedEventHandler? handler = propertyChanged;
            handler?.Invoke(this, new DetailedPropertyChangedEventArgs(propertyName, oldValue, newValue));
        }

        /// <summary>
        /// An empty array raises nothing; a null entry still raises, with a null property name.
        /// </summary>
        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            if (propertyNames == null)
            {
                throw new System.ArgumentNullException("propertyNames");
            }

            foreach (string propertyName in propertyNames)
            {
                this.RaisePropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Raises once per name listed under the key, leaving out those in ignoreArguments; a
        /// missing key raises nothing. Except also drops repeated names, so each is raised once.
        /// </summary>
        private void RaisePropertyChangedForDictionaryValue<TKey, TValue>(
            Dictionary<TKey, TValue> dictionary, TKey key, string[] ignoreArguments)
            where TValue : IEnumerable<string>
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                return;
            }
            foreach (string propertyName in value.Except(ignoreArguments))
            {
                this.RaisePropertyChanged(propertyName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged(ref bool propertyDataField, bool value,
            [CallerMemberName] string? propertyName = null)
        {
            if (propertyDataField == value)
            {
                return false;
            }

            propertyDataField = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged(ref int propertyDataField, int value,
            [CallerMemberName] string? propertyName = null)
        {
            if (propertyDataField == value)
            {
                return false;
            }

            propertyDataField = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged(ref string? propertyDataField, string? value,
            [CallerMemberName] string? propertyName = null)
        {
            // Ordinal comparison, so values differing only in case count as a change; two nulls
            // are equal and raise nothing.
            if (String.Equals(propertyDataField, value, StringComparison.Ordinal))
            {
                return false;
            }

            propertyDataField = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected bool SetAndRaisePropertyChanged<T>(ref T propertyDataField, T value,
            [CallerMemberName] string? propertyName = null)
        {
            // Here we use .Equals for equality comparison to T, because T can be an enum,
            // and two boxed enum values are never reference-equal even when they hold the same value.
            IEquatable<T> equatableValue = value as IEquatable<T>;
            // Checks run in order: IEquatable<T> first (e.g. int), then enums by boxed Equals,
            // then reference identity. A null value falls to reference comparison, and a struct
            // that is neither is boxed twice and never compares equal, so it always raises.
            bool equal = equatableValue != null ? equatableValue.Equals(propertyDataField)
                : typeof(T).IsSubclassOf(typeof(Enum)) ? value.Equals(propertyDataField) : (object)value == (object)propertyDataField;
            if (!equal)
            {
                T oldValue = propertyDataField;
                propertyDataField = value;
                // The old value is read before the field is overwritten so handlers receive both.
                RaisePropertyChanged(oldValue, value, propertyName);
            }
            return !equal;
        }
    }
}
