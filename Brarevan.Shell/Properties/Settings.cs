/*
 * Keeps four user-scoped values of the Shell through the string-keyed indexer of
 * ApplicationSettingsBase. Each property reads and writes the entry named like itself, and its
 * DefaultSettingValue attribute gives the value used until a user value is saved. One shared
 * instance is used.
 */
using System.Configuration;

namespace Brarevan.Shell.Properties
{
    /// <summary>
    /// User settings of the Shell (the values the table, the column dialog and the log window keep).
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized makes access to this one instance go through a lock, so any thread may read
        /// Default.
        /// </summary>
        private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return DefaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ApplyToAll
        {
            // The key must match the property name exactly, or the indexer finds no such setting.
            get { return (bool)this["ApplyToAll"]; }
            set { this["ApplyToAll"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ColumnIndex
        {
            get { return (int)this["ColumnIndex"]; }
            set { this["ColumnIndex"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ColumnName
        {
            get { return (string)this["ColumnName"]; }
            set { this["ColumnName"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Журнал")]
        public string LogCaption
        {
            get { return (string)this["LogCaption"]; }
            set { this["LogCaption"] = value; }
        }
    }
}
