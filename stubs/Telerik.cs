// Stand-in for Telerik UI for WinForms, which no package registry serves. Only the types and
// members that ZalviVia's forms use, built on plain WinForms controls so that they really show.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Localization;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }

    public enum RadMessageIcon { None, Info, Question, Exclamation, Error }

    /// <summary>A visual part of a control, reached by GetChildAt.</summary>
    public class RadElement
    {
        protected readonly List<RadElement> Children = new List<RadElement>();
        public string Name { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }
        public ElementVisibility Visibility { get; set; }
        public RadElement GetChildAt(int index) { return Children[index]; }
    }

    public class RadMessageBox
    {
        private static RadMessageBoxForm instance;
        public static RadMessageBoxForm Instance
        {
            get { return instance == null || instance.IsDisposed ? (instance = new RadMessageBoxForm()) : instance; }
        }

        /// <summary>Shows the text, icon and localised buttons modally; returns the button pressed.</summary>
        public static DialogResult Show(IWin32Window parent, string text, string caption, MessageBoxButtons buttons, Bitmap icon)
        {
            RadMessageBoxForm form = Instance;
            form.Text = caption;
            form.IconBox.Image = icon;
            form.MessageLabel.Text = text;
            DialogResult[][] sets =
            {
                new[] { DialogResult.OK },
                new[] { DialogResult.OK, DialogResult.Cancel },
                new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore },
                new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel },
                new[] { DialogResult.Yes, DialogResult.No },
                new[] { DialogResult.Retry, DialogResult.Cancel },
            };
            DialogResult[] results = sets[(int)buttons];
            for (int i = 0; i < 3; i++)
            {
                UI.RadButton button = (UI.RadButton)form.Controls[2 + i];
                button.Visible = i < results.Length;
                if (i >= results.Length)
                    continue;
                button.DialogResult = results[i];
                button.Text = LocalizationProvider<UI.RadMessageLocalizationProvider>.CurrentProvider.GetLocalizedString(results[i].ToString());
            }
            return form.ShowDialog(parent);
        }
    }

    /// <summary>The message box window: Controls holds the icon, the text and three buttons, in that order.</summary>
    public class RadMessageBoxForm : Form
    {
        /// <summary>
        /// FormElement, its title bar and its border only store values in this stub. Setting their
        /// colours or visibility changes nothing on screen, unlike the real themed form.
        /// </summary>
        public readonly RadFormElement FormElement = new RadFormElement();
        public readonly UI.RadPictureBox IconBox = new UI.RadPictureBox { Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
        public readonly UI.RadLabel MessageLabel = new UI.RadLabel { Location = new Point(72, 12), Size = new Size(300, 60) };

        public RadMessageBoxForm()
        {
            ClientSize = new Size(390, 120);
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(IconBox);
            Controls.Add(MessageLabel);
            for (int i = 0; i < 3; i++)
                Controls.Add(new UI.RadButton { Location = new Point(120 + 90 * i, 80), Size = new Size(80, 28) });
        }
    }

    public class RadFormElement
    {
        public readonly RadTitleBarElement TitleBar = new RadTitleBarElement();
        public readonly RadElement Border = new RadElement();
    }

    public class RadTitleBarElement
    {
        public readonly RadElement FillPrimitive = new RadElement();
        public readonly RadElement CloseButton = new RadElement();
    }
}

namespace Telerik.WinControls.Localization
{
    public static class LocalizationProvider<T> where T : class, new()
    {
        public static T CurrentProvider { get; set; } = new T();
    }
}

namespace Telerik.WinControls.Enumerations
{
    public enum WaitingBarStyles { Indeterminate, Throbber, Dash, LineRing, SegmentedRing, DotsRing }
}

namespace Telerik.WinControls.UI
{
    public class RadMessageLocalizationProvider
    {
        /// <summary>The English caption of a button, by its id ("OK", "Cancel", "Yes", ...).</summary>
        public virtual string GetLocalizedString(string id) { return id; }
    }

