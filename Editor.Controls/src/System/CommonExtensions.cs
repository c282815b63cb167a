/*
 * Adds reflection-driven helpers for arbitrary objects: a recursive DeepCopy, getters and setters
 * that walk a property path such as Items[2].Name, a ForEach over non-generic sequences, and a
 * regular-expression email check. DeepCopy keeps a per-thread map from each original to its copy
 * for the length of the outermost call; nested calls consult it, so an object reached twice yields
 * one copy and cycles end. SetPropertyValue resolves every segment but the last through
 * GetPropertyValue and writes only at the final one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace System
{
    /// <summary>
    /// Common Extensions
    /// </summary>
    public static class CommonExtensions
    {
        // Originals already copied during the current DeepCopy call, matched by reference.
        [ThreadStatic]
        private static Dictionary<object, object>? _deepCopies;

        /// <summary>
        /// Matches keys by identity, so two distinct objects that an Equals override calls equal
        /// still each get their own copy.
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object? x, object? y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }
        /// <summary>
        /// Fast ForEach
        /// </summary>
        /// <param name="items"></param>
        /// <param name="action"></param>
        public static void ForEach(this IEnumerable items, Action<object> action)
        {
            foreach (var item in items) action(item);
        }

        /// <summary>
        /// Deep Copy
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static T? DeepCopy<T>(this T obj) where T : class
        {
            if (obj == null) return null;

            if (_deepCopies == null)
            {
                // Copies made during one call are tracked so shared and circular references resolve to one copy.
                _deepCopies = new Dictionary<object, object>(new ReferenceComparer());
                // Re-enters with the map present so the branches below do the work; the finally
                // clears the map even when copying throws, so the next call on this thread starts
                // fresh.
                try { return obj.DeepCopy(); }
                finally { _deepCopies = null; }
            }

            // A reference already copied in this call returns its earlier copy, which is what
            // stops endless recursion on circular graphs.
            if (_deepCopies.TryGetValue(obj, out var existing)) return (T)existing;

            var type = obj.GetType();

            if (type.IsValueType || type == typeof(string))
            {
                return obj; // Immutable types are safe to copy directly
            }
            else if (type.IsArray)
            {
                var array = (Array)(object)obj;
                // Clone gives a shallow copy with the same bounds; it is registered before the
                // elements are visited so an element pointing back to the array resolves to this
                // copy.
                var copyArray = (Array)array.Clone();
                _deepCopies[obj] = copyArray;
                // Only one-dimensional arrays get their elements deep-copied; arrays of higher
                // rank keep the shared element references from Clone.
                if (array.Rank == 1)
                {
                    for (int i = array.GetLowerBound(0); i <= array.GetUpperBound(0); i++)
                        copyArray.SetValue(array.GetValue(i).DeepCopy(), i);
                }

                return (T)(object)copyArray;
            }
            else if (typeof(IList).IsAssignableFrom(type))
            {
                // Needs a public parameterless constructor on the list's runtime type; items are
                // added in enumeration order, each deep-copied.
                var copyList = (IList)Activator.CreateInstance(type)!;
                _deepCopies[obj] = copyList;
                ((IEnumerable)obj).ForEach((a) =>
                {
                    copyList!.Add(a.DeepCopy());
                });

                return (T)copyList;
            }
            else if (type.IsClass)
            {
                // Also needs a parameterless constructor; only public instance properties that can
                // be read and written and take no index are copied, so fields and get-only
                // properties keep what the constructor set.
                var copyObj = Activator.CreateInstance(obj.GetType());
                _deepCopies[obj] = copyObj!;

                foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                    {
                        var originalValue = property.GetValue(obj, null);
                        var copyValue = property.GetValue(copyObj, null);

                        // Reference comparison on object: the write is skipped when the fresh
                        // instance already holds the identical reference, such as both null; boxed
                        // values from GetValue usually differ by reference and are rewritten.
                        if (originalValue != copyValue)
                        {
                            property.SetValue(copyObj, originalValue.DeepCopy(), null);
                        }
                    }
                }

                return (T?)copyObj;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Get PropertyValue
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyPath"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        /// <exception cref="IndexOutOfRangeException"></exception>
        public static object? GetPropertyValue(this object obj, string propertyPath)
        {
            // The path splits at the first dot and recurses: for Items[2].Name the left call
            // resolves Items[2] and the right call reads Name from that result, so every
            // intermediate segment must resolve to a non-null object.
            int indexOfDot = propertyPath.IndexOf('.');

            if (indexOfDot != -1)
            {
                return GetPropertyValue(GetPropertyValue(obj, propertyPath.Substring(0, indexOfDot))!,
                    propertyPath.Substring(indexOfDot + 1));
            }

            int indexOfBracket = propertyPath.IndexOf('[');
            int indexOfEndBracket;
            if (indexOfBracket != -1)
            {
                // For Items[2] the brackets sit at 5 and 7, giving property name Items and index
                // text 2; anything after the closing bracket is ignored.
                indexOfEndBracket = propertyPath.IndexOf(']', indexOfBracket + 1);
                if (indexOfEndBracket == -1)
                    throw new InvalidOperationException("Invalid property path");

                var propertyName = propertyPath.Substring(0, indexOfBracket);
                var indexString = propertyPath.Substring(indexOfBracket + 1, indexOfEndBracket - indexOfBracket - 1);

                if (!int.TryParse(indexString, out int index))
                    throw new InvalidOperationException("Invalid index format in property path");

                var property = obj.GetType().GetProperty(propertyName);
                if (property == null)
                    throw new InvalidOperationException("Property not found");

                // Any non-null IEnumerable is accepted, not only lists; it is walked until the
                // counter reaches the index, and too few items or a negative index end in the
                // throw below.
                var collection = property.GetValue(obj, null) as IEnumerable;
                int i = 0;

                foreach (var item in collection!)
                {
                    if (i == index) return item;
                    i++;
                }

                throw new IndexOutOfRangeException(property.Name);

            }

            var propInfo = obj.GetType().GetProperty(propertyPath);
            if (propInfo == null)
                throw new InvalidOperationException("Property not found");

            return propInfo.GetValue(obj, null);
        }

        /// <summary>
        /// Set PropertyValue
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="propertyPath"></param>
        /// <param name="value"></param>
        /// <exception cref="InvalidOperationException"></exception>
        public static void SetPropertyValue(this object obj, string propertyPath, object? value)
        {
            int indexOfDot = propertyPath.IndexOf('.');

            if (indexOfDot != -1)
            {
                // Earlier segments are read, not written, so a struct-valued intermediate hands
                // back a boxed copy and a write into it does not reach the owning object.
                SetPropertyValue(GetPropertyValue(obj, propertyPath.Substring(0, indexOfDot))!,
                    propertyPath.Substring(indexOfDot + 1), value);
                return;
            }

            int indexOfBracket = propertyPath.IndexOf('[');

            if (indexOfBracket != -1)
            {
                int indexOfEndBracket = propertyPath.IndexOf(']', indexOfBracket + 1);
                if (indexOfEndBracket == -1)
                    throw new InvalidOperationException("Invalid property path");

                var propertyName = propertyPath.Substring(0, indexOfBracket);
                var indexString = propertyPath.Substring(indexOfBracket + 1, indexOfEndBracket - indexOfBracket - 1);

                if (!int.TryParse(indexString, out int index))
                    throw new InvalidOperationException("Invalid index format in property path");

                var property = obj.GetType().GetProperty(propertyName);
                if (property == null)
                    throw new InvalidOperationException("Property not found");

                // Unlike the getter this needs an IList, arrays included, and assigns through its
                // indexer, so the index must already exist; nothing is inserted.
                var collection = property.GetValue(obj, null) as IList;
                collection![index] = value;

                return;
            }

            var propInfo = obj.GetType().GetProperty(propertyPath);
            if (propInfo == null)
                throw new InvalidOperationException("Property not found");

            propInfo.SetValue(obj, value, null);
        }
        /// <summary>
        /// Is Email Valid
        /// </summary>
        /// <param name="inputEmail"></param>
        /// <returns></returns>
        public static bool IsEmailValid(this string inputEmail)
        {
            var isValid = true;
            var regex = new Regex(@"^([a-zA-Z0-9_\-\.]+)@([a-zA-Z0-9_\-\.]+)\.([a-zA-Z]{2,5})$");
            if (!regex.IsMatch(inputEmail))
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
