using System.Diagnostics;

namespace PdfSplitAndMergeWPF.Misc
{
    public static class FreewareHelper
    {
        public const string BuyNowLink = "https://www.regnow.com/checkout/cart/add/YOUR_PRODUCT_ID";

        /// <summary>Opens the shop's page for buying the full version.</summary>
        public static void BuyNow()
        {
            Process.Start(BuyNowLink);
        }
    }
}
