/*
 * COM-creatable facade that forwards each call to the static factory, so COM clients share one
 * table of open stores with managed code in the process.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
    [Guid("2DFD89A0-2A3A-44F9-A92F-FB5324CC8FAE"),
     ComVisible(true),
     ClassInterface(ClassInterfaceType.None),
     ComDefaultInterface(typeof(IPropertyStoreFactory)),
     ProgId("Lannetra.Components.PropertyStore")]
    public sealed class PropertyStoreFactory : IPropertyStoreFactory
    {
        IPropertyStore IPropertyStoreFactory.GetInstance(string name)
        {
            // Cast with as to the interface this COM method returns, giving null when the store
            // doesn't implement it; an empty name still throws and reaches COM as a failure
            // HRESULT.
            return Lannetra.Components.PropertyStore.PropertyStoreFactory.GetInstance(name) as IPropertyStore;
        }

        IPropertyStore IPropertyStoreFactory.CreateInstance(string name, string path)
        {
            return Lannetra.Components.PropertyStore.PropertyStoreFactory.CreateInstance(name, path) as IPropertyStore;
        }

        void IPropertyStoreFactory.CloseInstance(string name)
        {
            Lannetra.Components.PropertyStore.PropertyStoreFactory.CloseInstance(name);
        }
    }
}
