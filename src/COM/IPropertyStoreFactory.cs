/*
 * Opens stores: GetInstance looks one up by name, CreateInstance takes a name and a path, and
 * CloseInstance takes the name alone.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Lannetra.Components.PropertyStore.COM
{
	[ComVisible(true)]
	[Guid("2DFD8901-2A3A-44F9-A92F-FB5324CC8FAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPropertyStoreFactory
	{
		IPropertyStore GetInstance(string name);
		IPropertyStore CreateInstance(string name, string path);
		void CloseInstance(string name);
	}
}
