/*
 * Shows a borderless, always-on-top popup with rounded corners that reports a registration result.
 * The popup picks a background image from a status string and counts down to close itself. The
 * constructor marks a SignageForm owner as having the popup open. closeTimer then counts timeLeft
 * down once a second and clears that flag just before closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalviVia.QR;
using ZalviVia.Properties;

namespace ZalviVia
{
    public class QrPopupForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox FormPictureBox;
        private System.Windows.Forms.Label statusLabel;
        private System.Windows.Forms.Timer closeTimer;
        private System.Windows.Forms.Label TimerLabel;
        private System.Windows.Forms.Timer OneSecondtimer;
        /// <summary>
        /// Seconds shown before closing; it must match the designer's initial "3초" label text so
        /// the first tick continues the countdown.
        /// </summary>
        int timeLeft = 3;
        private System.ComponentModel.IContainer components = null;

        public QrPopupForm(string status, string PAT_NAME, string MOBILE_NUMBER, System.Windows.Forms.Form owner)
        {
            // The flag is set before InitializeComponent, so the owner sees the popup as open even
            // if later setup throws.
            Owner = owner;
            if (Owner != null)
                if (Owner is SignageForm)
                    (Owner as SignageForm).isQrPopupFormOpen = true;

            InitializeComponent();

            try
            {
                this.DoubleBuffered = true;

                using (var s = this.CreateGraphics())
                {
                    s.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    s.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                    // The region arcs use a 30-pixel square (twice this radius). They read Width
                    // and Height, so the region must be built after InitializeComponent sets the
                    // 858x351 size.
                    int cornerRadius = 15; // 이 값이 클수록 더 둥근 모양이 됩니다.

                    // GraphicsPath 부분
                    var roundedPath = new System.Drawing.Drawing2D.GraphicsPath();

                    // 컨트롤의 네 모서리에 둥근 테두리를 추가합니다.
                    roundedPath.StartFigure();

                    // 좌 상단 코너
                    roundedPath.AddArc(new Rectangle(0, 0, cornerRadius * 2, cornerRadius * 2), 180, 90);
                    roundedPath.AddLine(cornerRadius, 0, this.Width - cornerRadius, 0);

                    // 우 상단 코너
                    roundedPath.AddArc(new Rectangle(this.Width - cornerRadius * 2, 0, cornerRadius * 2, cornerRadius * 2), -90, 90);
                    roundedPath.AddLine(this.Width, cornerRadius, this.Width, this.Height - cornerRadius);

                    // 우 하단 코너
                    roundedPath.AddArc(new Rectangle(this.Width - cornerRadius * 2, this.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2), 0, 90);
                    roundedPath.AddLine(this.Width - cornerRadius, this.Height, cornerRadius, this.Height);

                    // 좌 하단 코너
                    roundedPath.AddArc(new Rectangle(0, this.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2), 90, 90);

                    // No left-edge line is added; CloseFigure joins the bottom-left arc back to
                    // the top-left arc to finish the shape.
                    roundedPath.CloseFigure();

                    // Region 부분
                    this.Region = new System.Drawing.Region(roundedPath);

                }
            }
            catch (Exception ex)
            {
                // A failure here only loses the rounded shape; the popup still shows with square
                // corners.
                LOG_FILE.LogWrite("에러 : " + ex.ToString());
            }

            // TimerLabel을 FormPictureBox 위에서 동작하도록 설정합니다.
            TimerLabel.Parent = FormPictureBox;
            // Transparent is drawn against the parent, so reparenting onto the picture box lets
            // the image show behind the label instead of the form colour.
            TimerLabel.BackColor = Color.Transparent;

            if (status == "SUCCESS")
            {
                // statusLabel을 FormPictureBox 위에서 동작하도록 설정합니다.
                statusLabel.Parent = FormPictureBox;

                statusLabel.BackColor = Color.Transparent;
                statusLabel.Text = PAT_NAME + " (" + MOBILE_NUMBER + ") ";
                statusLabel.Visible = true;
                FormPictureBox.Image = Resources.접수성공;
            }
            else if (status == "REPETITION")
            {
                // statusLabel stays hidden here because the designer creates it with Visible set
                // to false.
                FormPictureBox.Image = Resources.이미접수;
            }
            else 
            {
                // Any status other than the two known values, including null, falls through to the
                // failure image.
                statusLabel.Visible = false;
                FormPictureBox.Image = Resources.접수실패;
            }
        }

        /// <summary>
        /// Starting from 3, the first three ticks show 2초, 1초 and 0초. The fourth tick finds
        /// timeLeft at 0 and closes, about four seconds after the timer starts.
        /// </summary>
        private void closeTimer_Tick(object sender, EventArgs e)
        {
            if (timeLeft > 0)
            {
                timeLeft--;
                TimerLabel.Text = timeLeft + "초";
            }
            else
            {
                // The timer is stopped before Close so no further tick runs during closing.
                closeTimer.Stop();
                if (Owner != null)
                    if (Owner is SignageForm)
                        (Owner as SignageForm).isQrPopupFormOpen = false;
                this.Close();
            }
        }

        private void OneSecondtimer_Tick(object sender, EventArgs e)
        {
            TimerLabel.Text = (Convert.ToInt32(TimerLabel.Text) - 1).ToString();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns both timers, so disposing it stops and releases them with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.statusLabel = new System.Windows.Forms.Label();
            this.closeTimer = new System.Windows.Forms.Timer(this.components);
            this.TimerLabel = new System.Windows.Forms.Label();
            this.OneSecondtimer = new System.Windows.Forms.Timer(this.components);
            this.FormPictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.FormPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.statusLabel.BackColor = System.Drawing.Color.White;
            this.statusLabel.Font = new System.Drawing.Font("맑은 고딕", 18F, System.Drawing.FontStyle.Bold);
            this.statusLabel.Location = new System.Drawing.Point(186, 78);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(419, 37);
            this.statusLabel.TabIndex = 3;
            this.statusLabel.Text = "홍길동 (010-0000-0000)";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.statusLabel.Visible = false;
            // 
            // closeTimer
            // 
            this.closeTimer.Enabled = true;
            this.closeTimer.Interval = 1000;
            this.closeTimer.Tick += new System.EventHandler(this.closeTimer_Tick);
            // 
            // TimerLabel
            // 
            this.TimerLabel.AutoSize = true;
            this.TimerLabel.BackColor = System.Drawing.Color.White;
            this.TimerLabel.Font = new System.Drawing.Font("굴림", 13F, System.Drawing.FontStyle.Bold);
            this.TimerLabel.ForeColor = System.Drawing.Color.FromArgb(196, 51, 51);
            this.TimerLabel.Location = new System.Drawing.Point(357, 303);
            this.TimerLabel.Name = "TimerLabel";
            this.TimerLabel.Size = new System.Drawing.Size(38, 18);
            this.TimerLabel.TabIndex = 4;
            this.TimerLabel.Text = "3초";
            // 
            // OneSecondtimer
            // 
            this.OneSecondtimer.Interval = 1000;
            this.OneSecondtimer.Tick += new System.EventHandler(this.OneSecondtimer_Tick);
            // 
            // FormPictureBox
            // 
            this.FormPictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FormPictureBox.Image = Resources.접수성공;
            this.FormPictureBox.Location = new System.Drawing.Point(0, 0);
            this.FormPictureBox.Name = "FormPictureBox";
            this.FormPictureBox.Size = new System.Drawing.Size(858, 351);
            this.FormPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FormPictureBox.TabIndex = 2;
            this.FormPictureBox.TabStop = false;
            // 
            // QrPopupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(858, 351);
            this.Controls.Add(this.TimerLabel);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.FormPictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "QrPopupForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "QrPopupForm";
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.FormPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
