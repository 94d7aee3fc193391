/*
 * COM-visible change kinds, with fixed values 0 for created, 1 for changed and 2 for deleted.
 */
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore
{
    [ComVisible(true),
    Guid("2DFD89F2-2A3A-44F9-A92F-FB5324CC8FAE")]
    public enum EventType
    {
        Created = 0,
        Changed = 1,
        Deleted = 2
    }
}
