using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Reflection;
using System.IO;
using WebKit.Interop;

namespace UIWebViewControl
{
    public partial class UIWebViewControl : UserControl, IDisposable
    {
        // Event delegates
        //
        public delegate void WebBrowserNavigatedEventHandler(object sender, WebBrowserNavigatedEventArgs e);
        public delegate void WebBrowserNavigatingEventHandler(object sender, WebBrowserNavigatingEventArgs e);
        public delegate void WebBrowserErrorEventHandler(object sender, WebBrowserErrorEventArgs e);
        public delegate void JavaScriptAlertEventHandler(object sender, WebBrowserJavaScriptEventArgs e);
        public delegate void JavaScriptPromptEventEventHandler(object sender, WebBrowserJavaScriptEventArgs e);
        public delegate void TextFocusEventHandler(bool selected);

        public WebBrowserNavigatedEventHandler Navigated;
        public WebBrowserNavigatingEventHandler Navigating;
        public WebBrowserErrorEventHandler Error;
        public JavaScriptAlertEventHandler JavaScriptAlert;
        public JavaScriptPromptEventEventHandler JavaScriptPrompt;
        public TextFocusEventHandler TextFocus;

        public event EventHandler CanGoBackChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { CanGoBackChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { CanGoBackChangedEvent -= value; }
        }

        public event EventHandler CanGoForwardChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { CanGoForwardChangedEvent += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { CanGoForwardChangedEvent -= value; }
        }

        // Private variable
        //
        private EventHandler CanGoBackChangedEvent;
        private EventHandler CanGoForwardChangedEvent;
        private IWebView webkitView;
        private IntPtr handlePtr;			// handle of the parent window
        private int screenW;				// width of the HTML rendering area
        private int screenH;				// height of the HTML rendering area
        private Thread      webkitThread;	// thread for running the WebKit window
        private string      url;            // Url we're navigating to
        /// <summary>
        /// Holds only the most recent request; a new call overwrites any command the WebKit thread
        /// has not yet picked up, so rapid calls collapse to the last one.
        /// </summary>
        private WebkitCommand commands;     // pending commands to be executed
        private UIWebViewFrameLoadDelegate frameLoadDelegate;
        private UIWebViewUIDelegate uiDelegate;
        private UIWebFormDelegate uiFormDelegate;
        private int lastBackCount = 0;
        private int lastForwardCount = 0;
        private string pathToResources = null;
        private bool canGoBack = false;
        private bool canGoForward = false;
        private bool initializedWebkit;
        private bool disposed;
        private object syncObject = new object();

        /// <summary>
        /// Gives the focus to the WebKit view
        /// </summary>
        public new bool Focus()
        {
            lock (syncObject)
            {
                commands = WebkitCommand.Focus;
            }
            return true;
        }

        /// <summary>
        /// Returns whether we're capable of going back
        /// </summary>
        public bool CanGoBack
        {
            get { return canGoBack; }
        }

        /// <summary>
        /// Returns whether we're capable of going forward
        /// </summary>
        public bool CanGoForward
        {
            get { return canGoForward; }
        }


        /// <summary>
        /// Initializes the WebKit renderer, this must be called before you attempt to do anything else
        /// </summary>
        public void InitializeHTML5Renderer()
        {
            // Once this instance has started WebKit, later calls return here without starting a
            // second thread.
            if (initializedWebkit == true) { return; }

            url = String.Empty;
            commands = WebkitCommand.None;
            if (webkitThread == null)
            {
                // The thread gets a 100 KB stack; the WebKit view and all its delegate callbacks
                // live on this thread.
                webkitThread = new Thread(new ThreadStart(ThreadProc), 102400);
                webkitThread.Start();
            }
        }

        /// <summary>
        /// .NET constructor
        /// </summary>
        public UIWebViewControl():this(null)
        {
            
        }

        public UIWebViewControl(string pathToIcons)
        {
            InitializeComponent();

            this.BackColor = Color.White;
            // Reading base.Handle forces the native window to exist so the WebKit thread can use
            // it as its host window.
            this.handlePtr = base.Handle;
            screenW = base.Width;
            screenH = base.Height;

            // If the path to icons has been specified, use it, else assume it's where the executing assembly
            // was placed
            if (pathToIcons == null)
            {
                // CodeBase gives the assembly location, and resources are expected in an icons
                // subfolder next to it.
                pathToResources = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase) + "\\icons\\";
            }
            else
            {
                pathToResources = pathToIcons;
            }

