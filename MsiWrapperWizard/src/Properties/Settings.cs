/*
 * Keeps four per-user folder paths as application settings. Each is read and written through the
 * ApplicationSettingsBase indexer under its own property name, and each starts as an empty string
 * until a value is stored.
 */
using System.Configuration;

namespace MsiWrapper.Properties
{
    /// <summary>
    ///   The folders the wizard's file dialogs last used, kept per user.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance. Synchronized wraps it so that calls from several threads are
        /// serialized, and stored values outlive the process only after Save is called.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The indexer key must equal the property name, which nameof keeps in step if a property
        /// is renamed.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string LastSettingsFolder
        {
            get { return (string)this[nameof(LastSettingsFolder)]; }
            set { this[nameof(LastSettingsFolder)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastExecutableFolder
        {
            get { return (string)this[nameof(LastExecutableFolder)]; }
            set { this[nameof(LastExecutableFolder)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastMsiFolder
        {
            get { return (string)this[nameof(LastMsiFolder)]; }
            set { this[nameof(LastMsiFolder)] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string LastIconFolder
        {
            get { return (string)this[nameof(LastIconFolder)]; }
            set { this[nameof(LastIconFolder)] = value; }
        }
    }
}
