/*
 * Dispatch identifiers exposed to COM; OnPropertyChanged has id 1 and None has 0.
 */
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
    [ComVisible(true),
     Guid("2DFD89F1-2A3A-44F9-A92F-FB5324CC8FAE")]
    public enum Dispid
    {
        None = 0,
        OnPropertyChanged = 1
    }
}