            try
            {
                this.Resize += new EventHandler(UIWebViewControl_Resize);
            }
            catch (Exception e)
            {
             
            }
            // Each control keeps its own flag, so constructing another control leaves a running
            // one as it is.
            initializedWebkit = false;          
        }

        /// <summary>
        /// .NET destructor
        /// </summary>
        ~UIWebViewControl()
        {
            Dispose(false);
        }

        /// <summary>
        /// Explicit Dispose
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// In case the user forgot, and we don't have all native components to kill anyway...
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                // Close only queues a command; the WebKit thread performs the shutdown later,
                // after this method has returned.
                if (initializedWebkit)
                {
                    Close();
                }
                if (disposing && components != null)
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
                disposed = true;
            }
        }

        /// <summary>
        /// Gets or sets the URL currently displayed in the WebBrowser control.
        /// </summary>
        public Uri Url
        {
            get
            {
                Uri url = null;
                if (initializedWebkit)
                {
                    // Reads the view from the caller's thread although the view is created and
                    // driven on the WebKit thread. Before the first load there is no data source,
                    // and url stays null.
                    IWebDataSource dataSource = webkitView.mainFrame().dataSource();
                    if (dataSource != null)
                    {
                        string urlstring = ((IWebMutableURLRequest)dataSource.request()).url();
                        // Leaves url null when the request string is not an absolute URI.
                        Uri.TryCreate(urlstring, UriKind.Absolute, out url);
                    }
                }
                return url;
            }
            set
            {
                if (initializedWebkit)
                {
                    // Navigate raises Navigating, so a handler can cancel a change made through
                    // this property.
                    Navigate(value.AbsoluteUri);
                }

            }
        }

        /// <summary>
        /// Navigates to the previous item in the history list.
        /// </summary>
        public bool GoBack()
        {
            bool retVal = false;
            if (initializedWebkit)
            {
                // Uses the flag cached at the last finished load, not a live count of the history
                // list.
                retVal = CanGoBack;
                if (retVal)
                {
                    lock (syncObject)
                    {
                        commands = WebkitCommand.GoBack;
                    }
                }
            }
            return retVal; 
        }

        /// <summary>
        /// Navigates to the next item in the history list
        /// </summary>
        public bool GoForward()
        {
            bool retVal = false;
            if (initializedWebkit)
            {
                retVal = CanGoForward;
                if (retVal)
                {
                    lock (syncObject)
                    {
                        commands = WebkitCommand.GoForward;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Navigate to view the specified URL
        /// </summary>
        public void Navigate(string url)
        {
            if (this.Navigating != null)
            {
                // An address without a scheme, such as "google.com", is reported as Load will load
                // it, with "http://" added.
                string navigatingUrl = Uri.IsWellFormedUriString(url, UriKind.Absolute) ? url : "http://" + url;
                WebBrowserNavigatingEventArgs navEvent = new WebBrowserNavigatingEventArgs(new Uri(navigatingUrl, UriKind.Absolute), String.Empty);
                this.Navigating(this, navEvent);
                if (navEvent.Cancel == true)
                {
                    return;
                }
            }

            lock (syncObject)
            {
                this.url = url;
                commands = WebkitCommand.Load;
            }
        }

        private void Load()
        {
            string loadUrl;
            IWebFrame frame;
            WebMutableURLRequest req;

            //synchronize the thread for the webkit command thread
            lock (syncObject)
            {
                // Copied under the lock so a Navigate call made during loading cannot change the
                // address midway.
                loadUrl = this.url;
            }

            //check to see if it's a valid Uri (e.g. "google.com" would be invalid)
            if (Uri.IsWellFormedUriString(loadUrl, UriKind.Absolute) == false)
            {
                loadUrl = "http://" + loadUrl;
            }

            try
            {
                frame = webkitView.mainFrame();
                // Stops any load in progress before starting the new request.
                frame.stopLoading();

                req = new WebMutableURLRequest();
                IWebMutableURLRequest ireq = req;
                // A 60-second timeout with the protocol's usual cache rules.
                ireq.initWithURL(loadUrl, _WebURLRequestCachePolicy.WebURLRequestUseProtocolCachePolicy, 60);
                ireq.setHTTPMethod("GET");
                frame.loadRequest((WebURLRequest)ireq);
            }
            catch (Exception e)
            {
                // Runs on the WebKit thread, so the message box blocks command processing until it
                // is dismissed.
                MessageBox.Show((e.InnerException ?? e).ToString());
            }
        }

        /// <summary>
        /// Halts the loading of a page
        /// </summary>
        public void StopLoading()
        {
            lock (syncObject)
            {
                commands = WebkitCommand.Stop;
            }
        }

        private void Stop()
        {
            IWebFrame frame = webkitView.mainFrame();
            frame.stopLoading();
        }

        /// <summary>
        /// Reloads the current page
        /// </summary>
        public void Refresh()
        {
            lock (syncObject)
            {
                commands = WebkitCommand.Reload;
            }
        }

        private void Reload()
        {
            IWebFrame frame = webkitView.mainFrame();
            frame.stopLoading();
            frame.reload();
        }

        /// <summary>
        /// Closes the WebKit instance and shuts down the WebKit renderer
        /// </summary>
        public void Close() 
        {
            lock (syncObject)
            {
                commands = WebkitCommand.Close;
            }
        }

        /// <summary>
        /// Called on any of the UIWebViewFrameLoad delegate events
        /// </summary>
        private void StartedLoadEvent(WebView webView, IWebFrame frame)
        {
            // Runs on the WebKit thread when a frame commits its load, so handlers must marshal to
            // the UI thread before touching controls.
            if (this.Navigated != null)
            {
                this.Navigated(webView, new WebBrowserNavigatedEventArgs(this.Url));
            }

        }

        /// <summary>
        /// Called on any of the UIWebViewFrameLoad delegate events
        /// </summary>
        private void FinishedLoadEvent(WebView webView, IWebFrame frame)
        {
            // Runs on the WebKit thread after each frame load, and refreshes the cached back and
            // forward flags.
            int backCount  = webView.backForwardList().backListCount();
            int forwardCount = webView.backForwardList().forwardListCount();

            // Set canGoBack and canGoForward properties
            if (backCount != 0)
            {
                canGoBack = true;
            }
            else
            {
                canGoBack = false;
            }
            if (forwardCount != 0)
            {
                canGoForward = true;
            }
            else
            {
                canGoForward = false;
            }

            // Fire off any can go back/can go forward events
            if (backCount != lastBackCount)
            {
                lastBackCount = backCount;
                if (this.CanGoBackChangedEvent != null)
                {
                    this.CanGoBackChangedEvent(this, EventArgs.Empty);
                }
            }
            if (forwardCount != lastForwardCount)
            {
                lastForwardCount = forwardCount;
                if (this.CanGoForwardChangedEvent != null)
                {
                    this.CanGoForwardChangedEvent(this, EventArgs.Empty);
                }
            }


        }

        /// <summary>
        /// Called on any of the UIWebViewFrameLoad delegate events
        /// </summary>
        private void ErrorEvent(WebView webView, WebError error, IWebFrame frame)
        {
            // Skip over errors such as typing while it's loading or a simple cancel (999 error)
            if (error.code() == -999 || error.Domain() == "CFURLErrorDomain")
            {
                return;
            }

            // Errors raised after shutdown has cleared the flag are not passed on.
            if (Error != null && initializedWebkit == true)
            {
                Error(this, new WebBrowserErrorEventArgs(webView, error.code(), error.Domain(), frame, error.failingURL(), error.localizedFailureReason(), error.localizedDescription()));
            }
        }

        /// <summary>
        /// Called on any of the UIWebViewFrameLoad delegate events
        /// </summary>
        private void JavaScriptAlertEvent(WebView sender, string message)
        {           
            if (JavaScriptAlert != null && initializedWebkit == true)
            {
                JavaScriptAlert.Invoke(sender, new WebBrowserJavaScriptEventArgs(sender, message));
            }
        }

        /// <summary>
        /// The value goes back to WebKit as the confirm result; 0 is returned when no handler is
        /// attached.
        /// </summary>
        private int JavaScriptPromptEvent(WebView sender, string message)
        {
            if (JavaScriptPrompt != null && initializedWebkit == true)
            {
                WebBrowserJavaScriptEventArgs e = new WebBrowserJavaScriptEventArgs(sender, message);
                JavaScriptPrompt.Invoke(sender, e);
                // The handler's Response becomes the answer to the script's confirm.
                return e.Response;
            }
            return 0;
        }

        /// <summary>
        /// Called when a text box receives focus (perhaps this should be expanded for check boxes and the like)
        /// </summary>
        private void TextBoxSelectedChanged(bool selected)
        {
            if (TextFocus != null && initializedWebkit == true)
            {
                TextFocus.Invoke(selected);
            }
        }

        /// <summary>
        /// Initializes a WebkitThread
        /// </summary>
        public void ThreadProc()
        {
            bool refresh = true;
            IWebFrame frame = null;
            
            try
            {
                // Register dlls
                RegisterWebKitDll();

                // Clearly allow for other UIWebViewControls to Initialize
                initializedWebkit = true;
                
                // Create interface
                webkitView = new WebViewClass();

                // Frame load delegate
                frameLoadDelegate = new UIWebViewFrameLoadDelegate();
                frameLoadDelegate.startedLoadHandler += new UIWebViewFrameLoadDelegate.StartedLoadHandler(StartedLoadEvent);
                frameLoadDelegate.finishedLoadHandler += new UIWebViewFrameLoadDelegate.FinishedLoadHandler(FinishedLoadEvent);
                frameLoadDelegate.errorHandler += new UIWebViewFrameLoadDelegate.ErrorHandler(ErrorEvent);
                webkitView.setFrameLoadDelegate(frameLoadDelegate);
                
                // UI delegate
                uiDelegate = new UIWebViewUIDelegate();
                uiDelegate.JavaScriptAlertHandlerEvent += new UIWebViewUIDelegate.JavaScriptAlertHandler(this.JavaScriptAlertEvent);
                uiDelegate.JavaScriptPromptHandlerEvent += new UIWebViewUIDelegate.JavaScriptPromptHandler(this.JavaScriptPromptEvent);
                webkitView.setUIDelegate(uiDelegate);

                // Form delegate
                uiFormDelegate = new UIWebFormDelegate();
                uiFormDelegate.TextBoxSelectedChangedEvent += new UIWebFormDelegate.TextBoxSelectedChanged(this.TextBoxSelectedChanged);
                webkitView.setFormDelegate(uiFormDelegate);

                // If necessary, enable back/forward buttons
                webkitView.setMaintainsBackForwardList(1);

                // Setup preferences
                IWebPreferences webPreferences = new WebPreferencesClass();
                IWebPreferences standardPreferences = webPreferences.standardPreferences();
                standardPreferences.setCacheModel(WebCacheModel.WebCacheModelPrimaryWebBrowser);
                standardPreferences.setTabsToLinks(1);
                standardPreferences.setLocalResourceStoragePath(pathToResources);

                // Set parent window
                webkitView.setHostWindow(Convert.ToUInt32(handlePtr.ToInt32()));

                // Configure rectangle
                tagRECT rect = new tagRECT();
                rect.top = rect.left = 0;
                rect.bottom = screenH;
                rect.right = screenW;

                // Uses the size captured at construction or the last resize.
                webkitView.initWithFrame(rect, null, null);

                Application.DoEvents();

                // Loop as long we're refreshing
                while (refresh)
                {
                    // Pull it out in the lock (in case they're changed in the middle of a method)
                    WebkitCommand command;
                    lock (syncObject)
                    {
                        // Reading and clearing under the same lock ensures each queued command
                        // runs once, and a command set between the read and the clear cannot be
                        // lost.
                        command = this.commands;
                        this.commands = WebkitCommand.None;
                    }

                    try
                    {
                        // Perform commands
                        switch (command)
                        {
                            case WebkitCommand.Focus:
                                webkitView.FocusView();
                                break;
                            case WebkitCommand.Load:
                                Load();
                                break;
                            case WebkitCommand.Stop:
                                Stop();
                                break;
                            case WebkitCommand.Reload:
                                Reload();
                                break;
                            case WebkitCommand.Close:
                                refresh = false;
                                break;
                            case WebkitCommand.GoBack:
                                frame = webkitView.mainFrame();
                                frame.stopLoading();
                                // History may have changed since GoBack checked the cached flag,
                                // so it is checked again here and listeners are told when nothing
                                // is left to go back to.
                                if (webkitView.backForwardList().backListCount() > 0)
                                {
                                    webkitView.goBack();
                                }
                                else
                                {
                                    this.canGoBack = false;
                                    if (this.CanGoBackChangedEvent != null)
                                    {
                                        this.CanGoBackChangedEvent(this, EventArgs.Empty);
                                    }
                                }
                                break;
                            case WebkitCommand.GoForward:
                                frame = webkitView.mainFrame();
                                frame.stopLoading();
                                if (webkitView.backForwardList().forwardListCount() > 0)
                                {
                                    webkitView.goForward();
                                }
                                else
                                {
                                    this.canGoForward = false;
                                    if (this.CanGoForwardChangedEvent != null)
                                    {
                                        this.CanGoForwardChangedEvent(this, EventArgs.Empty);
                                    }
                                }
                                break;
                        }

                        // Pumps this thread's messages so the WebKit window can paint and receive
                        // input.
                        Application.DoEvents();
                    }
                    catch (Exception e)
                    {
                        if (this.Error != null)
                        {
                            // Command failures are reported through Error instead of ending the
                            // loop; the frame may be null or left over from an earlier command.
                            this.Error(this, new WebBrowserErrorEventArgs(null, 0, e.Message, frame, String.Empty, String.Empty, String.Empty));
                        }
                    }

                    // The polling interval, and so the longest delay before a queued command
                    // starts.
                    Thread.Sleep(25);
                }      
					
                // Shutdown order: close the view, shut down the DLL, release the COM object, then
                // unregister the DLL.
                webkitView.close();
                
                // Clean up: Shutdown Webkit.dll
                //
                ShutDownWebKitDll();
                // Clears the shared flag before the view is released, so event handlers stop
                // forwarding callbacks.
                initializedWebkit = false;
                // Only a COM engine has a runtime wrapper to release.
                if (Marshal.IsComObject(webkitView))
                    Marshal.FinalReleaseComObject(webkitView);

                //	Unregister WebKit DLL
                //
                UnregisterWebKitDll();
                webkitView = null;
                GC.Collect();
            }
            catch (Exception)
            {
                throw;
            }
        }

#region "Registration"

        [DllImport("WebKit.dll", EntryPoint = "DllRegisterServer")]
        private static extern int RegisterWebKitDll();

        [DllImport("WebKit.dll", EntryPoint = "DllUnregisterServer")]
        private static extern int UnregisterWebKitDll();

        [DllImport("WebKit.dll", EntryPoint = "shutDownWebKit")]
        private static extern int ShutDownWebKitDll();

        [DllImport("coredll.dll")]
        static extern bool MoveWindow(IntPtr hWnd, int x, int y, int cx, int cy, bool repaint);

#endregion

        /// <summary>
        /// Size value used to change the size of the control
        /// </summary>
        public new Size Size
        {
            get { return new Size(base.Width, base.Height); }
            set 
            { 
                base.Width = value.Width;
                base.Height = value.Height;
                // Setting Size calls the resize handler directly, so the view is resized even if
                // Resize does not fire.
                UIWebViewControl_Resize(this, null);
            }
        }

        private void UIWebViewControl_Resize(object sender, EventArgs e)
        {
            screenW = base.Width;
            screenH = base.Height;
            try
            {
                if (webkitView != null)
                {
                    // Called from the UI thread; any exception from the view is ignored.
                    webkitView.ChangeSize(base.Width, base.Height);
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Gets or sets the value of the User-Agent HTTP header.
        /// </summary>
        public string UserAgent
        {
            get
            {
                if (webkitView != null)
                {
                    // Passes an empty URL to get the general user agent.
                    return webkitView.userAgentForURL("");
                }
                else 
                {
                    return "";
                }
            }
            set
            {
                if (webkitView != null)
                {
                    webkitView.setCustomUserAgent(value);
                }
            }
        }

        /// <summary>
        /// Sets the proxy server
        /// </summary>
        public void SetProxyServer(string proxyServer, string proxyPort)
        {
            WebNetworkManager networkManager = new WebNetworkManager();
            // The two parts are joined as given, so any separator has to be in one of the
            // arguments.
            networkManager.setProxyServer(proxyServer + proxyPort);

        }
    }
}
