// Stand-in for the Windows Media Player ActiveX control (AxWMPLib), which exists only on Windows.
// A plain player: setting URL and calling Ctlcontrols.play() raises PlayStateChange with 3
// (playing) once for that medium. An image stays until the next URL; any other medium ends by
// itself after EndAfterMilliseconds with state 8, unless paused or replaced first. A click raises
// ClickEvent. It shows the image, or the file name for other media.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class _WMPOCXEvents_PlayStateChangeEvent
    {
        public int newState;
        public _WMPOCXEvents_PlayStateChangeEvent(int newState) { this.newState = newState; }
    }

    public class _WMPOCXEvents_ClickEvent { }

    public delegate void _WMPOCXEvents_PlayStateChangeEventHandler(object sender, _WMPOCXEvents_PlayStateChangeEvent e);
    public delegate void _WMPOCXEvents_ClickEventHandler(object sender, _WMPOCXEvents_ClickEvent e);

    public class AxWindowsMediaPlayer : Control, ISupportInitialize
    {
        public const int EndAfterMilliseconds = 2000;
        private static readonly string[] ImageExtensions = { ".bmp", ".jpg", ".jpeg", ".png", ".gif" };
        private readonly Timer endTimer = new Timer { Interval = EndAfterMilliseconds };
        private string url = string.Empty;
        private Image image;
        private bool started;

        public AxWindowsMediaPlayer()
        {
            BackColor = Color.Black;
            Ctlcontrols = new Controls(this);
            endTimer.Tick += (s, e) => { endTimer.Stop(); RaiseState(8); };
        }

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;
        public event _WMPOCXEvents_ClickEventHandler ClickEvent;

        public AxHost.State OcxState { get; set; }
        public string uiMode { get; set; }
        public bool enableContextMenu { get; set; }
        public bool windowlessVideo { get; set; }
        public bool stretchToFit { get; set; }
        public Settings settings { get; } = new Settings();
        public Controls Ctlcontrols { get; }

        /// <summary>The medium being played. Setting it, even to the same path, replaces the medium.</summary>
        public string URL
        {
            get => url;
            set
            {
                endTimer.Stop();
                started = false;
                url = value ?? string.Empty;
                image?.Dispose();
                image = null;
                if (IsImage)
                {
                    try { image = Image.FromFile(url); }
                    catch (Exception) { image = null; }
                }
                Invalidate();
            }
        }

        private bool IsImage => Array.IndexOf(ImageExtensions, Path.GetExtension(url).ToLower()) >= 0;

        public void BeginInit() { }
        public void EndInit() { }

        private void RaiseState(int state)
        {
            PlayStateChange?.Invoke(this, new _WMPOCXEvents_PlayStateChangeEvent(state));
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            ClickEvent?.Invoke(this, new _WMPOCXEvents_ClickEvent());
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (image != null)
                e.Graphics.DrawImage(image, ClientRectangle);
            else
                TextRenderer.DrawText(e.Graphics, Path.GetFileName(url), Font, ClientRectangle, Color.White);
        }

        public class Settings
        {
            public bool autoStart { get; set; }
        }

        public class Controls
        {
            private readonly AxWindowsMediaPlayer player;
            internal Controls(AxWindowsMediaPlayer player) { this.player = player; }

            public void play()
            {
                if (player.started || player.url.Length == 0)
                    return;
                player.started = true;
                if (!player.IsImage)
                    player.endTimer.Start();
                player.RaiseState(3);
            }

            public void pause() { player.endTimer.Stop(); }

            /// <summary>The playlist holds one medium, so there is no next one to move to.</summary>
            public void next() { }
        }
    }
}
