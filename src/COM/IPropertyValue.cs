/*
 * Describes one stored value as COM sees it: an untyped Value tagged with its PropertyType, plus
 * path, description, expiry, change time, machine and user.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
	[ComVisible(true)]
	[Guid("2DFD89F3-2A3A-44F9-A92F-FB5324CC8FAE")]
	public enum PropertyType
	{
		/// <summary>
		/// COM clients receive these explicit numbers, so existing members must keep them.
		/// </summary>
		None = 0,
		Boolean = 1,
		Int32 = 2,
		String = 3,
		Version = 4,
	}

	[ComVisible(true)]
	[Guid("2DFD8905-2A3A-44F9-A92F-FB5324CC8FAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPropertyValue
	{
		PropertyType Type { get; }
		object Value { get; }
		string Path { get; }
		string Description { get; }
		DateTime Expired { get; }
		DateTime Modified { get; }
		string MachineName { get; }
		string UserName { get; }
	}
}
