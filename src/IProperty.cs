/*
 * Managed contract for one named, typed property: change notification, typed setters per path,
 * plain and aggregated reads, and deletion; the wait dialog and the critical-action list use it.
 */
using System;

namespace Lannetra.Components.PropertyStore
{
    public interface IProperty
    {
        #region Properties

        event EventHandler<PropertyChangeEventArgs> PropertyChanged;

        string Name { get; }
        Type PropertyType { get; }
        bool Valid { get; }
        
        #endregion Properties

        #region Values

        bool SetValue(string path, bool value);
        bool SetValue(string path, int value);
        bool SetValue(string path, string value);
        bool SetValue(string path, Version value);
        /// <summary>
        /// Takes a prebuilt value that carries its own path, description and expiry.
        /// </summary>
        bool SetValue(PropertyValue value);

        PropertyValue GetValue();
        PropertyValue GetValue(string path);
        PropertyValue GetAggregatedValue();
        PropertyValue GetAggregatedValue(string path);
        
        bool DeleteValue();
        bool DeleteValue(string path);
        bool Delete();
        #endregion Values
    }
}
