/*
 * A settings provider that keeps each application setting as a value under a current-user registry
 * key. On read, it opens the key read-only and takes each entry's string form. It falls back to
 * the property's default when the key or the entry is missing. On write, it creates the key if
 * needed and stores every value as a string. Only the PdePath setting is renamed, to the PATH
 * entry.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using Microsoft.Win32;

namespace PdeManager
{
    /// <summary>
    /// Reads and writes the application settings (PdeSettings) under
    /// HKEY_CURRENT_USER\Software\Britetor\PexDeviceEditor.
    /// </summary>
    public class PdeRegistrySettingProvider : SettingsProvider
    {
        /// <summary>
        /// Relative to HKEY_CURRENT_USER.
        /// </summary>
        public const string REGISTRY_KEY = @"Software\Britetor\PexDeviceEditor";

        public override string ApplicationName
        {
            get { return "PexDeviceEditor"; }
            // Assignments are ignored, so the name stays fixed.
            set { }
        }

        public override void Initialize(string name, NameValueCollection config)
        {
            // Passes the fixed ApplicationName instead of the name given.
            base.Initialize(ApplicationName, config);
        }

        // The setting PdePath is the registry entry PATH.
        private static string EntryName(string settingName)
        {
            // Enum ToString yields the member name, so "PdePath" maps to "PATH" and any other
            // name, e.g. "Foo", is used unchanged.
            return settingName == "PdePath" ? PdeRegistryEntries.PATH.ToString() : settingName;
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection properties)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            RegistryKey key = Registry.CurrentUser.OpenSubKey(REGISTRY_KEY);

            foreach (SettingsProperty property in properties)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                object entry = (key != null) ? key.GetValue(EntryName(property.Name)) : null;
                // The settings system converts this string to the property's type; a missing entry
                // uses the declared default.
                value.SerializedValue = (entry != null) ? entry.ToString() : property.DefaultValue;
                // Freshly read values are marked unchanged.
                value.IsDirty = false;
                values.Add(value);
            }
            if (key != null)
                key.Close();
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection values)
        {
            RegistryKey key = Registry.CurrentUser.CreateSubKey(REGISTRY_KEY);
            foreach (SettingsPropertyValue value in values)
            {
                // Convert.ToString turns a null value into an empty string, and every value is
                // written, changed or not.
                key.SetValue(EntryName(value.Name), Convert.ToString(value.PropertyValue));
            }
            key.Close();
        }
    }
}
