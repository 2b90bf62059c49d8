/*
 * Carries a script message from a WebView to event handlers and returns an integer Response that a
 * handler may set; it starts at 0.
 */
using System;

using WebKit.Interop;

namespace UIWebViewControl
{
    public class WebBrowserJavaScriptEventArgs : EventArgs
    {

        public WebView View { get; set; }
        public string Message { get; set; }
        public int Response { get; set; }

        public WebBrowserJavaScriptEventArgs(WebView sender, string message)
        {
            View = sender;
            Message = message;
            Response = 0;

        }
    }
}
