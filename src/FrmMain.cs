using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading;

namespace Belsanix.MapDownloader {
    /// <summary>
    /// Main form of the Map Downloader application.
    /// </summary>
    public partial class FrmMain: Form {
        /// <summary>
        /// Program.Main sets this before the map list is fetched. FtpManager reaches every control
        /// through it.
        /// </summary>
        public static FrmMain Instance;

        /// <summary>
        /// Label display the status of the application.
        /// </summary>
        public string Status {
            set {
                // This always goes through Invoke because DownloadAll sets the status from a
                // thread-pool thread.
                LblStatus.Invoke(new Action(() => LblStatus.Text = value));
            }
        }

        /// <summary>
        /// Initialize the form.
        /// </summary>
        public FrmMain() {
            InitializeComponent();
        }

        /// <summary>
        /// This method is called when the form is loaded.
        /// </summary>
        private void FrmMain_Load(object sender, EventArgs e) {
            TxtDataDir.Text = Config.InstallDirectory;
            // The Browse handler is attached here rather than in the designer.
            BtnBrowse.Click += (s, evt) => {
                FolderBrowserDialog browser = new FolderBrowserDialog();
                browser.RootFolder = Environment.SpecialFolder.MyComputer;
                if (browser.ShowDialog() != DialogResult.OK)
                    return;
                TxtDataDir.Text = browser.SelectedPath;
                Config.InstallDirectory = browser.SelectedPath;
            };
        }

        /// <summary>
        /// Hard-terminate our process on form close.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            // Application.Run has no main form, so only an explicit exit ends the process. This
            // also stops any download still running on the pool.
            Environment.Exit(0);
        }

        private void LblDataDir_Click(object sender, EventArgs e) {

        }

        private void LstMaps_SelectedIndexChanged(object sender, EventArgs e) {

        }

        /// <summary>
        /// Get current list of downloadable maps
        /// </summary>
        /// <returns>CheckedListBox containing maps</returns>
        public CheckedListBox GetMapList() {
            // This returns the live control. Callers on other threads must change its items
            // through Invoke.
            return LstMaps;
        }

        /// <summary>
        /// Set the current downloaded file's progress bar.
        /// </summary>
        /// <param name="value">Integer from 0-100</param>
        public void SetFileBar(int value) {
            // The value must stay within the bar's range of 0 to 100, or ProgressBar throws.
            if (ProgCurrent.InvokeRequired)
                ProgCurrent.Invoke(new ThreadStart(() => ProgCurrent.Value = value));
            else
                ProgCurrent.Value = value;
        }

        /// <summary>
        /// Set the total/cumulative progress bar percentage,
        /// which sums the current progress of all files.
        /// </summary>
        /// <param name="value">Integer from 0-100</param>
        public void SetTotalBar(int value) {
            if (ProgTotal.InvokeRequired)
                ProgTotal.Invoke(new ThreadStart(() => ProgTotal.Value = value));
            else
                ProgTotal.Value = value;
        }

        /// <summary>
        /// Determine if we can download new files.
        /// </summary>
        /// <param name="enabled">Can we download?</param>
        public void Downloadable(bool enabled) {
            if (BtnDownload.InvokeRequired)
                BtnDownload.Invoke(new ThreadStart(() => BtnDownload.Enabled = true));
            else
                BtnDownload.Enabled = enabled;

            // These two always go through Invoke, which also works when called from the UI thread.
            BtnBrowse.Invoke(new Action(() => BtnBrowse.Enabled = enabled));
            LstMaps.Invoke(new Action(() => LstMaps.Enabled = enabled));
        }

        /// <summary>
        /// Download button is clicked.
        /// </summary>
        private void btnDownload_Click(object sender, EventArgs e) {
            List<Map> toDownload = new List<Map>();
            // Every item in the list was added as a Map, so the cast holds. The selection is
            // collected here, in list order, before the worker starts.
            for (int i = 0; i < LstMaps.Items.Count; i++) {
                if (LstMaps.GetItemChecked(i))
                    toDownload.Add((Map)LstMaps.Items[i]);
            }

            // Start downloading on another thread so we don't lockup the application.
            Downloadable(false);
            // The buttons are disabled before queuing the work, so a second click cannot start a
            // parallel run.
            ThreadPool.QueueUserWorkItem(new WaitCallback((object x) => {
                // An exception left on a pool thread would end the process. A failed run is shown
                // instead, and the maps not yet installed stay listed.
                try {
                    FtpManager.Instance.DownloadAll(toDownload);
                } catch (Exception ex) {
                    Status = string.Format("Download failed: {0}", ex.Message);
                    Downloadable(true);
                }
            }));
        }
    }
}
