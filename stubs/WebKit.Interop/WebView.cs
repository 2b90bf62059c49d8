// Plain stand-in for the WebKit engine's classes. It renders nothing: a load request fetches the page (file or
// HTTP), then goes through the frame-load delegate as WebKit would (provisional start, commit, title, finish, or a
// failure with a WebError), keeps the back/forward list, hands the alert() and confirm() calls with literal text in
// the page's scripts to the UI delegate, and keeps the user agent and proxy settings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace WebKit.Interop
{
    public class WebViewClass : WebView
    {
        private static readonly Regex Scripts = new Regex(@"<script[^>]*>(.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Dialogs = new Regex(@"\b(alert|confirm)\s*\(\s*(['""])(.*?)\2\s*\)", RegexOptions.Singleline);
        private static readonly Regex Title = new Regex(@"<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly WebFrame frame;
        private readonly WebBackForwardList history = new WebBackForwardList();
        private IWebFrameLoadDelegate frameLoadDelegate;
        private IWebUIDelegate uiDelegate;
        /// <summary>
        /// Stored but never called here; WebKit calls the form delegate as text fields are edited
        /// and forms are submitted.
        /// </summary>
        private IWebFormDelegate formDelegate;
        private bool maintainsBackForwardList;
        private string customUserAgent;
        private tagRECT frameRect;

        public WebViewClass()
        {
            frame = new WebFrame(this);
        }

        public IWebFrame mainFrame() { return frame; }

        public void setFrameLoadDelegate(IWebFrameLoadDelegate d) { frameLoadDelegate = d; }

        public void setUIDelegate(IWebUIDelegate d) { uiDelegate = d; }

        public void setFormDelegate(IWebFormDelegate d) { formDelegate = d; }

        public void setMaintainsBackForwardList(int flag) { maintainsBackForwardList = flag != 0; }

        /// <summary>
        /// Ignored here; WebKit uses this handle as the parent window of the view it creates.
        /// </summary>
        public void setHostWindow(uint window) { }

        public void initWithFrame(tagRECT rect, string frameName, string groupName) { frameRect = rect; }

        public IWebBackForwardList backForwardList() { return history; }

        public int goBack()
        {
            return Move(history.back, history.forward);
        }

        public int goForward()
        {
            return Move(history.forward, history.back);
        }

        // Moves the current page onto one list and loads the nearest page of the other.
        private int Move(List<string> from, List<string> to)
        {
            if (from.Count == 0)
            {
                return 0;
            }
            string target = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            to.Add(history.current);
            history.current = target;
            WebMutableURLRequest request = new WebMutableURLRequest();
            request.initWithURL(target, _WebURLRequestCachePolicy.WebURLRequestUseProtocolCachePolicy, 60);
            Load(request, false);
            return 1;
        }

        public void close()
        {
            frameLoadDelegate = null;
            uiDelegate = null;
            formDelegate = null;
        }

        public string userAgentForURL(string url)
        {
            return customUserAgent ?? "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/534.34 (KHTML, like Gecko)";
        }

        public void setCustomUserAgent(string userAgentString) { customUserAgent = userAgentString; }

        public void FocusView() { }

        public void ChangeSize(int width, int height)
        {
            frameRect.right = frameRect.left + width;
            frameRect.bottom = frameRect.top + height;
        }

        /// <summary>
        /// Runs synchronously, so every delegate callback happens before loadRequest returns;
        /// WebKit loads asynchronously and calls the delegate later.
        /// </summary>
        internal void Load(IWebURLRequest request, bool addToHistory)
        {
            IWebFrameLoadDelegate loadDelegate = frameLoadDelegate;
            if (loadDelegate != null) loadDelegate.didStartProvisionalLoadForFrame(this, frame);
            string content;
            try
            {
                content = Fetch(new Uri(request.url()));
            }
            catch (Exception e)
            {
                if (loadDelegate != null) loadDelegate.didFailProvisionalLoadWithError(this, new WebError(e, request.url()), frame);
                return;
            }

            frame.committed = new WebDataSource(request);
            if (addToHistory && maintainsBackForwardList)
            {
                if (history.current != null) history.back.Add(history.current);
                history.forward.Clear();
                history.current = request.url();
            }
            if (loadDelegate != null) loadDelegate.didCommitLoadForFrame(this, frame);
            Match title = Title.Match(content);
            if (title.Success && loadDelegate != null) loadDelegate.didReceiveTitle(this, title.Groups[1].Value.Trim(), frame);
            RunDialogs(content);
            if (loadDelegate != null) loadDelegate.didFinishLoadForFrame(this, frame);
        }

        private string Fetch(Uri uri)
        {
            if (uri.IsFile)
            {
                return File.ReadAllText(uri.LocalPath);
            }
            // Sends a GET whatever HTTPMethod the request carries, and ignores the request's cache
            // policy and timeout, which WebKit would honour.
            HttpWebRequest web = (HttpWebRequest)WebRequest.Create(uri);
            web.UserAgent = userAgentForURL(uri.AbsoluteUri);
            if (!string.IsNullOrEmpty(WebNetworkManager.ProxyServer))
            {
                web.Proxy = new WebProxy(WebNetworkManager.ProxyServer);
            }
            using (WebResponse response = web.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private void RunDialogs(string content)
        {
            IWebUIDelegate dialogs = uiDelegate;
            if (dialogs == null) return;
            // Only alert and confirm calls with a quoted literal inside script tags reach the
            // delegate, and confirm's answer is discarded; WebKit runs the scripts themselves.
            foreach (Match script in Scripts.Matches(content))
            {
                foreach (Match call in Dialogs.Matches(script.Groups[1].Value))
                {
                    if (call.Groups[1].Value == "alert")
                        dialogs.runJavaScriptAlertPanelWithMessage(this, call.Groups[3].Value);
                    else
                        dialogs.runJavaScriptConfirmPanelWithMessage(this, call.Groups[3].Value);
                }
            }
        }
    }

    public class WebFrame : IWebFrame
    {
        private readonly WebViewClass view;
        internal WebDataSource committed;

        internal WebFrame(WebViewClass view)
        {
            this.view = view;
        }

        public void loadRequest(WebURLRequest request) { view.Load(request, true); }

        /// <summary>
        /// Empty because Load has finished before it returns, so no load is left to cancel; in
        /// WebKit this cancels a load in progress.
        /// </summary>
        public void stopLoading() { }

        public void reload()
        {
            if (committed != null) view.Load(committed.request(), false);
        }

        public IWebDataSource dataSource() { return committed; }
    }

    public class WebDataSource : IWebDataSource
    {
        private readonly IWebURLRequest loaded;

        internal WebDataSource(IWebURLRequest request)
        {
            loaded = request;
        }

        public IWebURLRequest request() { return loaded; }
    }

    public class WebBackForwardList : IWebBackForwardList
    {
        internal readonly List<string> back = new List<string>();
        internal readonly List<string> forward = new List<string>();
        internal string current;

        public int backListCount() { return back.Count; }

        public int forwardListCount() { return forward.Count; }
    }

    public class WebURLRequest : IWebURLRequest
    {
        protected string address;
        protected string method = "GET";

        public string url() { return address; }

        public string HTTPMethod() { return method; }
    }

    public class WebMutableURLRequest : WebURLRequest, IWebMutableURLRequest
    {
        public void initWithURL(string url, _WebURLRequestCachePolicy cachePolicy, double timeoutInterval) { address = url; }

        public void setHTTPMethod(string method) { this.method = method; }
    }

    /// <summary>A failed load, with the NSURLErrorDomain codes that WebKit reports.</summary>
    public class WebError
    {
        private readonly int errorCode;
        private readonly string url;
        private readonly string reason;

        internal WebError(Exception e, string url)
        {
            this.url = url;
            reason = e.Message;
            if (e is FileNotFoundException || e is DirectoryNotFoundException) errorCode = -1100;
            else if (e is NotSupportedException) errorCode = -1002;
            else if (e is UriFormatException) errorCode = -1000;
            else errorCode = -1004;
        }

        public int code() { return errorCode; }

        public string Domain() { return "NSURLErrorDomain"; }

        public string failingURL() { return url; }

        public string localizedFailureReason() { return reason; }

        public string localizedDescription() { return "The page " + url + " could not be loaded: " + reason; }
    }

    public class WebPreferencesClass : IWebPreferences
    {
        private static readonly WebPreferencesClass standard = new WebPreferencesClass();

        public WebCacheModel CacheModel { get; private set; }

        public bool TabsToLinks { get; private set; }

        public string LocalResourceStoragePath { get; private set; }

        public IWebPreferences standardPreferences() { return standard; }

        public void setCacheModel(WebCacheModel cacheModel) { CacheModel = cacheModel; }

        public void setTabsToLinks(int enabled) { TabsToLinks = enabled != 0; }

        public void setLocalResourceStoragePath(string path) { LocalResourceStoragePath = path; }
    }

    public class WebNetworkManager
    {
        /// <summary>The proxy ("host:port") that HTTP loads go through; none when empty.</summary>
        public static string ProxyServer { get; private set; }

        public void setProxyServer(string proxy) { ProxyServer = proxy; }
    }
}
