/*
 * Defines the COM contract of one named settings store and its change callback. A client reads a
 * property by name, or makes one through a Create or GetOrCreate method for each of four value
 * kinds. The short form of each takes only a name and a value. The form ending in 2 also takes a
 * path, a description and a lifetime in whole seconds. Changes reach COM sinks through
 * IPropertyStoreEvents and reach .NET handlers through a delegate with the same signature.
 */
using System;
using System.Runtime.InteropServices;

namespace Lannetra.Components.PropertyStore.COM
{
	/// <summary>
	/// Dual, so COM clients may bind early through the vtable or late through IDispatch, and the
	/// fixed GUID is how they find this interface.
	/// </summary>
	[ComVisible(true)]
	[Guid("2DFD8902-2A3A-44F9-A92F-FB5324CC8FAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPropertyStore
	{
		string Name { get; }
		IProperty GetProperty(string name);

		IProperty CreateBooleanProperty(string name, bool value);
		IProperty GetOrCreateBooleanProperty(string name, bool value);
		
		/// <summary>
		/// The suffix 2 gives a distinct name because COM interfaces cannot overload one name.
		/// </summary>
		IProperty CreateBooleanProperty2(string name, string path, bool value, string description, int expiredInSeconds);
		IProperty GetOrCreateBooleanProperty2(string name, string path, bool value, string description, int expiredInSeconds);

		IProperty CreateIntProperty(string name, int value);
		IProperty GetOrCreateIntProperty(string name, int value);

		IProperty CreateIntProperty2(string name, string path, int value, string description, int expiredInSeconds);
		IProperty GetOrCreateIntProperty2(string name, string path, int value, string description, int expiredInSeconds);

		IProperty CreateStringProperty(string name, string value);
		IProperty GetOrCreateStringProperty(string name, string value);

		IProperty CreateStringProperty2(string name, string path, string value, string description, int expiredInSeconds);
		IProperty GetOrCreateStringProperty2(string name, string path, string value, string description, int expiredInSeconds);

		/// <summary>
		/// Version values travel as strings, just like string values.
		/// </summary>
		IProperty CreateVersionProperty(string name, string value);
		IProperty GetOrCreateVersionProperty(string name, string value);

		IProperty CreateVersionProperty2(string name, string path, string value, string description, int expiredInSeconds);
		IProperty GetOrCreateVersionProperty2(string name, string path, string value, string description, int expiredInSeconds);
	}

	[ComVisible(true)]
	[Guid("2DFD8903-2A3A-44F9-A92F-FB5324CC8FAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IPropertyStoreEvents
	{
		/// <summary>
		/// Late-bound sinks are called by dispatch ID 1, not by the method name.
		/// </summary>
		[DispId(1)]
		void OnPropertyChanged([In][MarshalAs(UnmanagedType.IDispatch)] object propertyStore,
			[In][MarshalAs(UnmanagedType.IDispatch)] object property,
			EventType eventType);
	}

	/// <summary>
	/// Mirrors IPropertyStoreEvents.OnPropertyChanged parameter for parameter.
	/// </summary>
	public delegate void OnPropertyChanged(object propertyStore, object property, EventType eventType);
}
