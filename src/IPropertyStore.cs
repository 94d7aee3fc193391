/*
 * Disposable contract for a named store that raises one change event for its properties and finds
 * or creates properties by string or enum name, each create taking a default value.
 */
using System;

namespace Lannetra.Components.PropertyStore
{
    public interface IPropertyStore : IDisposable
    {
        #region Event

        event EventHandler<PropertyChangeEventArgs> PropertyChanged;

        #endregion Event

        #region Verwaltung

        string Name { get; }

        IProperty GetProperty(string name);
        IProperty GetProperty(Enum name);
        IProperty CreateProperty(string name, PropertyValue defaultValue);
        IProperty CreateProperty(Enum name, PropertyValue defaultValue);
        /// <summary>
        /// Returns the existing property, or one created with the given default.
        /// </summary>
        IProperty GetOrCreateProperty(string name, PropertyValue defaultValue);
        IProperty GetOrCreateProperty(Enum name, PropertyValue defaultValue);

        #endregion Verwaltung
    }
}
