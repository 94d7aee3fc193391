/*
 * COM-visible registry of long-running critical actions, kept in a property store named
 * CriticalActionList in a folder the caller gives. Each call takes a per-object lock, fetches the
 * open store or creates it, works on it and disposes it in a finally block. Registering is refused
 * while the boolean ConcurrentMigration property is true; otherwise the identifier is stored as a
 * true value under the CriticalActions property, expiring after the timeout. Ending deletes that
 * value, and the query asks for an aggregated value across the property's paths. Register rethrows
 * unexpected errors, end logs and swallows them, and the query reports true on failure.
 */
using System;
using System.Runtime.InteropServices;
using VALVAVEL.Core.Diagnostics.LoggingV4;
using PropertyStore.Interfaces.COM;

namespace Lannetra.Components.PropertyStore.Implementation
{
    [ComVisible(true)]
    [Guid("2DFD89C1-2A3A-44F9-A92F-FB5324CC8FAE")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(ICriticalActionList))]
    [ProgId("Lannetra.Components.PropertyStore.CriticalActionList")]
    public class CriticalActionList : ICriticalActionList, ISimpleCriticalActionList
    {
        private static readonly Logger ValvavelLogger = LogManager.GetCurrentClassLogger();
        private const string PropertyStoreName = "CriticalActionList";
        private const string ConcurrentMigrationPropertyName = "ConcurrentMigration";
        private const string CriticalActionsPropertyName = "CriticalActions";
        /// <summary>
        /// Guards only calls on this object; separate CriticalActionList objects don't share it,
        /// and the factory has its own lock for the store table.
        /// </summary>
        private readonly object _lock = new object();

        public CriticalActionList()
        {
        }

        /// <summary>
        /// The path is used only when no store of this name is open yet; an already open store is
        /// returned whatever folder is passed.
        /// </summary>
        private IPropertyStore GetPropertyStore(string propertyStorePath)
        {
            var propertyStore = PropertyStoreFactory.GetInstance(PropertyStoreName);
            if (propertyStore == null)
            {
                propertyStore = PropertyStoreFactory.CreateInstance(PropertyStoreName, propertyStorePath);
                if (propertyStore == null)
                {
                    throw new InvalidOperationException("Failed to create PropertyStore instance");
                }
            }
            return propertyStore;
        }

        /// <summary>
        /// COM entry taking whole minutes, so 30 becomes a 30-minute TimeSpan.
        /// </summary>
        public CriticalActionRegistrationResult TryRegisterCriticalAction2(string pathToPropertyStore, string identifier, int timeoutInMinutes)
        {
            return TryRegisterCriticalAction(pathToPropertyStore, identifier, TimeSpan.FromMinutes(timeoutInMinutes));
        }

        public CriticalActionRegistrationResult TryRegisterCriticalAction(string pathToPropertyStore, string identifier, TimeSpan timeout)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                ValvavelLogger.Error("TryRegisterCriticalAction: identifier is null or empty");
                throw new ArgumentNullException("identifier");
            }

            // Bounds are inclusive: 15 minutes and 12 hours pass, while 14 minutes or 12 hours and
            // 1 minute throw before the store is touched.
            if (timeout < TimeSpan.FromMinutes(15) || timeout > TimeSpan.FromHours(12))
            {
                ValvavelLogger.Error("TryRegisterCriticalAction: timeout '{0}' is out of valid range (15min to 12h)", timeout);
                throw new ArgumentOutOfRangeException("timeout", "Timeout should be between 15min and 12h");
            }

            lock (_lock)
            {
                IPropertyStore propertyStore = null;
                try
                {
                    propertyStore = GetPropertyStore(pathToPropertyStore);

                    // Check if ConcurrentMigration is active
                    var concurrentMigrationProperty = propertyStore.GetProperty(ConcurrentMigrationPropertyName);
                    // Registration is blocked only when the property exists, is valid, holds a
                    // bool and that bool is true; a missing or non-bool value lets registration go
                    // on.
                    if (concurrentMigrationProperty != null && concurrentMigrationProperty.Valid)
                    {
                        var concurrentMigrationValue = concurrentMigrationProperty.GetValue();
                        if (concurrentMigrationValue != null && concurrentMigrationValue.PropertyType == typeof(bool) && (bool)concurrentMigrationValue)
                        {
                            ValvavelLogger.Info("TryRegisterCriticalAction: Cannot register action '{0}' - concurrent migration is running", identifier);
                            return CriticalActionRegistrationResult.ConcurrentBackupInProcess;
                        }
                    }

                    // Get or create the critical actions property
                    var criticalActionsProperty = propertyStore.GetOrCreateProperty(
                        CriticalActionsPropertyName,
                        PropertyValue.Create(null, false, "List of running critical actions"));

                    // Check if action is already registered
                    var existingValue = criticalActionsProperty.GetValue(identifier);
                    // Each identifier is a path under CriticalActions whose value is true while
                    // the action runs, with false as the property's default. A stored false or a
                    // non-bool value counts as not registered and gets overwritten.
                    if (existingValue != null && existingValue.PropertyType == typeof(bool) && (bool)existingValue)
                    {
                        ValvavelLogger.Warn("TryRegisterCriticalAction: Action '{0}' is already registered", identifier);
                        return CriticalActionRegistrationResult.ActionAlreadyRegistered;
                    }

                    // Register the action
                    if (criticalActionsProperty.SetValue(PropertyValue.Create(identifier, true, null, timeout)))
                    {
                        ValvavelLogger.Info("TryRegisterCriticalAction: Action '{0}' registered successfully with timeout '{1}'", identifier, timeout);
                        return CriticalActionRegistrationResult.ActionRegisteredSuccessful;
                    }
                    else
                    {
                        // A false return from SetValue is reported as RegistrationFailed, not as
                        // an exception.
                        ValvavelLogger.Error("TryRegisterCriticalAction: Failed to set property value for action '{0}'", identifier);
                        return CriticalActionRegistrationResult.RegistrationFailed;
                    }
                }
                catch (Exception x)
                {
                    ValvavelLogger.Error(x, "TryRegisterCriticalAction: Failed to register action '{0}': {1}", identifier, x.Message);
                    // Unexpected errors are logged with the identifier and rethrown, and the
                    // finally block still disposes the store.
                    throw;
                }
                finally
                {
                    // Runs on every path, early returns included; the null check covers
                    // GetPropertyStore throwing before the variable was assigned.
                    propertyStore?.Dispose();
                }
            }
        }

        /// <summary>
        /// Ending is tolerant: a missing or invalid CriticalActions property or an unknown
        /// identifier only logs a warning, and any exception is logged and swallowed, so callers
        /// get no error signal.
        /// </summary>
        public void EndCriticalAction(string pathToPropertyStore, string identifier)
        {
            if (string.IsNullOrWhiteSpace(identifier))
            {
                ValvavelLogger.Error("EndCriticalAction: identifier is null or empty");
                throw new ArgumentNullException("identifier");
            }

            lock (_lock)
            {
                IPropertyStore propertyStore = null;
                try
                {
                    propertyStore = GetPropertyStore(pathToPropertyStore);

                    var criticalActionsProperty = propertyStore.GetProperty(CriticalActionsPropertyName);
                    if (criticalActionsProperty == null || !criticalActionsProperty.Valid)
                    {
                        ValvavelLogger.Warn("EndCriticalAction: No critical actions property found for action '{0}'", identifier);
                        return;
                    }

                    // DeleteValue removes the identifier's path entirely instead of setting it to
                    // false.
                    if (criticalActionsProperty.DeleteValue(identifier))
                    {
                        ValvavelLogger.Info("EndCriticalAction: Action '{0}' removed successfully", identifier);
                    }
                    else
                    {
                        ValvavelLogger.Warn("EndCriticalAction: Action '{0}' was not found or could not be deleted", identifier);
                    }
                }
                catch (Exception x)
                {
                    ValvavelLogger.Error(x, "EndCriticalAction: Failed to remove action '{0}': {1}", identifier, x.Message);
                }
                finally
                {
                    propertyStore?.Dispose();
                }
            }
        }

        /// <summary>
        /// Answers by asking for an aggregated value over the path "{.*}"; a missing or invalid
        /// CriticalActions property means false.
        /// </summary>
        public bool IsAnyCriticalActionRegistered(string pathToPropertyStore)
        {
            lock (_lock)
            {
                IPropertyStore propertyStore = null;
                try
                {
                    propertyStore = GetPropertyStore(pathToPropertyStore);

                    var criticalActionsProperty = propertyStore.GetProperty(CriticalActionsPropertyName);
                    if (criticalActionsProperty == null || !criticalActionsProperty.Valid)
                    {
                        ValvavelLogger.Debug("IsAnyCriticalActionRegistered: No critical actions property found");
                        return false;
                    }

                    // Get aggregated value - not null if ANY critical action is registered
                    var aggregatedValue = criticalActionsProperty.GetAggregatedValue("{.*}");
                    var anyRegistered = aggregatedValue != null;

                    if (anyRegistered)
                    {
                        ValvavelLogger.Info("IsAnyCriticalActionRegistered: Found active critical actions");
                    }
                    else
                    {
                        ValvavelLogger.Debug("IsAnyCriticalActionRegistered: No active critical actions found");
                    }

                    return anyRegistered;
                }
                catch (Exception x)
                {
                    ValvavelLogger.Error(x, "IsAnyCriticalActionRegistered: Failed to check for critical actions: {0}", x.Message);
                    return true; // If something fails here, to be on the safe site we just return always true. It may block -> but on the save site
                }
                finally
                {
                    propertyStore?.Dispose();
                }
            }
        }
    }
}
