/*
 * Passes WebKit's frame load callbacks on to three public delegate fields. A committed load goes
 * to startedLoadHandler and a finished load goes to finishedLoadHandler; both kinds of failure go
 * to the single errorHandler. The hosting control sets all three fields before handing this object
 * to setFrameLoadDelegate, then uses them to raise Navigated, recount its back/forward state and
 * report errors. The remaining callbacks have empty bodies.
 */
using System;
using WebKit.Interop;

namespace UIWebViewControl
{
    class UIWebViewFrameLoadDelegate : IWebFrameLoadDelegate
    {
        // Event delegates
        public delegate void StartedLoadHandler(WebView webView, IWebFrame frame);
        public delegate void FinishedLoadHandler(WebView webView, IWebFrame frame);
        public delegate void ErrorHandler(WebView webView, WebError error, IWebFrame frame);

        public StartedLoadHandler startedLoadHandler;
        public FinishedLoadHandler finishedLoadHandler;
        public ErrorHandler errorHandler;

        #region IWebFrameLoadDelegate Members

        /// <summary>
        /// The control's handler raises Navigated from here, reading its Url property to build the
        /// event args.
        /// </summary>
        public void didCommitLoadForFrame(WebView webView, IWebFrame frame)
        {
            if (startedLoadHandler != null)
            {
                startedLoadHandler(webView, frame);
            }
        }

        /// <summary>
        /// The control recounts its history lists here; for example, backCount going from 0 to 1
        /// sets canGoBack and raises CanGoBackChanged once.
        /// </summary>
        public void didFinishLoadForFrame(WebView webView, IWebFrame frame)
        {
            if (finishedLoadHandler != null)
            {
                finishedLoadHandler(webView, frame);
            }
        }

        public void didFailLoadWithError(WebView webView, WebError error, IWebFrame forFrame)
        {
            if (errorHandler != null)
            {
                errorHandler(webView, error, forFrame);
            }
        }

        /// <summary>
        /// Failures of a provisional load use the same handler as failures after commit, so a
        /// subscriber can tell them apart only from the WebError passed in.
        /// </summary>
        public void didFailProvisionalLoadWithError(WebView webView, WebError error, IWebFrame frame)
        {
            if (errorHandler != null)
            {
                errorHandler(webView, error, frame);
            }
        }

        public void didCancelClientRedirectForFrame(WebView WebView, IWebFrame frame)
        {
        }

        public void didChangeLocationWithinPageForFrame(WebView WebView, IWebFrame frame)
        {
        }

        public void didClearWindowObject(WebView WebView, IntPtr context, IntPtr windowScriptObject, IWebFrame frame)
        {
        }

        public void didReceiveIcon(WebView WebView, uint hBitmap, IWebFrame frame)
        {
        }

        public void didReceiveServerRedirectForProvisionalLoadForFrame(WebView WebView, IWebFrame frame)
        {
        }

        public void didReceiveTitle(WebView WebView, string title, IWebFrame frame)
        {
        }

        /// <summary>
        /// Left empty, so the start of a navigation is reported only when the load commits, through
        /// didCommitLoadForFrame.
        /// </summary>
        public void didStartProvisionalLoadForFrame(WebView WebView, IWebFrame frame)
        {
        }

        public void willCloseFrame(WebView WebView, IWebFrame frame)
        {
        }

        public void willPerformClientRedirectToURL(WebView WebView, string url, double delaySeconds, DateTime fireDate, IWebFrame frame)
        {
        }

        // JavaScript Events
        public void windowScriptObjectAvailable(WebView WebView, IntPtr context, IntPtr windowScriptObject)
        {

        }
        #endregion
    }
}
