namespace ZalviVia
{
    partial class SignageForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignageForm));
            this.NextPlayCheckTimer = new System.Windows.Forms.Timer(this.components);
            this.ShutDownTimer = new System.Windows.Forms.Timer(this.components);
            this.QrScanTimer = new System.Windows.Forms.Timer(this.components);
            this.txtQr = new System.Windows.Forms.TextBox();
            this.DownloadProgressBar = new Telerik.WinControls.UI.RadProgressBar();
            this.DownLoadPanel = new Telerik.WinControls.UI.RadPanel();
            this.DownloadCompletedCountLabel = new Telerik.WinControls.UI.RadLabel();
            this.DownloadTitleLabel = new Telerik.WinControls.UI.RadLabel();
            this.axWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadProgressBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownLoadPanel)).BeginInit();
            this.DownLoadPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadCompletedCountLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadTitleLabel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).BeginInit();
            this.SuspendLayout();
            // 
            // NextPlayCheckTimer
            // 
            this.NextPlayCheckTimer.Enabled = true;
            this.NextPlayCheckTimer.Interval = 1000;
            this.NextPlayCheckTimer.Tick += new System.EventHandler(this.NextPlayCheckTimer_Tick);
            // 
            // ShutDownTimer
            // 
            this.ShutDownTimer.Enabled = true;
            this.ShutDownTimer.Interval = 6000;
            this.ShutDownTimer.Tick += new System.EventHandler(this.ShutDownTimer_Tick);
            // 
            // QrScanTimer
            // 
            this.QrScanTimer.Interval = 5000;
            this.QrScanTimer.Tick += new System.EventHandler(this.QrScanTimer_Tick);
            // 
            // txtQr
            // 
            this.txtQr.Location = new System.Drawing.Point(778, 417);
            this.txtQr.Name = "txtQr";
            this.txtQr.Size = new System.Drawing.Size(10, 21);
            this.txtQr.TabIndex = 1;
            this.txtQr.Visible = false;
            // 
            // DownloadProgressBar
            // 
            this.DownloadProgressBar.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DownloadProgressBar.Location = new System.Drawing.Point(153, 204);
            this.DownloadProgressBar.Name = "DownloadProgressBar";
            this.DownloadProgressBar.ShowProgressIndicators = true;
            this.DownloadProgressBar.Size = new System.Drawing.Size(509, 43);
            this.DownloadProgressBar.TabIndex = 2;
            this.DownloadProgressBar.Text = "0 %";
            ((Telerik.WinControls.UI.RadProgressBarElement)(this.DownloadProgressBar.GetChildAt(0))).Value1 = 0;
            ((Telerik.WinControls.UI.RadProgressBarElement)(this.DownloadProgressBar.GetChildAt(0))).ShowProgressIndicators = true;
            ((Telerik.WinControls.UI.RadProgressBarElement)(this.DownloadProgressBar.GetChildAt(0))).Text = "0 %";
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BorderColor = System.Drawing.Color.White;
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BorderColor2 = System.Drawing.Color.White;
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BorderColor3 = System.Drawing.Color.White;
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BorderColor4 = System.Drawing.Color.White;
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(22)))), ((int)(((byte)(180)))), ((int)(((byte)(175)))));
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BackColor3 = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(160)))), ((int)(((byte)(155)))));
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BackColor4 = System.Drawing.Color.FromArgb(((int)(((byte)(2)))), ((int)(((byte)(160)))), ((int)(((byte)(155)))));
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(190)))), ((int)(((byte)(185)))));
            ((Telerik.WinControls.UI.UpperProgressIndicatorElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(1))).Visibility = Telerik.WinControls.ElementVisibility.Collapsed;
            ((Telerik.WinControls.UI.SeparatorsElement)(this.DownloadProgressBar.GetChildAt(0).GetChildAt(2))).BackColor = System.Drawing.Color.Black;
            // 
            // DownLoadPanel
            // 
            this.DownLoadPanel.BackColor = System.Drawing.Color.White;
            this.DownLoadPanel.Controls.Add(this.DownloadCompletedCountLabel);
            this.DownLoadPanel.Controls.Add(this.DownloadTitleLabel);
            this.DownLoadPanel.Controls.Add(this.DownloadProgressBar);
            this.DownLoadPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DownLoadPanel.Location = new System.Drawing.Point(0, 0);
            this.DownLoadPanel.Name = "DownLoadPanel";
            this.DownLoadPanel.Size = new System.Drawing.Size(800, 450);
            this.DownLoadPanel.TabIndex = 4;
            this.DownLoadPanel.Visible = false;
            // 
            // DownloadCompletedCountLabel
            // 
            this.DownloadCompletedCountLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DownloadCompletedCountLabel.Location = new System.Drawing.Point(153, 180);
            this.DownloadCompletedCountLabel.Name = "DownloadCompletedCountLabel";
            this.DownloadCompletedCountLabel.Size = new System.Drawing.Size(133, 18);
            this.DownloadCompletedCountLabel.TabIndex = 4;
            this.DownloadCompletedCountLabel.Text = "다운로드 완료 : 0 (전체 : )";
            // 
            // DownloadTitleLabel
            // 
            this.DownloadTitleLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.DownloadTitleLabel.Location = new System.Drawing.Point(360, 125);
            this.DownloadTitleLabel.Name = "DownloadTitleLabel";
            this.DownloadTitleLabel.Size = new System.Drawing.Size(92, 18);
            this.DownloadTitleLabel.TabIndex = 1;
            this.DownloadTitleLabel.Text = "다운로드 진행 중";
            // 
            // axWindowsMediaPlayer1
            // 
            this.axWindowsMediaPlayer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWindowsMediaPlayer1.Enabled = true;
            this.axWindowsMediaPlayer1.Location = new System.Drawing.Point(0, 0);
            this.axWindowsMediaPlayer1.Name = "axWindowsMediaPlayer1";
            this.axWindowsMediaPlayer1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWindowsMediaPlayer1.OcxState")));
            this.axWindowsMediaPlayer1.Size = new System.Drawing.Size(800, 450);
            this.axWindowsMediaPlayer1.TabIndex = 0;
            this.axWindowsMediaPlayer1.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.WindowsMediaPlayer_PlayStateChange);
            this.axWindowsMediaPlayer1.ClickEvent += new AxWMPLib._WMPOCXEvents_ClickEventHandler(this.axWindowsMediaPlayer1_ClickEvent);
            // 
            // SignageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.DownLoadPanel);
            this.Controls.Add(this.txtQr);
            this.Controls.Add(this.axWindowsMediaPlayer1);
            this.ForeColor = System.Drawing.SystemColors.Control;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "SignageForm";
            this.Text = "디지털 사이니지";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SignageForm_FormClosed);
            this.Load += new System.EventHandler(this.SignageForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.DownloadProgressBar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownLoadPanel)).EndInit();
            this.DownLoadPanel.ResumeLayout(false);
            this.DownLoadPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadCompletedCountLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.DownloadTitleLabel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axWindowsMediaPlayer1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Timer NextPlayCheckTimer;
        private System.Windows.Forms.Timer ShutDownTimer;
        private AxWMPLib.AxWindowsMediaPlayer axWindowsMediaPlayer1;
        private System.Windows.Forms.Timer QrScanTimer;
        private System.Windows.Forms.TextBox txtQr;
        private Telerik.WinControls.UI.RadProgressBar DownloadProgressBar;
        private Telerik.WinControls.UI.RadPanel DownLoadPanel;
        private Telerik.WinControls.UI.RadLabel DownloadCompletedCountLabel;
        private Telerik.WinControls.UI.RadLabel DownloadTitleLabel;
    }
}
