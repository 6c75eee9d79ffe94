namespace Belsanix.MapDownloader {
    partial class FrmMain {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.LstMaps = new System.Windows.Forms.CheckedListBox();
            this.TxtDataDir = new System.Windows.Forms.TextBox();
            this.LblDataDir = new System.Windows.Forms.Label();
            this.BtnBrowse = new System.Windows.Forms.Button();
            this.ProgTotal = new System.Windows.Forms.ProgressBar();
            this.ProgCurrent = new System.Windows.Forms.ProgressBar();
            this.BtnDownload = new System.Windows.Forms.Button();
            this.LblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // LstMaps
            // 
            this.LstMaps.FormattingEnabled = true;
            this.LstMaps.Location = new System.Drawing.Point(12, 12);
            this.LstMaps.Name = "LstMaps";
            this.LstMaps.Size = new System.Drawing.Size(233, 529);
            this.LstMaps.TabIndex = 0;
            this.LstMaps.SelectedIndexChanged += new System.EventHandler(this.LstMaps_SelectedIndexChanged);
            // 
            // TxtDataDir
            // 
            this.TxtDataDir.Location = new System.Drawing.Point(267, 36);
            this.TxtDataDir.Name = "TxtDataDir";
            this.TxtDataDir.ReadOnly = true;
            this.TxtDataDir.Size = new System.Drawing.Size(436, 20);
            this.TxtDataDir.TabIndex = 1;
            // 
            // LblDataDir
            // 
            this.LblDataDir.AutoSize = true;
            this.LblDataDir.Location = new System.Drawing.Point(264, 20);
            this.LblDataDir.Name = "LblDataDir";
            this.LblDataDir.Size = new System.Drawing.Size(127, 13);
            this.LblDataDir.TabIndex = 2;
            this.LblDataDir.Text = "Renegade data directory:";
            this.LblDataDir.Click += new System.EventHandler(this.LblDataDir_Click);
            // 
            // BtnBrowse
            // 
            this.BtnBrowse.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BtnBrowse.Location = new System.Drawing.Point(709, 36);
            this.BtnBrowse.Name = "BtnBrowse";
            this.BtnBrowse.Size = new System.Drawing.Size(59, 20);
            this.BtnBrowse.TabIndex = 3;
            this.BtnBrowse.Text = "...";
            this.BtnBrowse.UseVisualStyleBackColor = true;
            // 
            // ProgTotal
            // 
            this.ProgTotal.Location = new System.Drawing.Point(271, 84);
            this.ProgTotal.Name = "ProgTotal";
            this.ProgTotal.Size = new System.Drawing.Size(431, 27);
            this.ProgTotal.TabIndex = 4;
            // 
            // ProgCurrent
            // 
            this.ProgCurrent.Location = new System.Drawing.Point(271, 117);
            this.ProgCurrent.Name = "ProgCurrent";
            this.ProgCurrent.Size = new System.Drawing.Size(431, 16);
            this.ProgCurrent.TabIndex = 5;
            // 
            // BtnDownload
            // 
            this.BtnDownload.Location = new System.Drawing.Point(265, 506);
            this.BtnDownload.Name = "BtnDownload";
            this.BtnDownload.Size = new System.Drawing.Size(134, 34);
            this.BtnDownload.TabIndex = 6;
            this.BtnDownload.Text = "Download Selected";
            this.BtnDownload.UseVisualStyleBackColor = true;
            this.BtnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // LblStatus
            // 
            this.LblStatus.AutoSize = true;
            this.LblStatus.Location = new System.Drawing.Point(294, 147);
            this.LblStatus.Name = "LblStatus";
            this.LblStatus.Size = new System.Drawing.Size(0, 13);
            this.LblStatus.TabIndex = 7;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 573);
            this.Controls.Add(this.LblStatus);
            this.Controls.Add(this.BtnDownload);
            this.Controls.Add(this.ProgCurrent);
            this.Controls.Add(this.ProgTotal);
            this.Controls.Add(this.BtnBrowse);
            this.Controls.Add(this.LblDataDir);
            this.Controls.Add(this.TxtDataDir);
            this.Controls.Add(this.LstMaps);
            this.MaximumSize = new System.Drawing.Size(800, 600);
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "FrmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Renegade Map Downloader";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.CheckedListBox LstMaps;
        private System.Windows.Forms.TextBox TxtDataDir;
        private System.Windows.Forms.Label LblDataDir;
        private System.Windows.Forms.Button BtnBrowse;
        private System.Windows.Forms.ProgressBar ProgTotal;
        private System.Windows.Forms.ProgressBar ProgCurrent;
        private System.Windows.Forms.Button BtnDownload;
        private System.Windows.Forms.Label LblStatus;
    }
}
