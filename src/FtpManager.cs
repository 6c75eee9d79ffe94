/*
 * Reads the FTP server's directory listing into Map entries shown in the main form's checked list,
 * then downloads chosen maps to temp files and installs them into the configured install
 * directory. A .mix file is moved into place as is; a .zip is opened with SharpZipLib and each
 * .mix entry inside it is extracted. All progress, status and list changes go through
 * FrmMain.Instance, so that form must exist before either method runs. Every destination path
 * passes through ResolveInstallPath, which refuses names that would land outside the install
 * directory.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ICSharpCode.SharpZipLib.Zip;

namespace Belsanix.MapDownloader {
    /// <summary>
    /// Manage FTP connections to the map server.
    /// </summary>
    class FtpManager {
        /// <summary>
        /// URL to the FTP server
        /// </summary>
        public static string URL { get { return Properties.Settings.Default.URL; } }

        /// <summary>
        /// List of maps retrieved from the FTP server by DownloadList().
        /// </summary>
        private List<Map> _maps = new List<Map>();
        /// <summary>
        /// Shared instance used by Program for the listing and by the form's download button for
        /// the transfer.
        /// </summary>
        public static FtpManager Instance = new FtpManager();

        /// <summary>
        /// Download the file and file size list
        /// and add it to our collection.
        /// </summary>
        public void DownloadList() {
            // Locking _maps keeps a second listing from clearing the collections while another is
            // still filling them.
            lock (_maps) {
                var maps = FrmMain.Instance.GetMapList();
                maps.Items.Clear();
                _maps.Clear();

                // Group 1 captures the fifth whitespace-separated field, a digit run taken as the
                // size in bytes; group 2 captures the last field, a file name ending in .zip or
                // .mix. Lines with other layouts do not match and are skipped.
                Regex re = new Regex(@"\S+\s+\d+\s+\S+\s+\S+\s+(\d+)\s+\S+\s+\d+\s+\S+\s+(\S+(.zip|.mix))");

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(URL);
                request.Method = WebRequestMethods.Ftp.ListDirectoryDetails;
                StreamReader responseReader = new StreamReader(request.GetResponse().GetResponseStream());

                string line;
                while ((line = responseReader.ReadLine()) != null) {
                    if (!re.IsMatch(line))
                        continue;

                    var m = re.Match(line);
                    var file = m.Groups[2].Value;
                    var size = long.Parse(m.Groups[1].Value);
                    // Drops an optional "C&C_" prefix and the extension, so "C&C_Field.mix" is
                    // displayed as "Field".
                    var name = Regex.Match(file, @"(?:C&C_)?(.*)(.zip|.mix)$").Groups[1].Value;

                    Map map = new Map(name, file, size);
                    _maps.Add(map);
                    maps.Items.Add(map);
                }
                responseReader.Close();
            }
        }

        /// <summary>
        /// Download all maps
        /// </summary>
        /// <param name="maps">Maps to download</param>
        /// <exception cref="System.Net.WebException">Occurs when there's a problem with FTP</exception>
        public void DownloadAll(List<Map> maps) {
            // Counts installed .mix files: one per direct .mix download and one per .mix extracted
            // from an archive, so one zip can add several.
            int filesComplete = 0;

            // Get total of all file sizes
            long totalSize = 0;
            // Bytes received across all maps, set against totalSize for the overall bar; per-file
            // bytes are kept separately in total.
            long downloaded = 0;
            foreach (var map in maps)
                totalSize += map.FileSize;

            // Reset bars
            FrmMain.Instance.SetTotalBar(0);
            FrmMain.Instance.SetFileBar(0);

            // Byte array for files to skip dynamic alloc
            byte[] bytes = new byte[10240];

            foreach (var map in maps) {
                // This method runs on a pool thread; the Status setter marshals the text onto the
                // label's thread.
                FrmMain.Instance.Status = string.Format("Downloading {0}...", map.FileName);

                var request = (FtpWebRequest)WebRequest.Create(URL + map.FileName);
                request.Method = WebRequestMethods.Ftp.DownloadFile;
                var stream = request.GetResponse().GetResponseStream();

                int length = 0;
                long total = 0;
                // Each map is first written to its own temp file, so nothing reaches the install
                // directory until the download has finished.
                string tempFile = Path.GetTempFileName();

                var output = new FileStream(tempFile, FileMode.Create);
                while (stream.CanRead && (length = stream.Read(bytes, 0, bytes.Length)) > 0) {
                    total += length;
                    downloaded += length;
                    output.Write(bytes, 0, length);

                    // calculate progress bar
                    if (length > 0) {
                        // Both bars are percentages; for example 512000 of 1024000 bytes gives 50.
                        FrmMain.Instance.SetFileBar((int)(((double)total / map.FileSize) * 100d));
                        FrmMain.Instance.SetTotalBar((int)(((double)downloaded / totalSize) * 100d));
                    }
                }

                output.Flush();
                output.Close();
                stream.Close();

                // determine if this is a map or map pack
                if (map.FileName.EndsWith(".mix", true, null)) {
                    // A null destination means the name would leave the install directory, so the
                    // temp file is deleted and the map is skipped.
                    string destination = ResolveInstallPath(map.FileName);
                    if (destination == null) {
                        File.Delete(tempFile);
                        continue;
                    }
                    filesComplete++;
                    if (File.Exists(destination))
                        File.Delete(destination);
                    File.Move(tempFile, destination);

                    var list_items = FrmMain.Instance.GetMapList();
                    // The list belongs to the UI thread, so removing the installed map must go
                    // through Invoke.
                    list_items.Invoke(new Action(() => {
                        list_items.Items.Remove(map);
                    }));

                    continue;
                }

                // write zip file to disk
                var zip = new ZipFile(new FileStream(tempFile, FileMode.Open));
                try {
                    foreach (var file in zip) {
                        // zipped file is a MIX, write it to disk
                        if (file.ToString().EndsWith(".mix", true, null)) {
                            // The entry name comes from the archive, so it gets the same
                            // containment check as a downloaded file name.
                            var target = ResolveInstallPath(file.ToString());
                            if (target == null)
                                continue;

                            var entry = zip.GetEntry(file.ToString());
                            if (entry.IsDirectory) {
                                Directory.CreateDirectory(target);
                                continue;
                            }

                            var output_stream = new FileStream(target, FileMode.Create);
                            FrmMain.Instance.Status = string.Format("Extracting {0}...", file);

                            var unzip = zip.GetInputStream(entry);

                            length = 0;
                            while (unzip.CanRead && (length = unzip.Read(bytes, 0, bytes.Length)) > 0) {
                                output_stream.Write(bytes, 0, length);
                            }

                            Console.WriteLine("Loop Exited");

                            output_stream.Flush();
                            output_stream.Close();
                            unzip.Close();

                            // Each extracted .mix counts once and removes the map from the list,
                            // even when other entries of the same zip fail later.
                            filesComplete++;

                            var list_items = FrmMain.Instance.GetMapList();
                            list_items.Invoke(new Action(() => {
                                list_items.Items.Remove(map);
                            }));
                        }
                    }

                } catch (Exception x) {
                    // An exception during extraction ends this archive only; it is written to the
                    // console and the loop goes on to the next map.
                    Console.WriteLine(x);
                }

                // Closing the zip releases its handle on the temp file, which is then deleted.
                zip.Close();
                File.Delete(tempFile);
            }

            FrmMain.Instance.Status = string.Format("Downloaded and installed {0} maps!", filesComplete);
            FrmMain.Instance.Downloadable(true);
        }

        /// <summary>
        /// Combine a file name with the install directory, returning null
        /// if the result would lie outside of the install directory.
        /// </summary>
        private static string ResolveInstallPath(string name) {
            // A null or empty install directory falls back to the current working directory.
            string baseDir = Config.InstallDirectory ?? string.Empty;
            string root = Path.GetFullPath(baseDir.Length == 0 ? "." : baseDir);
            // The trailing separator stops a sibling such as "C:\Games\data2" from passing a
            // prefix test for "C:\Games\data".
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments; with "C:\Games\data" and "..\x.mix" the result
            // is "C:\Games\x.mix", which lacks the root prefix and yields null.
            string full = Path.GetFullPath(Path.Combine(baseDir, name));
            if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase))
                return null;
            return full;
        }
    }
}
