/*
 * Represents one typed, stamped settings value: an optional path, a description, an optional UTC
 * expiry, a modification time and the machine and user that wrote it. The abstract base holds
 * these stamps and exposes them through the COM value interface, while the sealed generic subclass
 * holds the actual bool, int, string or Version. Static Create methods and implicit conversions
 * build values from those four types, and the reverse conversions read a value back only when the
 * stored type matches exactly. Aggregate merges two values of one type into a new value.
 */
using System;
using System.Globalization;
using Lannetra.Components.PropertyStore.COM;

namespace Lannetra.Components.PropertyStore
{
    public abstract class PropertyValue : IPropertyValue
    {
        /// <summary>
        /// Defaults fill the stamps: an empty path becomes null, a missing modified time becomes
        /// the current UTC time, and a missing machine or user name comes from the running process.
        /// </summary>
        internal PropertyValue(string path, string description, DateTime? expired = null, DateTime? modified = null, string machineName = null, string userName = null)
        {
            Path = string.IsNullOrEmpty(path) ? null : path;
            Description = description;
            Expired = expired;
            Modified = modified.HasValue ? modified.Value : DateTime.UtcNow;
            MachineName = machineName ?? Environment.MachineName;
            UserName = userName ?? Environment.UserName;
        }

        /// <summary>
        /// Explicit COM members map the managed state to automation-friendly forms; the type enum
        /// is derived from the CLR type of the value.
        /// </summary>
        PropertyType IPropertyValue.Type { get { return Extensions.GetPropertyTypeFromType(this.PropertyType); } }
        object IPropertyValue.Value { get { return this.Value; } }

        string IPropertyValue.Path { get { return Path; } }
        string IPropertyValue.Description { get { return Description; } }
        /// <summary>
        /// The COM property is a non-nullable DateTime, so a value without expiry reports year 1,
        /// January 1 (DateTime.MinValue).
        /// </summary>
        DateTime IPropertyValue.Expired { get { return Expired != null ? Expired.Value : DateTime.MinValue; } }
        DateTime IPropertyValue.Modified { get { return Modified; } }
        string IPropertyValue.MachineName { get { return MachineName; } }
        string IPropertyValue.UserName { get { return UserName; } }

        public abstract Type PropertyType { get; }
        public abstract object Value { get; }

        public string Path { get; private set; }
        public string Description { get; private set; }
        public DateTime? Expired { get; private set; }
        public DateTime Modified { get; private set; }
        public string MachineName { get; private set; }
        public string UserName { get; private set; }

        internal abstract PropertyValue Aggregate(PropertyValue value);

        /// <summary>
        /// Conversions into PropertyValue create a value with no path, description or expiry,
        /// stamped now.
        /// </summary>
        public static implicit operator PropertyValue(bool value)
        {
            return Create(null, value);
        }

        public static implicit operator PropertyValue(int value)
        {
            return Create(null, value);
        }

        public static implicit operator PropertyValue(string value)
        {
            return Create(null, value);
        }

        public static implicit operator PropertyValue(Version value)
        {
            return Create(null, value);
        }

        /// <summary>
        /// Conversions out succeed only for the exact stored type: an int value cast to bool throws
        /// InvalidCastException, and a null value throws ArgumentNullException.
        /// </summary>
        public static implicit operator bool(PropertyValue value)
        {
            return ImplicitOperator<bool>(value);
        }

        public static implicit operator int(PropertyValue value)
        {
            return ImplicitOperator<int>(value);
        }

        public static implicit operator string(PropertyValue value)
        {
            return ImplicitOperator<string>(value);
        }

        public static implicit operator Version(PropertyValue value)
        {
            return ImplicitOperator<Version>(value);
        }

        /// <summary>
        /// A relative expiry becomes an absolute UTC time at creation, so ten minutes given now
        /// expires at now plus ten minutes; null leaves the value without expiry.
        /// </summary>
        public static PropertyValue Create(string path, bool value, string description = null, TimeSpan? expired = null)
        {
            return new PropertyValueT<bool>(path, value, description, expired != null ? DateTime.UtcNow + expired : null);
        }

        public static PropertyValue Create(string path, int value, string description = null, TimeSpan? expired = null)
        {
            return new PropertyValueT<int>(path, value, description, expired != null ? DateTime.UtcNow + expired : null);
        }

        public static PropertyValue Create(string path, string value, string description = null, TimeSpan? expired = null)
        {
            return new PropertyValueT<string>(path, value, description, expired != null ? DateTime.UtcNow + expired : null);
        }

        public static PropertyValue Create(string path, Version value, string description = null, TimeSpan? expired = null)
        {
            return new PropertyValueT<Version>(path, value, description, expired != null ? DateTime.UtcNow + expired : null);
        }

        private static T ImplicitOperator<T>(PropertyValue value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Matching uses the exact generic type, so no numeric widening or parsing is tried.
            var pvt = value as PropertyValueT<T>;
            if (pvt != null)
            {
                return pvt.ValueT;
            }
            throw new InvalidCastException(string.Format(CultureInfo.InvariantCulture, "Unable to cast from type '{0}' to '{1}'", value.PropertyType.Name, typeof(T).Name));
        }
    }

    public sealed class PropertyValueT<T> : PropertyValue
    {
        /// <summary>
        /// Path-only constructor leaves ValueT at the default of T, such as false, 0 or null.
        /// </summary>
        internal PropertyValueT(string path) : base(path, null) { }

        internal PropertyValueT(string path, T value, string description, DateTime? expired)
            : base(path, description, expired)
        {
            ValueT = value;
        }

        /// <summary>
        /// The full constructor lets stored stamps (modified time, machine, user) be restored
        /// instead of taking current ones.
        /// </summary>
        internal PropertyValueT(string path, T value, string description, DateTime? expired, DateTime? modified, string machineName, string userName)
            : base(path, description, expired, modified, machineName, userName)
        {
            ValueT = value;
        }

        public T ValueT { get; private set; }

        public override Type PropertyType { get { return typeof(T); } }
        public override object Value { get { return ValueT; } }

        /// <summary>
        /// Picks the merge rule by CLR type name: bools are OR-ed (false and true give true), ints
        /// take the maximum (3 and 7 give 7), strings are joined with a pipe ("a" and "b" give
        /// "a|b"), and Versions take the larger (1.2 and 1.10 give 1.10). The result has no path
        /// and fresh stamps, and any other type yields null. The argument is expected to be of the
        /// same generic type as this value.
        /// </summary>
        internal override PropertyValue Aggregate(PropertyValue value)
        {
            switch (PropertyType.Name)
            {
                case "Boolean":
                    {
                        var x = this as PropertyValueT<bool>;
                        var y = value as PropertyValueT<bool>;
                        return Create(null, x.ValueT || y.ValueT);
                    }

                case "Int32":
                    {
                        var x = this as PropertyValueT<int>;
                        var y = value as PropertyValueT<int>;
                        return Create(null, Math.Max(x.ValueT, y.ValueT));
                    }

                case "String":
                    {
                        var x = this as PropertyValueT<string>;
                        var y = value as PropertyValueT<string>;
                        return Create(null, x.ValueT + "|" + y.ValueT);
                    }

                case "Version":
                {
                    var x = this as PropertyValueT<Version>;
                    var y = value as PropertyValueT<Version>;
                    return Create(null, x.ValueT < y.ValueT ? y.ValueT : x.ValueT);
                }
            }
            return null;
        }
    }
}
