/*
 * Reads a registry value as a string. It throws ArgumentException when the key or value is missing
 * or the value converts to an empty string.
 */
using System;
using Microsoft.Win32;

namespace BrivaTia
{
    public static class RegistryManager
    {
        public static String GetRegistryValue(String keyName, String constantValue)
        {
            var value = Convert.ToString(Registry.GetValue(keyName, constantValue, string.Empty));
            String result = null;
            if (value == string.Empty)
                throw new ArgumentException($"Can not access registry key {keyName}/{constantValue}. Does it exist?");
            result = value;
            return result;
        }
    }
}
