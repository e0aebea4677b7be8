using Microsoft.Win32;
using System;
using System.Linq;

namespace LorlaDor
{
    //helper for working with windows Registry
    internal class JRegistry
    {
        public static RegistryKey currentRootKey = Registry.LocalMachine;

        //value is stored in subfolder with a propertyname
        public static void SaveValue(RegistryKey rootKey, string subKeyPath, string propertyName, string value)
        {
            // RegistryKey.SetValue throws on null, so null is stored as an empty string.
            if (value == null) value = "";
            // CreateSubKey opens the key if it already exists.
            RegistryKey rk = rootKey.CreateSubKey(subKeyPath);
            rk.SetValue(propertyName, value);
            rk.Close();
        }

        //returns value from registry based on RootKey, path and propertyName
        public static string GetValue(RegistryKey rootKey, string subKeyPath, string keyValueName, string defaultValue)
        {
            // A missing key and a missing value both return defaultValue.
            RegistryKey rk = rootKey.OpenSubKey(subKeyPath, true);  //writeable: some apps (5.3 installer) has problem without true
            if (rk == null)
            {
                return defaultValue;
            }

            // The cast throws if the value is stored as a non-string type such as a DWORD.
            string dataRK = (string)rk.GetValue(keyValueName);
            if (dataRK != null)
            {
                rk.Close();
                return dataRK;
            }

            return defaultValue;
        }

        //returns null if no value is found
        public static string GetValue(RegistryKey rootKey, string subKeyPath, string keyValueName)
        {
            return GetValue(rootKey, subKeyPath, keyValueName, defaultValue: null);
        }

        public static void DeleteValue(RegistryKey rootKey, string subKeyPath, string keyValueName)
        {
            RegistryKey rk = rootKey.OpenSubKey(subKeyPath, true);  //writeable
            if(rk == null)
            {
                return;
            }
            try
            {
                // Deleting a missing value throws. That is swallowed, so repeated deletes are
                // harmless.
                rk.DeleteValue(keyValueName);
            }
            catch(Exception) { }
            rk.Close();
        }
    }
}
