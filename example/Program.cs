/*
 * Example of a COM client's part, done through the library's COM interfaces: opens a store in the
 * folder given as the first argument, prints its change events, writes and reads int values,
 * registers and ends a critical action, waits in the wait dialog until a flag turns false and
 * closes the store. Run twice with the same folder, the second run finds the first run's values.
 */
using System;
using System.Threading;
using Lannetra.Components.PropertyStore.Implementation;
using PropertyStore.Interfaces.COM;

namespace Lannetra.Components.PropertyStore.Example
{
    internal static class Program
    {
        private const string StoreName = "Example";

        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Lannetra.Components.PropertyStore.Example.exe <folder>");
                return 1;
            }
            var folder = args[0];

            COM.IPropertyStoreFactory factory = new COM.PropertyStoreFactory();
            var store = factory.CreateInstance(StoreName, folder);
            ((PropertyStore)store).OnPropertyChanged += (propertyStore, property, eventType) =>
                Console.WriteLine("event: {0} {1}", eventType, ((COM.IProperty)property).Name);

            var count = store.GetOrCreateIntProperty("Count", 0);
            var previous = count.GetValue2("runs");
            Console.WriteLine("runs before: {0}", previous == null ? 0 : previous.Value);
            count.SetIntValue2("runs", previous == null ? 1 : (int)previous.Value + 1, null, 0);
            count.SetIntValue2("job/2", 7, "value with a lifetime of one hour", 3600);
            Print("read back", count.GetValue2("job/2"));
            Print("aggregated", count.GetAggregatedValue2("{.*}"));

            ISimpleCriticalActionList criticalActions = new CriticalActionList();
            Console.WriteLine("register: {0}", criticalActions.TryRegisterCriticalAction2(folder, "example", 30));
            Console.WriteLine("any registered: {0}", criticalActions.IsAnyCriticalActionRegistered(folder));
            criticalActions.EndCriticalAction(folder, "example");
            Console.WriteLine("any registered: {0}", criticalActions.IsAnyCriticalActionRegistered(folder));

            var busy = store.GetOrCreateBooleanProperty("Busy", true);
            busy.SetBooleanValue(true);
            new Thread(() =>
            {
                Thread.Sleep(3000);
                busy.SetBooleanValue(false);
            }).Start();
            COM.IPropertyWaitDialog waitDialog = new COM.PropertyWaitDialog();
            Console.WriteLine("wait dialog: {0}", waitDialog.ShowWaitDialog("Example", "Waiting until Busy is false", StoreName, new[] { "Busy" }));

            factory.CloseInstance(StoreName);
            return 0;
        }

        private static void Print(string caption, COM.IPropertyValue value)
        {
            Console.WriteLine("{0}: {1} {2}, path '{3}', description '{4}', expires {5:o}, modified {6:o} by {7}\\{8}",
                caption, value.Type, value.Value, value.Path, value.Description, value.Expired, value.Modified, value.MachineName, value.UserName);
        }
    }
}
