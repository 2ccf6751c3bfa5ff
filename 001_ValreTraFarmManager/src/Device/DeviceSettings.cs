/*
 * Reads and writes string, integer and boolean settings under one store key through an
 * ILocalStore, opening the store for each call and closing it afterwards. The typed reads go
 * through AsString and return a default instead of throwing, so any failure or missing value gives
 * null, false or 0. Writes store the value's ToString text, which the typed reads parse back.
 */
using ValreTra.FarmManager.Client;
using ValreTra.FarmManager.Common.Service;
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Device
{
    public class DeviceSettings : ILocalSettings
    {
        const string storeKey = "DeviceSettings";
        readonly ILocalStore localStore;
        readonly Dictionary<string, object> settings;
        public DeviceSettings(ILocalStore localStore)
        {
            this.localStore = localStore ?? throw new ArgumentNullException("localStore");
        }

        /// <summary>
        /// Returns null both when OpenRead fails and when reading throws, so a caller cannot tell a
        /// missing key from a store error.
        /// </summary>
        public string AsString(string key)
        {
            try
            {
                if (localStore.OpenRead(storeKey))
                {
                    var data = localStore.GetValue(key);

                    return data;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The store is closed even when reading threw; Dispose closes only a store that
                // OpenRead opened, as closing one that isn't open throws.
                localStore.Dispose();
            }
        }

        public bool AsBoolean(string key)
        {
            try
            {
                var value = AsString(key);

                // TryParse accepts "True" or "false" in any case, which matches what SaveBool
                // writes through bool.ToString; any other text, such as "1", reads as false.
                if (value != null && bool.TryParse(value, out bool result))
                {
                    return result;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int AsInt(string key)
        {
            try
            {
                var value = AsString(key);

                // Text such as "12abc", or a number beyond int range, fails TryParse and gives 0,
                // the same result as a missing key.
                if (value != null && int.TryParse(value, out int result))
                {
                    return result;
                }
                return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public void SaveString(string key, string entry)
        {
            // The value is written only if the store opens for writing; otherwise it is dropped
            // without any error.
            if (localStore.OpenWrite(storeKey, true))
            {
                localStore.SetValue(key, entry);
                localStore.Close();
            }
        }

        public void SaveInt(string key, int entry)
        {
            if (localStore.OpenWrite(storeKey, true))
            {
                localStore.SetValue(key, entry.ToString());
                localStore.Close();
            }
        }

        public void SaveBool(string key, bool entry)
        {
            if (localStore.OpenWrite(storeKey, true))
            {
                localStore.SetValue(key, entry.ToString());
                localStore.Close();
            }
        }
    }
}
