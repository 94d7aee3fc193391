/*
 * Registers critical actions by store path and identifier, so that a backup or restore can tell
 * that the store should stay unchanged. ISimpleCriticalActionList is the COM-visible dual
 * interface, whose timeout is given in whole minutes. ICriticalActionList adds a TimeSpan overload
 * and redeclares the inherited members with new. A caller registers with a path and an identifier,
 * gets one of four results, ends the action later with the same pair, and can ask whether any
 * action is still held for a path.
 */
using System;
using System.Runtime.InteropServices;

namespace PropertyStore.Interfaces.COM
{
	/// <summary>
	/// the result of an registration
	/// </summary>
	[ComVisible(true)]
	public enum CriticalActionRegistrationResult
	{
		/// <summary>
		/// the action is registered
		/// </summary>
		ActionRegisteredSuccessful,

		/// <summary>
		/// a backup is in process
		/// </summary>
		ConcurrentBackupInProcess,

		/// <summary>
		/// the same action was already registered
		/// </summary>
		ActionAlreadyRegistered,

		/// <summary>
		/// the registration fails because of unknown reason
		/// </summary>
		RegistrationFailed
	}

	/// <summary>
	/// interface to register a critical action
	/// </summary>
	public interface ICriticalActionList : ISimpleCriticalActionList
	{
		/// <summary>
		/// tries to register the action, to indicate the backup/restore that property store should not
		/// be changed as long the action still be processed. If an concurrent backup/restore process is in process
		/// ConcurrentBackupInProcess as return value indicates this.
		/// </summary>
		/// <param name="pathToPropertyStore">path of the property store</param>
		/// <param name="identifier">identifier for the action</param>
		/// <param name="timeout">time out</param>
		/// <returns>succeed for registration</returns>
		CriticalActionRegistrationResult TryRegisterCriticalAction(string pathToPropertyStore, string identifier,
			TimeSpan timeout);

		/// <summary>
		/// The new modifier hides the inherited member of the same signature. One public method
		/// implemented implicitly serves both interfaces, but explicit implementation needs a
		/// separate method for each interface.
		/// </summary>
		new CriticalActionRegistrationResult TryRegisterCriticalAction2(string pathToPropertyStore, string identifier,
			int timeoutInMinutes);

		new void EndCriticalAction(string pathToPropertyStore, string identifier);

		/// <summary>
		/// Same hiding as above, so a query through either interface reaches one method when it is
		/// implemented implicitly.
		/// </summary>
		new bool IsAnyCriticalActionRegistered(string pathToPropertyStore);
	}

	/// <summary>
	/// CriticalActionRegistrationResult has no explicit values, so its members are numbered 0 to 3
	/// in declaration order, and COM callers get those numbers. Reordering the members would change
	/// them.
	/// </summary>
	[ComVisible(true)]
	[Guid("2DFD89C0-2A3A-44F9-A92F-FB5324CC8FAE")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface ISimpleCriticalActionList
	{
		/// <summary>
		/// tries to register the action, to indicate the backup/restore that property store should not
		/// be changed as long the action still be processed. If an concurrent backup/restore process is in process
		/// ConcurrentBackupInProcess as return value indicates this.
		/// </summary>
		/// <param name="pathToPropertyStore">path of the property store</param>
		/// <param name="identifier">identifier for the action</param>
		/// <param name="timeoutInMinutes">time out in minutes</param>
		CriticalActionRegistrationResult TryRegisterCriticalAction2(string pathToPropertyStore, string identifier,
			int timeoutInMinutes);

		/// <summary>
		/// indicates critical action finishes successfully
		/// </summary>
		/// <param name="pathToPropertyStore">path of the property store</param>
		/// <param name="identifier">identifier for the action</param>
		void EndCriticalAction(string pathToPropertyStore, string identifier);

		/// <summary>
		/// checks if any critical actions are registered
		/// </summary>
		/// <param name="pathToPropertyStore">path of the property store</param>
		/// <returns>false. no action is registered</returns>
		bool IsAnyCriticalActionRegistered(string pathToPropertyStore);
	}

}
