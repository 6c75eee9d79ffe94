using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Belsanix.MapDownloader {
    /// <summary>
    /// Class used to manage the application's configuration.
    /// </summary>
    class Config {
        #region Local Variables
        /// <summary>
        /// Stays null until the static constructor runs Load.
        /// </summary>
        private string _install_dir = null;
        #endregion

        /// <summary>
        /// Static singleton instance for application use.
        /// </summary>
        public static Config Instance;

        /// <summary>
        /// Data directory of the Renegade installation, read from
        /// the registry or set by the user.
        /// </summary>
        public static string InstallDirectory {
            get { return Instance._install_dir; }
            set { Instance._install_dir = value; }
        }

        /// <summary>
        /// Initialize static values.
        /// </summary>
        static Config() {
            // Instance must exist before Load runs, because Load writes through Instance.
            Instance = new Config();
            Load();
        }

        /// <summary>
        /// Load the install directory from the registry, or fall back to C:\.
        /// </summary>
        public static void Load() {
            var reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Westwood\Renegade");
            if (reg == null) {
                MessageBox.Show("Renegade installation not found, C:\\ will be used as the default install directory");
                Instance._install_dir = @"C:\";
                return;
            }
            // InstallPath is treated as a file path: its parent folder plus "data" is used, so
            // "D:\Games\Renegade\game.exe" gives "D:\Games\Renegade\data".
            Instance._install_dir = Path.Combine(Path.GetDirectoryName(reg.GetValue("InstallPath").ToString()), "data");
            reg.Close();
        }
    }
}
