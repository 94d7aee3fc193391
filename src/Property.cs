/*
 * One named property of a store, its type fixed by its first value. It keeps at most one value
 * per path, a value without a path being one of its own, and hands out the unexpired ones, one by
 * its exact path or all whose path matches a pattern merged into one. Every change is saved to the
 * store's file and announced by the property and by its store. A deleted property is no longer
 * valid and refuses further changes. COM callers use the explicit members of COM.IProperty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lannetra.Components.PropertyStore
{
    public sealed class Property : IProperty, COM.IProperty
    {
        private readonly PropertyStore _store;

        /// <summary>
        /// Guarded by the store's SyncRoot, which also writes them to the file.
        /// </summary>
        internal readonly List<PropertyValue> Values = new List<PropertyValue>();

        internal Property(PropertyStore store, string name, Type propertyType)
        {
            _store = store;
            Name = name;
            PropertyType = propertyType;
            Valid = true;
        }

        #region Properties

        public event EventHandler<PropertyChangeEventArgs> PropertyChanged;

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public bool Valid { get; private set; }

        COM.PropertyType COM.IProperty.Type { get { return Extensions.GetPropertyTypeFromType(PropertyType); } }

        private void RaisePropertyChanged(EventType eventType)
        {
            PropertyChanged?.Invoke(this, new PropertyChangeEventArgs(this, eventType));
            _store.RaisePropertyChanged(this, eventType);
        }

        #endregion Properties

        #region Values

        public bool SetValue(string path, bool value)
        {
            return SetValue(PropertyValue.Create(path, value));
        }

        public bool SetValue(string path, int value)
        {
            return SetValue(PropertyValue.Create(path, value));
        }

        public bool SetValue(string path, string value)
        {
            return SetValue(PropertyValue.Create(path, value));
        }

        public bool SetValue(string path, Version value)
        {
            return SetValue(PropertyValue.Create(path, value));
        }

        /// <summary>
        /// Replaces the value under the same path; false when the property was deleted or the value
        /// has another type.
        /// </summary>
        public bool SetValue(PropertyValue value)
        {
            lock (_store.SyncRoot)
            {
                if (Valid == false || value.PropertyType != PropertyType)
                {
                    return false;
                }
                Values.RemoveAll(v => v.Path == value.Path);
                Values.Add(value);
                _store.Save();
            }
            RaisePropertyChanged(EventType.Changed);
            return true;
        }

        public PropertyValue GetValue()
        {
            return GetValue(null);
        }

        public PropertyValue GetValue(string path)
        {
            path = string.IsNullOrEmpty(path) ? null : path;
            lock (_store.SyncRoot)
            {
                return Values.FirstOrDefault(v => v.Path == path && IsExpired(v) == false);
            }
        }

        public PropertyValue GetAggregatedValue()
        {
            return Aggregate(v => true);
        }

        /// <summary>
        /// Each {…} part of the path is a regular expression and the rest is literal text; the
        /// whole path of a value must match, and a value without a path never does.
        /// </summary>
        public PropertyValue GetAggregatedValue(string path)
        {
            var pattern = string.Concat(Regex.Split(path, @"(\{.*?\})").Select(part =>
                part.StartsWith("{") && part.EndsWith("}") ? "(?:" + part.Substring(1, part.Length - 2) + ")" : Regex.Escape(part)));
            var regex = new Regex("^" + pattern + "$");
            return Aggregate(v => v.Path != null && regex.IsMatch(v.Path));
        }

        /// <summary>
        /// Null when no unexpired value matches, the value itself when one does, else all of them
        /// merged.
        /// </summary>
        private PropertyValue Aggregate(Func<PropertyValue, bool> match)
        {
            lock (_store.SyncRoot)
            {
                return Values.Where(v => IsExpired(v) == false && match(v))
                    .Aggregate((PropertyValue)null, (result, v) => result == null ? v : result.Aggregate(v));
            }
        }

        private static bool IsExpired(PropertyValue value)
        {
            return value.Expired.HasValue && value.Expired.Value <= DateTime.UtcNow;
        }

        public bool DeleteValue()
        {
            return DeleteValue(null);
        }

        public bool DeleteValue(string path)
        {
            path = string.IsNullOrEmpty(path) ? null : path;
            lock (_store.SyncRoot)
            {
                if (Valid == false || Values.RemoveAll(v => v.Path == path) == 0)
                {
                    return false;
                }
                _store.Save();
            }
            RaisePropertyChanged(EventType.Changed);
            return true;
        }

        /// <summary>
        /// Takes the property out of its store and its file; false when it was deleted before.
        /// </summary>
        public bool Delete()
        {
            lock (_store.SyncRoot)
            {
                if (Valid == false)
                {
                    return false;
                }
                Valid = false;
                _store.Properties.Remove(Name);
                _store.Save();
            }
            RaisePropertyChanged(EventType.Deleted);
            return true;
        }

        #endregion Values

        #region COM

        bool COM.IProperty.SetBooleanValue(bool value)
        {
            return SetValue(null, value);
        }

        bool COM.IProperty.SetBooleanValue2(string path, bool value, string description, int expiredInSeconds)
        {
            return SetValue(PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds)));
        }

        bool COM.IProperty.SetIntValue(int value)
        {
            return SetValue(null, value);
        }

        bool COM.IProperty.SetIntValue2(string path, int value, string description, int expiredInSeconds)
        {
            return SetValue(PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds)));
        }

        bool COM.IProperty.SetStringValue(string value)
        {
            return SetValue(null, value);
        }

        bool COM.IProperty.SetStringValue2(string path, string value, string description, int expiredInSeconds)
        {
            return SetValue(PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds)));
        }

        /// <summary>
        /// The Version forms give false when the text is no version.
        /// </summary>
        bool COM.IProperty.SetVersionValue(string value)
        {
            var version = Extensions.ParseVersion(value);
            return version != null && SetValue(null, version);
        }

        bool COM.IProperty.SetVersionValue2(string path, string value, string description, int expiredInSeconds)
        {
            var version = Extensions.ParseVersion(value);
            return version != null && SetValue(PropertyValue.Create(path, version, description, Extensions.Lifetime(expiredInSeconds)));
        }

        COM.IPropertyValue COM.IProperty.GetValue()
        {
            return GetValue();
        }

        COM.IPropertyValue COM.IProperty.GetValue2(string path)
        {
            return GetValue(path);
        }

        COM.IPropertyValue COM.IProperty.GetAggregatedValue()
        {
            return GetAggregatedValue();
        }

        COM.IPropertyValue COM.IProperty.GetAggregatedValue2(string path)
        {
            return GetAggregatedValue(path);
        }

        bool COM.IProperty.DeleteValue2(string path)
        {
            return DeleteValue(path);
        }

        #endregion COM
    }
}
