/*
 * Exposes a user-scoped OLE DB connection string setting through one shared settings instance, so
 * callers read or replace Default.ConnectionString instead of building the connection text
 * themselves. Until a user value is stored, the getter returns the default carried by the
 * attribute on the property.
 */
using System.Configuration;
using System.Data.OleDb;

namespace IxneVio
{
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed class database : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized, and every caller shares this one object through Default.
        /// </summary>
        private static database defaultInstance = ((database)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new database())));

        public static database Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=C:\\VELMETRA_AI\\Parametrage\\VELMETRA_Data" +
            "Base.accdb;Jet OLEDB:Database Password=<password>")]
        public string ConnectionString
        {
            get
            {
                return ((string)(this["ConnectionString"]));
            }
            set
            {
                this["ConnectionString"] = value;
            }
        }
    }
}
