// Stand-in for DevComponents DotNetBar's SuperTooltip (not served): the members the export wizard calls,
// handed on to System.Windows.Forms.ToolTip (header, body and footer make the tip's text).
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public enum eTooltipColor
    {
        Default,
        Gray
    }

    public class SuperTooltipInfo
    {
        public SuperTooltipInfo(string headerText, string footerText, string bodyText, Image bodyImage, Image footerImage, eTooltipColor color)
        {
            HeaderText = headerText;
            FooterText = footerText;
            BodyText = bodyText;
            BodyImage = bodyImage;
            FooterImage = footerImage;
            Color = color;
        }

        public string HeaderText { get; set; }

        public string FooterText { get; set; }

        public string BodyText { get; set; }

        public Image BodyImage { get; set; }

        public Image FooterImage { get; set; }

        public eTooltipColor Color { get; set; }
    }

    public class SuperTooltip : Component
    {
        private readonly ToolTip toolTip = new ToolTip();

        public string LicenseKey { get; set; }

        public void SetSuperTooltip(Control control, SuperTooltipInfo info)
        {
            // Only the header, body and footer text reach the tip; BodyImage, FooterImage and
            // Color are ignored, unlike DotNetBar's SuperTooltip, which draws them.
            string text = info.HeaderText + "\n\n" + info.BodyText;
            toolTip.SetToolTip(control, string.IsNullOrEmpty(info.FooterText) ? text : text + "\n\n" + info.FooterText);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
