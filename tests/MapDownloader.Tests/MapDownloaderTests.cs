/*
 * Integration tests for the map downloader. A shared class fixture serves a temp folder of maps
 * and zip packs over a local FTP server, points a temp Mono registry at a fake game install, and
 * runs FrmMain with a message loop on its own STA thread. Tests touch the form only through Invoke
 * on that thread: they list maps through FtpManager, tick entries, click download, then poll until
 * the download button is enabled again. xUnit shares one fixture and form across the class, so
 * installed files and list contents carry over between tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Belsanix.MapDownloader {
    /// <summary>
    /// Serves a temp map folder with Debian's pyftpdlib, registers a game install in a temp Mono
    /// registry and shows FrmMain on a thread of its own, joined to FtpManager as Program.Main does.
    /// </summary>
    public class ServerFixture : IDisposable {
        /// <summary>
        /// Random folder under temp that holds maps, game install and registry; Dispose removes it
        /// recursively.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        public string Maps { get { return Path.Combine(Root, "maps"); } }
        public string Data { get { return Path.Combine(Root, "game", "data"); } }
        readonly Process _server;

        public ServerFixture() {
            Directory.CreateDirectory(Maps);
            Directory.CreateDirectory(Data);
            // Sizes feed the listed size text: 52429 bytes / 1048576 shows as 0.05 MB and 10486
            // bytes as 0.01 MB.
            File.WriteAllBytes(Path.Combine(Maps, "C&C_Field.mix"), new byte[52429]);
            File.WriteAllBytes(Path.Combine(Maps, "Plain.mix"), new byte[10486]);
            File.WriteAllText(Path.Combine(Maps, "notes.txt"), "not a map");
            Zip("Pack.zip", "C&C_Canyon.mix", "C&C_Walls.mix", "readme.txt");
            // "../Outside.mix" resolves from the data folder into the game folder, and the rooted
            // name points into Root; only Good.mix belongs inside the data folder.
            Zip("Evil.zip", "../Outside.mix", Path.Combine(Root, "Rooted.mix"), "Good.mix");

            // Mono's file-backed registry keeps each key as a directory with a values.xml.
            // InstallPath names game.exe, so the expected data folder is its directory plus
            // "data".
            string key = Path.Combine(Root, "registry", "LocalMachine", "software", "westwood", "renegade");
            Directory.CreateDirectory(key);
            File.WriteAllText(Path.Combine(key, "values.xml"), "<values><value name=\"InstallPath\" type=\"string\">"
                + Path.Combine(Root, "game", "game.exe") + "</value></values>");
            // Process-wide, and it must be set before anything reads the registry.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));

            // Binding to port 0 lets the OS choose a free port; the listener is stopped so
            // pyftpdlib can bind to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -d {1}", port, Maps)) { UseShellExecute = false, RedirectStandardError = true });
            // Reading stderr asynchronously keeps the server from blocking on a full pipe.
            _server.BeginErrorReadLine();
            // Retries every 100 ms until a connection succeeds, and rethrows after about 100
            // failures, roughly ten seconds.
            for (int i = 0; ; i++) {
                try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { if (i > 100) throw; Thread.Sleep(100); }
            }
            // Written before the form is built, so the form and FtpManager see this server's URL.
            Properties.Settings.Default["URL"] = string.Format("ftp://127.0.0.1:{0}/", port);

            // The constructor waits on this so FrmMain.Instance is set before MapDownloaderTests
            // reads it in its field initializer.
            var shown = new ManualResetEvent(false);
            var ui = new Thread(() => {
                FrmMain.Instance = new FrmMain();
                FrmMain.Instance.Show();
                shown.Set();
                // Application.Run with no form keeps a message loop alive so Invoke and
                // BeginInvoke work; IsBackground lets the process exit without stopping it.
                Application.Run();
            });
            ui.IsBackground = true;
            // WinForms controls and the folder dialog need an STA thread.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            shown.WaitOne();
        }

        /// <summary>
        /// Each entry holds 3000 zero bytes.
        /// </summary>
        void Zip(string name, params string[] entries) {
            // ZipArchive keeps each name as given, so a rooted or ".." name reaches FtpManager.
            using (var zip = new ZipArchive(File.Create(Path.Combine(Maps, name)), ZipArchiveMode.Create)) {
                foreach (var entry in entries)
                    using (var stream = zip.CreateEntry(entry).Open())
                        stream.Write(new byte[3000], 0, 3000);
            }
        }

        public void Dispose() {
            _server.Kill();
            Directory.Delete(Root, true);
        }
    }

    public class MapDownloaderTests : IClassFixture<ServerFixture> {
        readonly ServerFixture _fixture;
        readonly FrmMain _form = FrmMain.Instance;

        public MapDownloaderTests(ServerFixture fixture) {
            _fixture = fixture;
        }

        /// <summary>
        /// Runs the call on the UI thread and blocks until it returns; Invoke yields object, hence
        /// the cast.
        /// </summary>
        T OnForm<T>(Func<T> call) {
            return (T)_form.Invoke(call);
        }

        Map[] ListMaps() {
            return OnForm(() => {
                FtpManager.Instance.DownloadList();
                return _form.GetMapList().Items.Cast<Map>().ToArray();
            });
        }

        /// <summary>
        /// Checks the listed maps with these file names and clicks "Download Selected", then waits
        /// until the controls are enabled again.
        /// </summary>
        void Download(params string[] files) {
            // OnForm needs a result type, so the lambda returns a dummy 0.
            OnForm(() => {
                var list = _form.GetMapList();
                for (int i = 0; i < list.Items.Count; i++)
                    list.SetItemChecked(i, files.Contains(((Map)list.Items[i]).FileName));
                ((Button)_form.Controls["BtnDownload"]).PerformClick();
                return 0;
            });
            // Up to 300 polls at 100 ms, about 30 seconds. The loop depends on the click having
            // disabled the button.
            for (int i = 0; !OnForm(() => _form.Controls["BtnDownload"].Enabled); i++) {
                Assert.True(i < 300, "the download did not finish");
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void ListShowsEachMapOnceWithoutPrefixOrExtension() {
            // Listing twice checks that a reload replaces entries instead of adding duplicates.
            ListMaps();
            var maps = ListMaps();
            // notes.txt is not listed, the "C&C_" prefix and extension are dropped, and zip packs
            // appear as one entry each.
            Assert.Equal(new[] { "Evil", "Field", "Pack", "Plain" }, maps.Select(m => m.DisplayName).OrderBy(n => n));
            Assert.Contains("Field (0.05 MB)", maps.Select(m => m.ToString()));
            Assert.Contains("Plain (0.01 MB)", maps.Select(m => m.ToString()));
        }

        [Fact]
        public void DownloadInstallsMixAndPackEntriesAndTakesThemOffTheList() {
            // A stale copy checks that the download overwrites it: the length must become 10486.
            File.WriteAllText(Path.Combine(_fixture.Data, "Plain.mix"), "older copy");
            ListMaps();
            Download("Plain.mix", "Pack.zip");

            Assert.Equal(10486, new FileInfo(Path.Combine(_fixture.Data, "Plain.mix")).Length);
            Assert.True(File.Exists(Path.Combine(_fixture.Data, "C&C_Canyon.mix")));
            Assert.True(File.Exists(Path.Combine(_fixture.Data, "C&C_Walls.mix")));
            Assert.False(File.Exists(Path.Combine(_fixture.Data, "readme.txt")));
            // Three counts Plain.mix plus the two .mix entries from Pack.zip; readme.txt is
            // neither installed nor counted.
            Assert.Equal("Downloaded and installed 3 maps!", OnForm(() => _form.Controls["LblStatus"].Text));
            Assert.Equal(new[] { "Evil", "Field" }, OnForm(() => _form.GetMapList().Items.Cast<Map>().Select(m => m.DisplayName).OrderBy(n => n).ToArray()));

            // A map gone from the server since the listing shows the failure and stays listed.
            File.WriteAllBytes(Path.Combine(_fixture.Maps, "Gone.mix"), new byte[10]);
            // Gone is listed while present on the server and deleted before the download is
            // attempted.
            ListMaps();
            File.Delete(Path.Combine(_fixture.Maps, "Gone.mix"));
            Download("Gone.mix");
            Assert.StartsWith("Download failed: ", OnForm(() => _form.Controls["LblStatus"].Text));
            Assert.Contains("Gone", OnForm(() => _form.GetMapList().Items.Cast<Map>().Select(m => m.DisplayName).ToArray()));
        }

        [Fact]
        public void DataDirectoryIsInstallPathFolderPlusData() {
            Config.Load();
            Assert.Equal(_fixture.Data, Config.InstallDirectory);
            Assert.Equal(_fixture.Data, OnForm(() => _form.Controls["TxtDataDir"].Text));

            // Cancelling the "..." dialog keeps the directory.
            var click = _form.BeginInvoke(new Action(() => ((Button)_form.Controls["BtnBrowse"]).PerformClick()));
            Form dialog;
            // Polls OpenForms for any form other than the main one, which is the dialog.
            for (int i = 0; (dialog = OnForm(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != _form))) == null; i++) {
                Assert.True(i < 100, "the folder dialog did not open");
                Thread.Sleep(100);
            }
            // Closing on the UI thread ends the modal loop; EndInvoke then waits for the click
            // handler to return.
            _form.Invoke(new Action(dialog.Close));
            _form.EndInvoke(click);
            Assert.Equal(_fixture.Data, Config.InstallDirectory);
            Assert.Equal(_fixture.Data, OnForm(() => _form.Controls["TxtDataDir"].Text));
        }

        [Fact]
        public void PackEntriesOutsideTheDataDirectoryAreNotWritten() {
            ListMaps();
            Download("Evil.zip");

            // Where "../Outside.mix" would land if resolved from the data folder.
            Assert.False(File.Exists(Path.Combine(_fixture.Root, "game", "Outside.mix")));
            Assert.False(File.Exists(Path.Combine(_fixture.Root, "Rooted.mix")));
            Assert.True(File.Exists(Path.Combine(_fixture.Data, "Good.mix")));
        }
    }
}