    public class RadLabel : Label, ISupportInitialize
    {
        public RadLabel() { AutoSize = true; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadButton : Button { }

    public class RadPictureBox : PictureBox { }

    public class RadPanel : Panel, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class UpperProgressIndicatorElement : RadElement
    {
        public Color BorderColor { get; set; }
        public Color BorderColor2 { get; set; }
        public Color BorderColor3 { get; set; }
        public Color BorderColor4 { get; set; }
        public Color BackColor2 { get; set; }
        public Color BackColor3 { get; set; }
        public Color BackColor4 { get; set; }
    }

    public class SeparatorsElement : RadElement { }

    public class RadProgressBarElement : RadElement
    {
        internal Control Owner;
        private int value1;
        public bool ShowProgressIndicators { get; set; }
        public string Text { get; set; }
        public int Value1 { get => value1; set { value1 = value; Owner?.Invalidate(); } }

        public RadProgressBarElement()
        {
            Children.Add(new RadElement());
            Children.Add(new UpperProgressIndicatorElement());
            Children.Add(new SeparatorsElement());
        }
    }

    /// <summary>Fills its width in proportion to Value1 (0..100) and writes its text over it.</summary>
    public class RadProgressBar : Control, ISupportInitialize
    {
        private readonly RadProgressBarElement element = new RadProgressBarElement();

        public RadProgressBar()
        {
            element.Owner = this;
            DoubleBuffered = true;
        }

        public bool ShowProgressIndicators { get => element.ShowProgressIndicators; set => element.ShowProgressIndicators = value; }
        public int Value1 { get => element.Value1; set => element.Value1 = value; }
        /// <summary>
        /// The index is ignored here: every index gives the one progress bar element. A real
        /// RadControl returns its root element's child at that index.
        /// </summary>
        public RadElement GetChildAt(int index) { return element; }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(Color.White);
            int width = Width * Math.Max(0, Math.Min(100, Value1)) / 100;
            using (Brush fill = new SolidBrush(Color.FromArgb(32, 190, 185)))
                e.Graphics.FillRectangle(fill, 0, 0, width, Height);
            e.Graphics.DrawRectangle(Pens.Gray, 0, 0, Width - 1, Height - 1);
            // The bar always writes Value1 and " %". The element's Text and ShowProgressIndicators
            // are stored but never drawn, whereas the real control shows its Text.
            TextRenderer.DrawText(e.Graphics, Value1 + " %", Font, ClientRectangle, Color.Black);
        }
    }

    public class DotsRingWaitingBarIndicatorElement : RadElement { }

    /// <summary>A ring of dots whose highlighted dot moves every WaitingSpeed ms between StartWaiting and StopWaiting.</summary>
    public class RadWaitingBar : Control, ISupportInitialize
    {
        private readonly Timer timer = new Timer();
        private int step;

        public RadWaitingBar()
        {
            DoubleBuffered = true;
            timer.Tick += (s, e) => { step = (step + 1) % 8; Invalidate(); };
        }

        public List<RadElement> WaitingIndicators { get; } = new List<RadElement>();
        public Enumerations.WaitingBarStyles WaitingStyle { get; set; }
        public int WaitingSpeed { get => timer.Interval; set => timer.Interval = Math.Max(1, value); }
        public bool IsWaiting => timer.Enabled;
        public void StartWaiting() { timer.Start(); }
        public void StopWaiting() { timer.Stop(); Invalidate(); }
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// WaitingStyle is stored but never read, so every style is drawn as the same ring of eight
        /// dots. The real control draws each style differently.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            int r = Math.Min(Width, Height) / 2 - 6;
            for (int i = 0; i < 8; i++)
            {
                double a = Math.PI * 2 * i / 8;
                int x = Width / 2 + (int)(r * Math.Cos(a)) - 4, y = Height / 2 + (int)(r * Math.Sin(a)) - 4;
                e.Graphics.FillEllipse(IsWaiting && i == step ? Brushes.Teal : Brushes.LightGray, x, y, 8, 8);
            }
        }
    }
}
