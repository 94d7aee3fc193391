/*
 * Shows a wait dialog for properties given either as a store name with property names or as
 * property objects, and returns a bool.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
	[ComVisible(true)]
	[Guid("2DFD8906-2A3A-44F9-A92F-FB5324CC8FAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPropertyWaitDialog
	{
		bool ShowWaitDialog(string title, string hint, string propertyStoreName, string[] propertyNames);
		bool ShowWaitDialog2(string title, string hint, IProperty[] properties);
	}
}
