/*
 * Dual COM view of one named property, usable by early and late binding. It mirrors the managed
 * property interface without overloads, which COM lacks, so path-taking variants carry a 2 suffix.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
    [Guid("2DFD8904-2A3A-44F9-A92F-FB5324CC8FAE"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IProperty
    {
        #region Properties

        string Name { get; }

        /// <returns>property type</returns>
        PropertyType Type { get; }

        bool Valid { get; }

        #endregion Properties

        #region Methods for the Values (Simple Interface)

        /// <summary>
        /// Set a value witout a path.
        /// </summary>
        bool SetBooleanValue(bool value);

        /// <summary>
        /// The 2 setters add a path, a description and an expiry in whole seconds; Versions travel
        /// as strings.
        /// </summary>
        bool SetBooleanValue2(string path, bool value, string description, int expiredInSeconds);

        /// <summary>
        /// Set a value witout a path.
        /// </summary>
        bool SetIntValue(int value);

        bool SetIntValue2(string path, int value, string description, int expiredInSeconds);

        /// <summary>
        /// Set a value witout a path.
        /// </summary>
        bool SetStringValue(string value);

        bool SetStringValue2(string path, string value, string description, int expiredInSeconds);

        /// <summary>
        /// Set a value witout a path.
        /// </summary>
        bool SetVersionValue(string value);

        bool SetVersionValue2(string path, string value, string description, int expiredInSeconds);

        #endregion Methods for the Values (Simple Interface)

        #region Methods for the Values

        /// <summary>
        /// Getters without a path read the path-less value, and the 2 forms take a path.
        /// </summary>
        IPropertyValue GetValue();

        IPropertyValue GetValue2(string path);

        IPropertyValue GetAggregatedValue();

        IPropertyValue GetAggregatedValue2(string path);

        bool DeleteValue();

        bool DeleteValue2(string path);

        bool Delete();

        #endregion Methods for the Values
    }
}
