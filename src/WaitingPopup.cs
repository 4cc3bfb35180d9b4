/*
 * Shows a borderless, topmost waiting box while the internet check is retried. When shown with
 * Program.IsInterNet false, it animates the indicator and calls Program.IsInternetConnected once a
 * second for up to 120 tries, writing each result back to the shared flag. It then closes itself
 * so that the Application.Run call in Main returns.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace ZalviVia
{
    public class WaitingPopup : Form
    {
        #region 컴포넌트
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private RadWaitingBar radWaitingBar1;
        private DotsRingWaitingBarIndicatorElement dotsRingWaitingBarIndicatorElement1;
        private RadLabel radLabel2;

        private System.ComponentModel.IContainer components = null;
        public WaitingPopup()
        {
            InitializeComponent();
            TopMost = true;
            Activate();
            this.BringToFront();
        }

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
            this.radLabel1 = new Telerik.WinControls.UI.RadLabel();
            this.radWaitingBar1 = new Telerik.WinControls.UI.RadWaitingBar();
            this.dotsRingWaitingBarIndicatorElement1 = new Telerik.WinControls.UI.DotsRingWaitingBarIndicatorElement();
            this.radLabel2 = new Telerik.WinControls.UI.RadLabel();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).BeginInit();
            this.SuspendLayout();
            // 
            // radLabel1
            // 
            this.radLabel1.Font = new System.Drawing.Font("굴림", 13F);
            this.radLabel1.Location = new System.Drawing.Point(84, 29);
            this.radLabel1.Name = "radLabel1";
            this.radLabel1.Size = new System.Drawing.Size(240, 24);
            this.radLabel1.TabIndex = 2;
            this.radLabel1.Text = "사이니지 인터넷 연결 대기중";
            // 
            // radWaitingBar1
            // 
            this.radWaitingBar1.Location = new System.Drawing.Point(12, 12);
            this.radWaitingBar1.Name = "radWaitingBar1";
            this.radWaitingBar1.Size = new System.Drawing.Size(70, 70);
            this.radWaitingBar1.TabIndex = 3;
            this.radWaitingBar1.Text = "radWaitingBar1";
            this.radWaitingBar1.WaitingIndicators.Add(this.dotsRingWaitingBarIndicatorElement1);
            this.radWaitingBar1.WaitingSpeed = 50;
            this.radWaitingBar1.WaitingStyle = Telerik.WinControls.Enumerations.WaitingBarStyles.DotsRing;
            // 
            // dotsRingWaitingBarIndicatorElement1
            // 
            this.dotsRingWaitingBarIndicatorElement1.Name = "dotsRingWaitingBarIndicatorElement1";
            // 
            // radLabel2
            // 
            this.radLabel2.Font = new System.Drawing.Font("굴림", 8F);
            this.radLabel2.Location = new System.Drawing.Point(85, 54);
            this.radLabel2.Name = "radLabel2";
            this.radLabel2.Size = new System.Drawing.Size(289, 16);
            this.radLabel2.TabIndex = 3;
            this.radLabel2.Text = "(연결이 없으면 잠시 후 기존 플레이리스트로 재생합니다)";
            // 
            // WaitingPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(397, 95);
            this.Controls.Add(this.radLabel2);
            this.Controls.Add(this.radWaitingBar1);
            this.Controls.Add(this.radLabel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WaitingPopup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WaitingPopup";
            this.TopMost = true;
            this.Shown += new System.EventHandler(this.WaitingPopup_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.radLabel1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radWaitingBar1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radLabel2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private async void WaitingPopup_Shown(object sender, EventArgs e)
        {
            // WaitingBar 실행
            if (Program.IsInterNet == false)
            {
                radWaitingBar1.StartWaiting();
                int attempts = 0;
                // 120 tries one second apart take at least two minutes, longer when requests are
                // slow; the loop stops as soon as one check succeeds.
                while (!Program.IsInterNet && attempts < 120) // 2분 동안 시도
                {
                    await Task.Delay(1000); // 1초마다 확인
                    Program.IsInterNet = await Program.IsInternetConnected();
                    attempts++;
                }
                radWaitingBar1.StopWaiting();
            }

            // Closing ends the modal run in Main, which then reads IsInterNet to choose between
            // the update path and the offline path.
            Close();
        }
    }
}
