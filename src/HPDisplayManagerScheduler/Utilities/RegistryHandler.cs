using Microsoft.Win32;

namespace IXVEVO.Displays.Utilities
{
    /// <summary>
    /// Class RegistryHandler, reads values under HKEY_LOCAL_MACHINE.
    /// </summary>
    public static class RegistryHandler
    {
        /// <summary>
        /// Checks that the key path\keyName holds a value named valueName.
        /// </summary>
        public static bool CheckKeyNameExistance(string keyName, string valueName, string path)
        {
            // Only a missing key or missing value gives false.
            return ReadBaseKey(valueName, path + "\\" + keyName) != null;
        }

        /// <summary>
        /// Reads the value of the key path as text, null where the key or the value is missing.
        /// </summary>
        public static string ReadBaseKey(string valueName, string path)
        {
            // OpenSubKey gives null for a missing key and opens read-only. The null carries
            // through to the result, and the handle is disposed either way.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(path))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
