/*
 * Helpers shared by the store classes: the COM type of a CLR value type, the lifetime that COM
 * callers give in whole seconds, and the version that COM callers give as text.
 */
using System;
using Lannetra.Components.PropertyStore.COM;

namespace Lannetra.Components.PropertyStore
{
    internal static class Extensions
    {
        /// <summary>
        /// bool, int, string and Version map to their COM type, anything else to None.
        /// </summary>
        internal static PropertyType GetPropertyTypeFromType(Type type)
        {
            if (type == typeof(bool))
            {
                return PropertyType.Boolean;
            }
            if (type == typeof(int))
            {
                return PropertyType.Int32;
            }
            if (type == typeof(string))
            {
                return PropertyType.String;
            }
            if (type == typeof(Version))
            {
                return PropertyType.Version;
            }
            return PropertyType.None;
        }

        /// <summary>
        /// A positive number of seconds is a lifetime from now; zero or less means no expiry.
        /// </summary>
        internal static TimeSpan? Lifetime(int expiredInSeconds)
        {
            return expiredInSeconds > 0 ? TimeSpan.FromSeconds(expiredInSeconds) : (TimeSpan?)null;
        }

        /// <summary>
        /// The version written in the text, or null when the text is no version.
        /// </summary>
        internal static Version ParseVersion(string text)
        {
            Version version;
            return Version.TryParse(text, out version) ? version : null;
        }
    }
}
