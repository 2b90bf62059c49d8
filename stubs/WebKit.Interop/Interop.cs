// Plain stand-in for the WebKit.Interop assembly (the type library import of the WebKit COM engine): the types
// that UIWebViewControl names, with the member signatures its delegates implement. A browser engine is a renderer
// and is not rebuilt here; WebViewClass (WebView.cs) lets the control's code run over a simple page loader.
using System;
using System.Runtime.InteropServices;

namespace WebKit.Interop
{
    /// <summary>
    /// These are plain managed interfaces here, so only WebViewClass calls them; in the imported
    /// type library they are ComImport interfaces with a Guid, and the COM engine calls them.
    /// </summary>
    public interface IWebFrameLoadDelegate
    {
        void didCommitLoadForFrame(WebView webView, IWebFrame frame);
        void didFinishLoadForFrame(WebView webView, IWebFrame frame);
        void didFailLoadWithError(WebView webView, WebError error, IWebFrame forFrame);
        void didFailProvisionalLoadWithError(WebView webView, WebError error, IWebFrame frame);
        void didCancelClientRedirectForFrame(WebView WebView, IWebFrame frame);
        void didChangeLocationWithinPageForFrame(WebView WebView, IWebFrame frame);
        void didClearWindowObject(WebView WebView, IntPtr context, IntPtr windowScriptObject, IWebFrame frame);
        void didReceiveIcon(WebView WebView, uint hBitmap, IWebFrame frame);
        void didReceiveServerRedirectForProvisionalLoadForFrame(WebView WebView, IWebFrame frame);
        void didReceiveTitle(WebView WebView, string title, IWebFrame frame);
        void didStartProvisionalLoadForFrame(WebView WebView, IWebFrame frame);
        void willCloseFrame(WebView WebView, IWebFrame frame);
        void willPerformClientRedirectToURL(WebView WebView, string url, double delaySeconds, DateTime fireDate, IWebFrame frame);
        void windowScriptObjectAvailable(WebView WebView, IntPtr context, IntPtr windowScriptObject);
    }

    public interface IWebUIDelegate
    {
        void addCustomMenuDrawingData(WebView sender, uint hMenu);
        int canRedo();
        int canRunModal(WebView WebView);
        void canTakeFocus(WebView sender, int forward, out int result);
        int canUndo();
        void cleanUpCustomMenuDrawingData(WebView sender, uint hMenu);
        void contextMenuItemSelected(WebView sender, IntPtr item, IPropertyBag element);
        uint contextMenuItemsForElement(WebView sender, IPropertyBag element, uint defaultItemsHMenu);
        WebView createModalDialog(WebView sender, IWebURLRequest request);
        WebView createWebViewWithRequest(WebView sender, IWebURLRequest request);
        WebDragDestinationAction dragDestinationActionMaskForDraggingInfo(WebView WebView, IDataObject draggingInfo);
        WebDragSourceAction dragSourceActionMaskForPoint(WebView WebView, ref tagPOINT point);
        void drawCustomMenuItem(WebView sender, IntPtr drawItem);
        void drawFooterInRect(WebView WebView, ref tagRECT rect, uint drawingContext, uint pageIndex, uint pageCount);
        void drawHeaderInRect(WebView WebView, ref tagRECT rect, uint drawingContext);
        string ftpDirectoryTemplatePath(WebView WebView);
        int hasCustomMenuImplementation();
        int isMenuBarVisible(WebView WebView);
        string loadExtraDefaultStyleSheet(WebView WebView);
        void makeFirstResponder(WebView sender, uint responderHWnd);
        void measureCustomMenuItem(WebView sender, IntPtr measureItem);
        void mouseDidMoveOverElement(WebView sender, IPropertyBag elementInformation, uint modifierFlags);
        void mouseDidMoveOverFrame(WebView sender, IWebFrame frame);
        void paintCustomScrollCorner(WebView WebView, ref _RemotableHandle hDC, tagRECT rect);
        void paintCustomScrollbar(WebView WebView, ref _RemotableHandle hDC, tagRECT rect, WebScrollBarControlSize size, uint state, WebScrollbarControlPart pressedPart, int vertical, float value, float proportion, uint parts);
        void printFrame(WebView WebView, IWebFrame frame);
        void redo();
        void registerUndoWithTarget(IWebUndoTarget target, string actionName, object actionArg);
        void removeAllActionsWithTarget(IWebUndoTarget target);
        int runBeforeUnloadConfirmPanelWithMessage(WebView sender, string message, IWebFrame initiatedByFrame);
        int runDatabaseSizeLimitPrompt(WebView WebView, string displayName, IWebFrame initiatedByFrame);
        void runJavaScriptAlertPanelWithMessage(WebView sender, string message);
        int runJavaScriptConfirmPanelWithMessage(WebView sender, string message);
        string runJavaScriptTextInputPanelWithPrompt(WebView sender, string message, string defaultText);
        void runModal(WebView WebView);
        void runOpenPanelForFileButtonWithResultListener(WebView sender, IWebOpenPanelResultListener resultListener);
        void setActionTitle(string actionTitle);
        void setContentRect(WebView sender, ref tagRECT contentRect);
        void setFrame(WebView sender, ref tagRECT frame);
        void setMenuBarVisible(WebView WebView, int visible);
        void setResizable(WebView sender, int resizable);
        void setStatusBarVisible(WebView sender, int visible);
        void setStatusText(WebView sender, string text);
        void setToolbarsVisible(WebView sender, int visible);
        int shouldClose(WebView sender);
        void shouldPerformAction(WebView WebView, uint itemCommandID, uint sender);
        void takeFocus(WebView sender, int forward);
        void trackCustomPopupMenu(WebView sender, uint hMenu, ref tagPOINT point);
        void undo();
        int validateUserInterfaceItem(WebView WebView, uint itemCommandID, int defaultValidation);
        int webViewAreToolbarsVisible(WebView sender);
        void webViewClose(WebView sender);
        tagRECT webViewContentRect(WebView sender);
        uint webViewFirstResponder(WebView sender);
        void webViewFocus(WebView sender);
        float webViewFooterHeight(WebView WebView);
        tagRECT webViewFrame(WebView sender);
        float webViewHeaderHeight(WebView WebView);
        int webViewIsResizable(WebView sender);
        int webViewIsStatusBarVisible(WebView sender);
        tagRECT webViewPrintingMarginRect(WebView WebView);
        void webViewShow(WebView sender);
        string webViewStatusText(WebView sender);
        void webViewUnfocus(WebView sender);
        void willPerformDragDestinationAction(WebView WebView, WebDragDestinationAction action, IDataObject draggingInfo);
        IDataObject willPerformDragSourceAction(WebView WebView, WebDragSourceAction action, ref tagPOINT point, IDataObject pasteboard);
    }

