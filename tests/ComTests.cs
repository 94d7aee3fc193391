/*
 * The COM facades as a COM client reaches them: the factory class, the store's and the property's
 * overload-free members, and the COM change event.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Lannetra.Components.PropertyStore.Tests
{
    public class ComTests
    {
        private static COM.IPropertyStore OpenComStore(out string name)
        {
            // The GUID makes a fresh store name for each test, so no two tests share a store or
            // its file.
            name = "Com" + Guid.NewGuid().ToString("N");
            COM.IPropertyStoreFactory factory = new COM.PropertyStoreFactory();
            return factory.CreateInstance(name, PropertyStoreTests.NewFolder());
        }

        [Fact]
        public void ComFactoryOpensTheManagedStore()
        {
            string name;
            var store = OpenComStore(out name);
            COM.IPropertyStoreFactory factory = new COM.PropertyStoreFactory();

            Assert.NotNull(store);
            // The COM factory hands out the same object that the managed factory registered under
            // that name.
            Assert.Same(store, PropertyStoreFactory.GetInstance(name));
            Assert.Same(store, factory.GetInstance(name));
            factory.CloseInstance(name);
            // After CloseInstance the name is free again, so the next CreateInstance would read
            // the store from its file.
            Assert.Null(PropertyStoreFactory.GetInstance(name));
        }

        [Fact]
        public void ComValuesCarryPathDescriptionLifetimeAndType()
        {
            string name;
            var store = OpenComStore(out name);

            var count = store.CreateIntProperty2("Count", "a", 5, "five", 60);
            Assert.Equal(COM.PropertyType.Int32, count.Type);
            var value = count.GetValue2("a");
            Assert.Equal(COM.PropertyType.Int32, value.Type);
            Assert.Equal(5, value.Value);
            Assert.Equal("a", value.Path);
            Assert.Equal("five", value.Description);
            // A lifetime of 60 seconds puts the expiry about a minute ahead; the range allows for
            // the time the test takes to run.
            Assert.InRange(value.Expired, DateTime.UtcNow.AddSeconds(50), DateTime.UtcNow.AddSeconds(61));
            Assert.True(count.SetIntValue2("b", 6, null, 0));
            // The COM value reports a value without expiry as DateTime.MinValue, not as null.
            Assert.Equal(DateTime.MinValue, count.GetValue2("b").Expired);
            // Count holds int values, so a string value is refused.
            Assert.False(count.SetStringValue("text"));

            // The failed parse creates nothing, which leaves the name Release free for the next
            // line.
            Assert.Null(store.CreateVersionProperty2("Release", "r", "not a version", null, 0));
            var release = store.CreateVersionProperty("Release", "1.2.3");
            Assert.Equal(new Version(1, 2, 3), release.GetValue().Value);
            Assert.False(release.SetVersionValue2("r", "1.x", null, 0));
            // The refused version left nothing under the path r.
            Assert.Null(release.GetValue2("r"));
            PropertyStoreFactory.CloseInstance(name);
        }

        [Fact]
        public void ComEventReachesHandlerWithStorePropertyAndEventType()
        {
            string name;
            var store = OpenComStore(out name);
            var events = new List<string>();
            ((PropertyStore)store).OnPropertyChanged += (propertyStore, property, eventType) =>
            {
                // The COM event passes the store itself as its first argument.
                Assert.Same(store, propertyStore);
                events.Add(((COM.IProperty)property).Name + " " + eventType);
            };

            var flag = store.CreateBooleanProperty("Flag", false);
            flag.SetBooleanValue(true);
            flag.Delete();

            // Creating, setting and deleting each fire exactly one event, in the order they
            // happened.
            Assert.Equal(new[] { "Flag Created", "Flag Changed", "Flag Deleted" }, events);
            PropertyStoreFactory.CloseInstance(name);
        }
    }
}
