using System;
using System.Windows.Forms;

namespace Belsanix.MapDownloader {
    static class Program {
        /// <summary>
        /// Main entry point of the Map Downloader application.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FrmMain.Instance = new FrmMain();
            FrmMain.Instance.Show();
            // This runs on the UI thread before the message loop starts, so the window stays
            // unresponsive until the listing completes. A failed listing is shown in the status.
            try {
                FtpManager.Instance.DownloadList();
            } catch (Exception x) {
                FrmMain.Instance.Status = string.Format("Map list failed: {0}", x.Message);
            }
            // No main form is passed here, so closing the window does not end this loop. OnClosed
            // ends the process instead.
            Application.Run();
        }
    }
}
