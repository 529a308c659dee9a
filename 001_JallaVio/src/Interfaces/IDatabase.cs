using System;
using System.Collections.Generic;

namespace JallaVio.Interfaces
{
    /// <summary>
    /// Interface for using native settings on phone system
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Read a value from the native SettingPreferences iOS/Droid
        /// </summary>
        /// <returns>value to the given key</returns>
        /// <param name="key">Name.</param>
        string ReadDBValue(string key);

        /// <summary>
        /// Save the specified key and value.
        /// </summary>
        /// <param name="key">Key name.</param>
        /// <param name="value">Value.</param>
        bool SaveDBValue(string key, string value);

        /// <summary>
        /// Update the key with the specified value.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="value">Value.</param>
        bool UpdateDBValue(string key, string value);

        /// <summary>
        /// Deletes the key value entry.
        /// </summary>
        /// <param name="key">Key.</param>
        bool DeleteDBValue(string key);

        /// <summary>
        /// Returns a key-to-text map for the given locale, read from the native store.
        /// </summary>
        Dictionary<string, string> ReadTranslationValues(String locale);
    }
}
