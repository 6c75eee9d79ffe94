namespace Belsanix.MapDownloader {
    /// <summary>
    /// An audio and/or visual addition to Westwood's Renegade.
    /// </summary>
    public struct Map {
        #region Local Variables
        /// <summary>
        /// Being a struct, two Maps with the same name, file and size compare equal, so a copy can
        /// find and remove the matching entry in the map list.
        /// </summary>
        private string _name, _file;
        private long _size;
        #endregion

        #region Accessors
        /// <summary> The name as it should be displayed in all UIs. </summary>
        public string DisplayName { get { return _name; } set { _name = value; } }
        /// <summary> Name as it appears on the FTP server, including extensions. </summary>
        public string FileName { get { return _file; } set { _file = value; } }
        /// <summary> Size of the file on the FTP server in bytes. </summary>
        public long FileSize { get { return _size; } set { _size = value; } }
        #endregion

        /// <summary>
        /// Create a new map.
        /// </summary>
        public Map(string display_name, string file_name, long size) {
            _name = display_name;
            _file = file_name;
            _size = size;
        }

        /// <summary>
        /// Return the name against the file size.
        /// </summary>
        /// <returns>String in the form "NAME (SIZE MB)"</returns>
        public override string ToString() {
            // The map list shows this text. Example: 5,242,880 bytes gives "5.00 MB".
            return string.Format("{0} ({1:0.00} MB)", _name, _size / 1024.0 / 1024.0);
        }
    }
}