    public interface IWebFormDelegate
    {
        int doPlatformCommand(IDOMHTMLInputElement element, string command, IWebFrame frame);
        int shouldHandleEvent(IDOMHTMLInputElement element, IntPtr _event, IWebFrame frame);
        void textDidChangeInTextArea(IDOMHTMLTextAreaElement element, IWebFrame frame);
        void textDidChangeInTextField(IDOMHTMLInputElement element, IWebFrame frame);
        void textFieldDidBeginEditing(IDOMHTMLInputElement element, IWebFrame frame);
        void textFieldDidEndEditing(IDOMHTMLInputElement element, IWebFrame frame);
        void willSubmitForm(IWebFrame frame, IWebFrame sourceFrame, IDOMElement form, IPropertyBag values, IWebFormSubmissionListener listener);
    }

    public interface IWebView
    {
        IWebFrame mainFrame();
        void setFrameLoadDelegate(IWebFrameLoadDelegate d);
        void setUIDelegate(IWebUIDelegate d);
        void setFormDelegate(IWebFormDelegate d);
        void setMaintainsBackForwardList(int flag);
        void setHostWindow(uint window);
        void initWithFrame(tagRECT frame, string frameName, string groupName);
        IWebBackForwardList backForwardList();
        int goBack();
        int goForward();
        void close();
        string userAgentForURL(string url);
        void setCustomUserAgent(string userAgentString);
        void FocusView();
        void ChangeSize(int width, int height);
    }

    /// <summary>
    /// The type library import declares WebView as a coclass interface with ComImport, Guid and
    /// CoClass attributes, which lets code write new WebView(); this one has none of those
    /// attributes, so WebViewClass must be created by name.
    /// </summary>
    public interface WebView : IWebView
    {
    }

    public interface IWebFrame
    {
        void loadRequest(WebURLRequest request);
        void stopLoading();
        void reload();
        IWebDataSource dataSource();
    }

    public interface IWebDataSource
    {
        IWebURLRequest request();
    }

    public interface IWebBackForwardList
    {
        int backListCount();
        int forwardListCount();
    }

    public interface IWebURLRequest
    {
        string url();
        string HTTPMethod();
    }

    public interface IWebMutableURLRequest : IWebURLRequest
    {
        void initWithURL(string url, _WebURLRequestCachePolicy cachePolicy, double timeoutInterval);
        void setHTTPMethod(string method);
    }

    public interface IWebPreferences
    {
        IWebPreferences standardPreferences();
        void setCacheModel(WebCacheModel cacheModel);
        void setTabsToLinks(int enabled);
        void setLocalResourceStoragePath(string path);
    }

    /// <summary>
    /// This interface is empty here, like the other marker interfaces below, while the COM
    /// IPropertyBag declares Read and Write methods.
    /// </summary>
    public interface IPropertyBag { }
    public interface IDataObject { }
    public interface IWebUndoTarget { }
    public interface IWebOpenPanelResultListener { }
    public interface IDOMElement { }
    public interface IDOMHTMLInputElement : IDOMElement { }
    public interface IDOMHTMLTextAreaElement : IDOMElement { }
    public interface IWebFormSubmissionListener { }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _RemotableHandle
    {
        public int fContext;
        public IntPtr u;
    }

    public enum _WebURLRequestCachePolicy
    {
        WebURLRequestUseProtocolCachePolicy,
        WebURLRequestReloadIgnoringCacheData,
        WebURLRequestReturnCacheDataElseLoad,
        WebURLRequestReturnCacheDataDontLoad
    }

    public enum WebCacheModel
    {
        WebCacheModelDocumentViewer,
        WebCacheModelDocumentBrowser,
        WebCacheModelPrimaryWebBrowser
    }

    public enum WebDragDestinationAction
    {
        WebDragDestinationActionNone = 0,
        WebDragDestinationActionDHTML = 1,
        WebDragDestinationActionEdit = 2,
        WebDragDestinationActionLoad = 4
    }

    public enum WebDragSourceAction
    {
        WebDragSourceActionNone = 0,
        WebDragSourceActionDHTML = 1,
        WebDragSourceActionImage = 2,
        WebDragSourceActionLink = 4,
        WebDragSourceActionSelection = 8
    }

    public enum WebScrollBarControlSize
    {
        WebRegularScrollbar,
        WebSmallScrollbar,
        WebMiniScrollbar
    }

    public enum WebScrollbarControlPart
    {
        WebNoScrollPart = 0
    }
}
