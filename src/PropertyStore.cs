/*
 * One named property store kept in the file <name>.xml in the folder it was opened with. The file
 * is read when the store is built and written after every change, so a store opened again with the
 * same name and folder finds its properties and values with their stamps. Every property created,
 * changed or deleted is announced through the managed PropertyChanged event and through the COM
 * event OnPropertyChanged. COM callers reach the store through explicit members of
 * COM.IPropertyStore, whose overload-free names carry the value type and a 2 for the forms with
 * path, description and lifetime.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using VALVAVEL.Core.Diagnostics.LoggingV4;

namespace Lannetra.Components.PropertyStore
{
    /// <summary>
    /// COM clients see only the listed interfaces, because the class interface is turned off. The
    /// store's events are tied to the event interface COM.IPropertyStoreEvents by name, so
    /// OnPropertyChanged is what a COM client's sink receives.
    /// </summary>
    [Guid("2DFD89A1-2A3A-44F9-A92F-FB5324CC8FAE"),
     ComVisible(true),
     ClassInterface(ClassInterfaceType.None),
     ComDefaultInterface(typeof(COM.IPropertyStore)),
     ComSourceInterfaces(typeof(COM.IPropertyStoreEvents))]
    public sealed class PropertyStore : IPropertyStore, COM.IPropertyStore
    {
        /// <summary>
        /// Static, so every store shares this one logger. It is named after this class, and in this
        /// class it only reports a name that is already taken.
        /// </summary>
        private static readonly Logger ValvavelLogger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set once in the constructor; Save always overwrites this one file.
        /// </summary>
        private readonly string _fileName;

        /// <summary>
        /// Guards the properties, their values and the file; events are raised outside it, so a
        /// handler that waits for another thread can't block the store.
        /// </summary>
        internal readonly object SyncRoot = new object();
        /// <summary>
        /// Keyed by property name with the default comparer, so "Count" and "count" are two
        /// properties. Property.Delete removes its own entry under SyncRoot.
        /// </summary>
        internal readonly Dictionary<string, Property> Properties = new Dictionary<string, Property>();

        internal PropertyStore(string name, string path)
        {
            Name = name;
            // A folder "data" and the name "Example" give data\Example.xml on Windows.
            _fileName = System.IO.Path.Combine(path, name + ".xml");
            // Without a file the store starts empty. The file first appears at the first Save, for
            // example when the first property is created.
            if (File.Exists(_fileName))
            {
                foreach (var element in XElement.Load(_fileName).Elements("Property"))
                {
                    // The type comes back from its saved full name, such as System.Int32. With
                    // throwOnError set, a name that can't be resolved throws, and then the store
                    // isn't built.
                    var property = new Property(this, (string)element.Attribute("Name"), Type.GetType((string)element.Attribute("Type"), true));
                    // Every saved value is loaded, expired ones included. Property hides expired
                    // values only when reading them.
                    property.Values.AddRange(element.Elements("Value").Select(value => ReadValue(property.PropertyType, value)));
                    Properties.Add(property.Name, property);
                }
            }
        }

        #region Event

        public event EventHandler<PropertyChangeEventArgs> PropertyChanged;
        public event COM.OnPropertyChanged OnPropertyChanged;

        /// <summary>
        /// Property calls this after leaving SyncRoot, and after its own PropertyChanged has fired.
        /// Managed handlers run before the COM ones.
        /// </summary>
        internal void RaisePropertyChanged(Property property, EventType eventType)
        {
            PropertyChanged?.Invoke(this, new PropertyChangeEventArgs(property, eventType));
            // A COM handler gets the store, the Property and the kind of change: Created, Changed
            // or Deleted.
            OnPropertyChanged?.Invoke(this, property, eventType);
        }

        #endregion Event

        #region Verwaltung

        public string Name { get; private set; }

        /// <summary>
        /// Null for an unknown name. The lock keeps the lookup from overlapping a create or delete.
        /// </summary>
        public IProperty GetProperty(string name)
        {
            lock (SyncRoot)
            {
                Property property;
                return Properties.TryGetValue(name, out property) ? property : null;
            }
        }

        public IProperty GetProperty(Enum name)
        {
            // The enum member's name is the key, so a member Count finds the property "Count".
            return GetProperty(name.ToString());
        }

        /// <summary>
        /// The default fixes the property's type and is its first value; a taken name gives null.
        /// </summary>
        public IProperty CreateProperty(string name, PropertyValue defaultValue)
        {
            // Assigned inside the lock and used after it, so the event is raised without holding
            // SyncRoot.
            Property property;
            lock (SyncRoot)
            {
                if (Properties.ContainsKey(name))
                {
                    // A taken name is only logged. The existing property is left untouched and no
                    // event fires.
                    ValvavelLogger.Warn("Property '{0}' allready exists in '{1}'", name, Name);
                    return null;
                }
                // The default value decides the property's type for good. Property.SetValue later
                // refuses values of any other type.
                property = new Property(this, name, defaultValue.PropertyType);
                property.Values.Add(defaultValue);
                Properties.Add(name, property);
                // Saved before the Created event, so a handler that reads the file already finds
                // the new property.
                Save();
            }
            RaisePropertyChanged(property, EventType.Created);
            return property;
        }

        public IProperty CreateProperty(Enum name, PropertyValue defaultValue)
        {
            return CreateProperty(name.ToString(), defaultValue);
        }

        public IProperty GetOrCreateProperty(string name, PropertyValue defaultValue)
        {
            // An existing property is returned as it is, and the default is ignored, even its
            // type. GetOrCreateIntProperty on a name that holds a bool property gives the bool
            // property.
            return GetProperty(name) ?? CreateProperty(name, defaultValue);
        }

        public IProperty GetOrCreateProperty(Enum name, PropertyValue defaultValue)
        {
            return GetOrCreateProperty(name.ToString(), defaultValue);
        }

        #endregion Verwaltung

        #region COM

        COM.IProperty COM.IPropertyStore.GetProperty(string name)
        {
            // The dictionary only holds Property instances, which implement COM.IProperty. So the
            // cast gives null only when no property has that name.
            return GetProperty(name) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateBooleanProperty(string name, bool value)
        {
            // The plain forms store the value without a path, the property's own value, and
            // without a lifetime.
            return CreateProperty(name, PropertyValue.Create(null, value)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateBooleanProperty(string name, bool value)
        {
            return GetOrCreateProperty(name, PropertyValue.Create(null, value)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateBooleanProperty2(string name, string path, bool value, string description, int expiredInSeconds)
        {
            // expiredInSeconds 3600 makes the value expire an hour from now; 0 or less means it
            // never expires.
            return CreateProperty(name, PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateBooleanProperty2(string name, string path, bool value, string description, int expiredInSeconds)
        {
            return GetOrCreateProperty(name, PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateIntProperty(string name, int value)
        {
            return CreateProperty(name, PropertyValue.Create(null, value)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateIntProperty(string name, int value)
        {
            return GetOrCreateProperty(name, PropertyValue.Create(null, value)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateIntProperty2(string name, string path, int value, string description, int expiredInSeconds)
        {
            return CreateProperty(name, PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateIntProperty2(string name, string path, int value, string description, int expiredInSeconds)
        {
            return GetOrCreateProperty(name, PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateStringProperty(string name, string value)
        {
            return CreateProperty(name, PropertyValue.Create(null, value)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateStringProperty(string name, string value)
        {
            return GetOrCreateProperty(name, PropertyValue.Create(null, value)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateStringProperty2(string name, string path, string value, string description, int expiredInSeconds)
        {
            return CreateProperty(name, PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateStringProperty2(string name, string path, string value, string description, int expiredInSeconds)
        {
            return GetOrCreateProperty(name, PropertyValue.Create(path, value, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        /// <summary>
        /// The Version forms give null when the text is no version.
        /// </summary>
        COM.IProperty COM.IPropertyStore.CreateVersionProperty(string name, string value)
        {
            var version = Extensions.ParseVersion(value);
            // Text such as "1.x" doesn't parse, so null comes back and nothing is created or
            // saved.
            return version == null ? null : CreateProperty(name, PropertyValue.Create(null, version)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateVersionProperty(string name, string value)
        {
            var version = Extensions.ParseVersion(value);
            return version == null ? null : GetOrCreateProperty(name, PropertyValue.Create(null, version)) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.CreateVersionProperty2(string name, string path, string value, string description, int expiredInSeconds)
        {
            var version = Extensions.ParseVersion(value);
            return version == null ? null : CreateProperty(name, PropertyValue.Create(path, version, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        COM.IProperty COM.IPropertyStore.GetOrCreateVersionProperty2(string name, string path, string value, string description, int expiredInSeconds)
        {
            var version = Extensions.ParseVersion(value);
            return version == null ? null : GetOrCreateProperty(name, PropertyValue.Create(path, version, description, Extensions.Lifetime(expiredInSeconds))) as COM.IProperty;
        }

        #endregion COM

        #region File

        /// <summary>
        /// Writes every property with its type and every value with its stamps; absent parts
        /// (no path, no description, no expiry, a null string) are left out.
        /// </summary>
        internal void Save()
        {
            // SyncRoot is a Monitor lock and can be entered again, so Save also works when it is
            // called from CreateProperty or Property, which already hold it.
            lock (SyncRoot)
            {
                // The whole store is rewritten on each call. The root names the store, each
                // Property element carries its name and the type's full name, and each Value
                // element carries the value's fields as attributes.
                new XElement("PropertyStore", new XAttribute("Name", Name),
                    Properties.Values.Select(property => new XElement("Property",
                        new XAttribute("Name", property.Name),
                        new XAttribute("Type", property.PropertyType.FullName),
                        property.Values.Select(value => new XElement("Value",
                            Attribute("Value", value.Value),
                            Attribute("Path", value.Path),
                            Attribute("Description", value.Description),
                            Attribute("Expired", value.Expired),
                            Attribute("Modified", value.Modified),
                            Attribute("MachineName", value.MachineName),
                            Attribute("UserName", value.UserName))))))
                    .Save(_fileName);
            }
        }

        private static XAttribute Attribute(string name, object value)
        {
            // A null result is ignored as XElement content, so that attribute is left out of the
            // file.
            return value == null ? null : new XAttribute(name, value);
        }

        private static PropertyValue ReadValue(Type type, XElement element)
        {
            // Kept as an XAttribute and not yet cast: only the branch for the property's type
            // knows how to convert it.
            var value = element.Attribute("Value");
            var path = (string)element.Attribute("Path");
            var description = (string)element.Attribute("Description");
            // A missing attribute casts to null, so a value saved without an expiry comes back
            // without one.
            var expired = (DateTime?)element.Attribute("Expired");
            var modified = (DateTime?)element.Attribute("Modified");
            var machineName = (string)element.Attribute("MachineName");
            var userName = (string)element.Attribute("UserName");

            // Values are typed by their property's saved type: bool, int, Version, and string for
            // anything else.
            if (type == typeof(bool))
            {
                return new PropertyValueT<bool>(path, (bool)value, description, expired, modified, machineName, userName);
            }
            if (type == typeof(int))
            {
                return new PropertyValueT<int>(path, (int)value, description, expired, modified, machineName, userName);
            }
            if (type == typeof(Version))
            {
                // Version has no XAttribute cast, so its text is parsed. A missing attribute gives
                // a null Version.
                return new PropertyValueT<Version>(path, value == null ? null : Version.Parse(value.Value), description, expired, modified, machineName, userName);
            }
            return new PropertyValueT<string>(path, (string)value, description, expired, modified, machineName, userName);
        }

        #endregion File

        /// <summary>
        /// Saves, and takes the store out of the factory's table when it is the instance registered
        /// under its name, so the next CreateInstance reads it from its file again.
        /// </summary>
        public void Dispose()
        {
            // Saved first, so the file holds the latest state even when this instance isn't in the
            // table.
            Save();
            lock (PropertyStoreFactory.Instances)
            {
                PropertyStore registered;
                // Removed only when this exact instance is registered. Another instance under the
                // same name stays registered.
                if (PropertyStoreFactory.Instances.TryGetValue(Name, out registered) && registered == this)
                {
                    PropertyStoreFactory.Instances.Remove(Name);
                }
            }
        }
    }
}
