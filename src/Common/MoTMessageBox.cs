/*
 * Shows Telerik message boxes with one shared look. Each Show call first restyles the single
 * RadMessageBox.Instance and installs a localization provider. It then maps the requested
 * RadMessageIcon to a bitmap from the project resources and passes everything to the base
 * RadMessageBox.Show. The styling goes onto the shared instance and the provider is set globally,
 * so both settings also stay in effect for later message boxes.
 */
using ZalviVia.Properties;
using Telerik.WinControls;
using Telerik.WinControls.Localization;
using Telerik.WinControls.UI;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviVia.Common
{
    public class MoTMessageBox : RadMessageBox
    {
        private static void SetDesign()
        {
            // Replaces the process-wide provider, so every RadMessageBox shown afterwards uses the
            // button labels below, including ones not opened through this class.
            LocalizationProvider<RadMessageLocalizationProvider>.CurrentProvider = new MyRadMessageLocalizationProvider();

            RadMessageBox.Instance.BackColor = Color.FromArgb(242, 242, 242);
            RadMessageBox.Instance.FormElement.TitleBar.FillPrimitive.BackColor = Color.FromArgb(242, 242, 242);
            RadMessageBox.Instance.FormElement.TitleBar.CloseButton.Visibility = Telerik.WinControls.ElementVisibility.Hidden;
            RadMessageBox.Instance.FormBorderStyle = FormBorderStyle.FixedSingle;
            RadMessageBox.Instance.FormElement.Border.ForeColor = Color.FromArgb(100, 114, 171);

            // Child controls are found by position: 0 is the picture, 1 the label and 2 to 4 the
            // buttons. Each as cast leaves a slot untouched when the control there is of another
            // type.
            RadLabel radLabel = RadMessageBox.Instance.Controls[1] as RadLabel;
            if (radLabel != null)
            {
            }

            RadPictureBox radPictureBox = RadMessageBox.Instance.Controls[0] as RadPictureBox;

            if (radPictureBox != null)
            {
            }

            RadButton button1 = RadMessageBox.Instance.Controls[2] as RadButton;
            if (button1 != null)
            {
                // The first and third button slots get the same accent colour as the form border,
                // and the second slot gets grey.
                button1.BackColor = Color.FromArgb(100, 114, 171);
                button1.ForeColor = Color.White;
            }
            RadButton button2 = RadMessageBox.Instance.Controls[3] as RadButton;

            if (button2 != null)
            {
                button2.BackColor = Color.FromArgb(153, 153, 153);
                button2.ForeColor = Color.White;

            }
            RadButton button3 = RadMessageBox.Instance.Controls[4] as RadButton;

            if (button3 != null)
            {
                button3.BackColor = Color.FromArgb(100, 114, 171);
                button3.ForeColor = Color.White;

            }
        }

        /// <summary>
        /// Hides only the base overload with this exact signature; calls that reach other inherited
        /// Show overloads do not go through SetDesign.
        /// </summary>
        public static new System.Windows.Forms.DialogResult Show(IWin32Window parent, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon)
        {
            SetDesign();

            // The bitmap is disposed only after the modal Show returns. For RadMessageIcon.None
            // the null is passed straight to the base call.
            using (Bitmap radIcon = GetRadMessageIcon(icon))
            {
                return RadMessageBox.Show(parent, text, caption, buttons, radIcon);
            }
        }

        private static Bitmap GetRadMessageIcon(RadMessageIcon icon)
        {
            switch (icon)
            {
                case RadMessageIcon.Info:
                    return Resources.info;
                case RadMessageIcon.Question:
                    return Resources.Questions;
                case RadMessageIcon.Exclamation:
                    return Resources.warning;
                case RadMessageIcon.Error:
                    return Resources.error;
                default:
                    return null;
            }
        }

        public class MyRadMessageLocalizationProvider : RadMessageLocalizationProvider
        {
            /// <summary>
            /// Returns fixed labels for the seven standard button ids; any other id falls back to
            /// the base provider's string.
            /// </summary>
            public override string GetLocalizedString(string id)
            {
                switch (id)
                {
                    case "Abort": return "중단";
                    case "Cancel": return "취소";
                    case "Ignore": return "무시";
                    case "No": return "아니오";
                    case "OK": return "확인";
                    case "Retry": return "다시 시도";
                    case "Yes": return "네";
                }
                return base.GetLocalizedString(id);
            }
        }
    }
}
