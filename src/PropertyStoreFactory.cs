/*
 * Keeps one process-wide table of open property stores keyed by name. CreateInstance builds a
 * store for a name and folder, creating the folder if it is missing, then registers it;
 * GetInstance looks a store up; CloseInstance removes and disposes it. All three lock the shared
 * table, so concurrent callers can't add or remove the same name twice.
 */
using System;
using System.Collections.Generic;
using VALVAVEL.Core.Diagnostics.LoggingV4;

namespace Lannetra.Components.PropertyStore
{
    public static class PropertyStoreFactory
    {
        /// <summary>
        /// Shared registry, also the lock object for every method here; internal so other types in
        /// the assembly can reach it.
        /// </summary>
        internal static readonly Dictionary<string, PropertyStore> Instances = new Dictionary<string, PropertyStore>();
        private static readonly Logger ValvavelLogger = LogManager.GetCurrentClassLogger();

        public static IPropertyStore CreateInstance(string name, string path)
        {
            lock (Instances)
            {
                // A null or empty name skips everything and returns null without logging.
                if (string.IsNullOrEmpty(name) == false)
                {
                    PropertyStore p;
                    // A name that is already open is refused with null instead of the existing
                    // store being returned.
                    if (Instances.TryGetValue(name, out p))
                    {
                        ValvavelLogger.Warn("Instance '{0}' allready exists", name);
                        return null;
                    }

                    // Argument errors from directory creation or store construction are logged and
                    // reported as null; any other exception is logged and rethrown.
                    try
                    {
                        if (System.IO.Directory.Exists(path) == false)
                        {
                            System.IO.Directory.CreateDirectory(path);
                        }

                        p = new PropertyStore(name, path);

                        Instances.Add(name, p);
                        return p;
                    }
                    catch (System.ArgumentException x)
                    {
                        ValvavelLogger.Error(x, "PropertyStore.Initialize failed {0}", x.Message);
                        return null;
                    }
                    catch (System.Exception x)
                    {
                        ValvavelLogger.Error(x, "PropertyStore.Initialize failed {0}", x.Message);
                        throw;
                    }
                }
            }
            return null;
        }

        public static void CloseInstance(string name)
        {
            lock (Instances)
            {
                PropertyStore p;
                if (Instances.TryGetValue(name, out p))
                {
                    // Removed before disposal, so a later GetInstance for this name returns null;
                    // a null name makes the dictionary lookup throw ArgumentNullException.
                    Instances.Remove(name);
                    p.Dispose();
                }
            }
        }

        public static IPropertyStore GetInstance(string name)
        {
            lock (Instances)
            {
                // Unlike CreateInstance, a null or empty name throws here, while an unknown name
                // just yields null.
                if (string.IsNullOrEmpty(name) == false)
                {
                    PropertyStore p;
                    if (Instances.TryGetValue(name, out p))
                    {
                        return p;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    ValvavelLogger.Error("name in null!");
                    throw new ArgumentException("name in null!");
                }
            }
        }
    }
}
