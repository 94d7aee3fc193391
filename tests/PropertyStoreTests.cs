/*
 * The store's jobs as a caller meets them: stores opened and closed through PropertyStoreFactory,
 * each in its own temporary folder under a name of its own, then their properties and values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Lannetra.Components.PropertyStore.Tests
{
    /// <summary>
    /// Exercises the property store as callers see it. PropertyStoreFactory opens a store by name
    /// in a folder and hands out that open instance until it is closed. The store creates and finds
    /// typed properties, and each property holds a default value plus values under paths, each with
    /// a description, an expiry and stamps. Each test opens a fresh store with OpenStore and closes
    /// it at the end, because the factory refuses a second open of a name it still holds. Later
    /// tests cover aggregation over path patterns, deletion, change events and the round trip
    /// through the store's XML file.
    /// </summary>
    public class PropertyStoreTests
    {
        /// <summary>
        /// Its member's name serves as a property name for the overloads that take an enum.
        /// </summary>
        private enum Names { Mode }

        internal static string NewFolder()
        {
            // A GUID in N format gives a new folder name; the folder is not created here, and the
            // first test shows the factory creates it on opening.
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        }

        internal static IPropertyStore OpenStore(out string name, out string folder)
        {
            // Random names keep the tests' stores apart, since the factory tracks open stores by
            // name.
            name = "Store" + Guid.NewGuid().ToString("N");
            folder = NewFolder();
            return PropertyStoreFactory.CreateInstance(name, folder);
        }

        [Fact]
        public void FactoryOpensRefusesDuplicateFindsAndCloses()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);

            Assert.NotNull(store);
            Assert.True(Directory.Exists(folder));
            // Opening a name that is already open returns null rather than another store or the
            // same one.
            Assert.Null(PropertyStoreFactory.CreateInstance(name, folder));
            Assert.Same(store, PropertyStoreFactory.GetInstance(name));

            PropertyStoreFactory.CloseInstance(name);
            Assert.Null(PropertyStoreFactory.GetInstance(name));
            // An empty name throws, while a name that is not open just yields null.
            Assert.Throws<ArgumentException>(() => PropertyStoreFactory.GetInstance(""));
        }

        [Fact]
        public void PropertiesAreCreatedOnceByStringOrEnumName()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);

            Assert.Null(store.GetProperty("Title"));
            var title = store.CreateProperty("Title", "first");
            // The property type is taken from the runtime type of the default value.
            Assert.Equal(typeof(string), title.PropertyType);
            Assert.Equal("first", (string)title.GetValue());
            // CreateProperty returns null for an existing name and keeps the first value, and
            // GetOrCreateProperty returns the existing object and ignores its new default.
            Assert.Null(store.CreateProperty("Title", "second"));
            Assert.Same(title, store.GetOrCreateProperty("Title", "second"));
            Assert.Equal("first", (string)store.GetProperty("Title").GetValue());

            var mode = store.GetOrCreateProperty(Names.Mode, 3);
            // The enum overloads use the member's name, so Names.Mode and "Mode" are the same
            // property.
            Assert.Equal("Mode", mode.Name);
            Assert.Same(mode, store.GetProperty(Names.Mode));
            Assert.Null(store.CreateProperty(Names.Mode, 4));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void ValuesAreKeptPerPathWithDescriptionAndExpiry()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);
            var count = store.CreateProperty("Count", 1);

            // Create takes path, value, description and a lifetime from now, so a negative
            // lifetime yields a value that has already expired.
            Assert.True(count.SetValue(PropertyValue.Create("a", 5, "five", TimeSpan.FromHours(1))));
            Assert.True(count.SetValue("b", 6));
            // Setting the same path again replaces the value and still reports true.
            Assert.True(count.SetValue("b", 7));
            Assert.True(count.SetValue(PropertyValue.Create("old", 8, null, TimeSpan.FromSeconds(-1))));

            // The default is the value under the empty path, and each read returns the same
            // object.
            Assert.Equal(1, (int)count.GetValue());
            Assert.Same(count.GetValue(), count.GetValue(""));
            var a = count.GetValue("a");
            Assert.Equal(5, (int)a);
            Assert.Equal("five", a.Description);
            Assert.True(a.Expired > DateTime.UtcNow);
            Assert.Equal(7, (int)count.GetValue("b"));
            // An expired value reads as null, just like a path that was never set.
            Assert.Null(count.GetValue("old"));
            Assert.Null(count.GetValue("none"));

            // A value whose type differs from the property's is refused with false and leaves the
            // stored value unchanged.
            Assert.False(count.SetValue("a", "text"));
            Assert.False(count.SetValue("a", true));
            Assert.Equal(5, (int)count.GetValue("a"));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void AggregatedValuesMergeUnexpiredMatchingPaths()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);

            var flags = store.CreateProperty("Flags", true);
            flags.SetValue("job/1", false);
            // A pattern is a path with regular expressions inside braces; with only job/1 matching
            // and false, the result is false.
            Assert.False((bool)flags.GetAggregatedValue("job/{.*}"));
            flags.SetValue("job/2", true);
            flags.SetValue("other/3", true);
            // With job/1 false and job/2 true the result is true, so bools combine as a logical
            // OR; other/3 does not match.
            Assert.True((bool)flags.GetAggregatedValue("job/{\\d}"));
            Assert.True(flags.DeleteValue("job/2"));
            Assert.False((bool)flags.GetAggregatedValue("job/{\\d}"));
            // Patterns must match the whole path, so ob/ does not match job/1, and no match gives
            // null.
            Assert.Null(flags.GetAggregatedValue("ob/{\\d}"));

            var sizes = store.CreateProperty("Sizes", 100);
            sizes.SetValue("x.1", 3);
            sizes.SetValue("x.2", 7);
            sizes.SetValue("xa2", 9);
            sizes.SetValue(PropertyValue.Create("x.3", 8, null, TimeSpan.FromSeconds(-1)));
            // Integers aggregate to the largest unexpired match: x.1 (3) and x.2 (7) give 7, xa2
            // (9) fails because a dot outside braces is literal, and x.3 (8) has expired.
            Assert.Equal(7, (int)sizes.GetAggregatedValue("x.{[0-9]}"));
            // Without a pattern only the default, 100, counts.
            Assert.Equal(100, (int)sizes.GetAggregatedValue());
            Assert.Null(sizes.GetAggregatedValue("{.*}x"));

            var names = store.CreateProperty("Names", PropertyValue.Create("a", "x"));
            names.SetValue("b", "y");
            // Strings are joined with a bar, here x then y.
            Assert.Equal("x|y", (string)names.GetAggregatedValue("{.*}"));

            var versions = store.CreateProperty("Versions", PropertyValue.Create("p1", new Version(1, 2)));
            versions.SetValue("p2", new Version(1, 10));
            // Versions compare as versions, not as text, so 1.10 beats 1.2.
            Assert.Equal(new Version(1, 10), (Version)versions.GetAggregatedValue("{p.}"));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void ValuesAndPropertiesAreDeleted()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);
            var size = store.CreateProperty("Size", 1);
            size.SetValue("a", 2);

            Assert.True(size.DeleteValue("a"));
            Assert.False(size.DeleteValue("a"));
            // With no path, DeleteValue removes the default, after which the default and the plain
            // aggregate read as null.
            Assert.True(size.DeleteValue());
            Assert.Null(size.GetValue());
            Assert.Null(size.GetAggregatedValue());

            Assert.True(size.Delete());
            // A deleted property object stays but becomes invalid: further Delete and SetValue
            // return false, and the name can be created again with another type.
            Assert.False(size.Valid);
            Assert.Null(store.GetProperty("Size"));
            Assert.False(size.Delete());
            Assert.False(size.SetValue("a", 3));
            Assert.NotNull(store.CreateProperty("Size", "again"));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void ChangesRaiseManagedEvents()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);
            var storeEvents = new List<string>();
            store.PropertyChanged += (sender, e) =>
            {
                Assert.Same(store, sender);
                storeEvents.Add(e.Property.Name + " " + e.EventType);
            };

            var busy = store.CreateProperty("Busy", false);
            var propertyEvents = new List<string>();
            busy.PropertyChanged += (sender, e) =>
            {
                Assert.Same(busy, sender);
                Assert.Same(busy, e.Property);
                propertyEvents.Add(e.EventType.ToString());
            };
            // A null path sets the default value.
            busy.SetValue(null, true);
            busy.DeleteValue();
            busy.Delete();

            // The store's handler sees Created for the new property and then every change to it;
            // the property's handler was attached after creation, so it misses Created.
            Assert.Equal(new[] { "Busy Created", "Busy Changed", "Busy Changed", "Busy Deleted" }, storeEvents);
            Assert.Equal(new[] { "Changed", "Changed", "Deleted" }, propertyEvents);
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void ValuesAndStampsComeBackAfterReopen()
        {
            string name, folder;
            var store = OpenStore(out name, out folder);
            store.CreateProperty("Flag", true);
            store.CreateProperty("Count", PropertyValue.Create("a", 5, "five", TimeSpan.FromHours(1)));
            // Tab, newline and XML special characters check that the file round trip keeps text
            // intact; the default stays null.
            store.CreateProperty("Text", (string)null).SetValue("b", "tab\tline\n<&>");
            store.CreateProperty("Release", new Version(2, 1, 3));
            // A property deleted before closing must not come back.
            store.CreateProperty("Gone", 1).Delete();
            var written = store.GetProperty("Count").GetValue("a");
            store.GetProperty("Flag").SetValue("saved", false);
            // The change is already in the folder's name.xml file before the store is closed.
            Assert.Contains("saved", File.ReadAllText(Path.Combine(folder, name + ".xml")));
            PropertyStoreFactory.CloseInstance(name);

            var reopened = PropertyStoreFactory.CreateInstance(name, folder);
            // Reopening builds a new store object from the file.
            Assert.NotSame(store, reopened);
            Assert.True((bool)reopened.GetProperty("Flag").GetValue());
            Assert.Null((string)reopened.GetProperty("Text").GetValue());
            Assert.Equal("tab\tline\n<&>", (string)reopened.GetProperty("Text").GetValue("b"));
            Assert.Equal(new Version(2, 1, 3), (Version)reopened.GetProperty("Release").GetValue());
            Assert.Null(reopened.GetProperty("Gone"));

            var read = reopened.GetProperty("Count").GetValue("a");
            Assert.Equal(5, (int)read);
            Assert.Equal("a", read.Path);
            Assert.Equal("five", read.Description);
            // Expiry, modification stamp, machine name and user name come back exactly as written.
            Assert.Equal(written.Expired, read.Expired);
            Assert.Equal(written.Modified, read.Modified);
            Assert.Equal(written.MachineName, read.MachineName);
            Assert.Equal(written.UserName, read.UserName);
            PropertyStoreFactory.CloseInstance(name);
        }
    }
}
