/*
 * Carries the details of a failed WebKit load to event handlers: the view, the frame and URL
 * involved, an error code with its domain, and two text fields. The constructor copies each
 * argument into a settable property unchanged and checks none of them, so any may be null.
 */
using System;

using WebKit.Interop;

namespace UIWebViewControl
{
    public class WebBrowserErrorEventArgs : EventArgs
    {
        public WebView View { get; set; }
        public int ErrorCode { get; set; }
        public string Domain { get; set; }
        public IWebFrame Frame { get; set; }
        public string Url { get; set; }
        public string Reason { get; set; }
        public string Description { get; set; }

        public WebBrowserErrorEventArgs(WebView webView, int errorCode, string domain, IWebFrame frame, string url, string reason, string description)
        {
            View = webView;
            ErrorCode = errorCode;
            Domain = domain;
            Frame = frame;
            Url = url;
            Reason = reason;
            Description = description;
        }

    }
}
