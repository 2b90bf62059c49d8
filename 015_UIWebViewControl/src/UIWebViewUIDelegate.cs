/*
 * Implements WebKit's UI callback interface so the view can be hosted without any browser chrome.
 * JavaScript alert and confirm panels go to two public delegate fields. Most other callbacks have
 * empty bodies or return a fixed value: 0, null, an empty string, an empty rectangle or the page's
 * default text. The hosting control attaches its JavaScriptAlertEvent and JavaScriptPromptEvent
 * methods to those fields before passing this object to setUIDelegate. Those methods raise the
 * control's JavaScriptAlert and JavaScriptPrompt only while WebKit is initialized.
 */
using System;
using WebKit.Interop;

namespace UIWebViewControl
{
    class UIWebViewUIDelegate : IWebUIDelegate
    {

        // Event delegates
        //
        public delegate void JavaScriptAlertHandler(WebView sender, string message);
        /// <summary>
        /// Returns the page's answer as an int. The control's handler returns the Response set on
        /// its event args, or 0 when nothing is subscribed or WebKit is not initialized.
        /// </summary>
        public delegate int JavaScriptPromptHandler(WebView sender, string message);
        
        /// <summary>
        /// Both fields start null and are checked before each call, so a panel with no handler
        /// attached is passed over.
        /// </summary>
        public JavaScriptAlertHandler JavaScriptAlertHandlerEvent;
        public JavaScriptPromptHandler JavaScriptPromptHandlerEvent;

        #region IWebUIDelegate Members

        public void addCustomMenuDrawingData(WebView sender, uint hMenu)
        {
        }

        public int canRedo()
        {
            return 0;
        }

        public int canRunModal(WebView WebView)
        {
            return 0;
        }

        /// <summary>
        /// The answer goes back through the out parameter, which is set to 0 on every call whatever
        /// the direction in forward.
        /// </summary>
        public void canTakeFocus(WebView sender, int forward, out int result)
        {
            result = 0;
        }

        public int canUndo()
        {
            return 0;
        }

        public void cleanUpCustomMenuDrawingData(WebView sender, uint hMenu)
        {
            
        }

        public void contextMenuItemSelected(WebView sender, IntPtr item, IPropertyBag element)
        {
        }

        /// <summary>
        /// Returns 0 rather than the defaultItemsHMenu handle that was passed in.
        /// </summary>
        public uint contextMenuItemsForElement(WebView sender, IPropertyBag element, uint defaultItemsHMenu)
        {
            return 0;
        }

        /// <summary>
        /// Returning null from this method and from createWebViewWithRequest gives WebKit no new
        /// view for a dialog or a new window to open in.
        /// </summary>
        public WebView createModalDialog(WebView sender, IWebURLRequest request)
        {
            return null;
        }

        public WebView createWebViewWithRequest(WebView sender, IWebURLRequest request)
        {
            return null;
        }

        public WebDragDestinationAction dragDestinationActionMaskForDraggingInfo(WebView WebView, IDataObject draggingInfo)
        {
            return 0;
        }

        public WebDragSourceAction dragSourceActionMaskForPoint(WebView WebView, ref tagPOINT point)
        {
            return 0;
        }

        public void drawCustomMenuItem(WebView sender, IntPtr drawItem)
        {
            
        }

        public void drawFooterInRect(WebView WebView, ref tagRECT rect, uint drawingContext, uint pageIndex, uint pageCount)
        {
        }

        public void drawHeaderInRect(WebView WebView, ref tagRECT rect, uint drawingContext)
        {                                    
        }

        public string ftpDirectoryTemplatePath(WebView WebView)
        {
            return String.Empty;
        }

        public int hasCustomMenuImplementation()
        {
            return 0;
        }

        public int isMenuBarVisible(WebView WebView)
        {
            return 0;
        }

        public string loadExtraDefaultStyleSheet(WebView WebView)
        {
            return String.Empty;
        }

        public void makeFirstResponder(WebView sender, uint responderHWnd)
        {
        }
        
        public void measureCustomMenuItem(WebView sender, IntPtr measureItem)
        {
        }

        public void mouseDidMoveOverElement(WebView sender, IPropertyBag elementInformation, uint modifierFlags)
        {
        }

        public void mouseDidMoveOverFrame(WebView sender, IWebFrame frame)
        {
        }

        public void paintCustomScrollCorner(WebView WebView, ref _RemotableHandle hDC, tagRECT rect)
        {
        }

        public void paintCustomScrollbar(WebView WebView, ref _RemotableHandle hDC, tagRECT rect, WebScrollBarControlSize size, uint state, WebScrollbarControlPart pressedPart, int vertical, float value, float proportion, uint parts)
        {
        }

        public void printFrame(WebView WebView, IWebFrame frame)
        {
        }

        public void redo()
        {
        }

        public void registerUndoWithTarget(IWebUndoTarget target, string actionName, object actionArg)
        {
        }

        public void removeAllActionsWithTarget(IWebUndoTarget target)
        {
        }

        public int runBeforeUnloadConfirmPanelWithMessage(WebView sender, string message, IWebFrame initiatedByFrame)
        {
            return 0;
        }

        /// <summary>
        /// Returns 1, unlike most of the int callbacks in this class, which return 0.
        /// </summary>
        public int runDatabaseSizeLimitPrompt(WebView WebView, string displayName, IWebFrame initiatedByFrame)
        {
            return 1;
        }

        /// <summary>
        /// The alert text goes to the control's JavaScriptAlertEvent, which raises JavaScriptAlert
        /// with the sending view and the message; nothing is returned to the page.
        /// </summary>
        public void runJavaScriptAlertPanelWithMessage(WebView sender, string message)
        {
            if (this.JavaScriptAlertHandlerEvent != null)
            {
                this.JavaScriptAlertHandlerEvent(sender, message);
            }
        }

        /// <summary>
        /// Confirm panels are routed to the prompt handler, so JavaScriptPrompt subscribers decide
        /// the reply by setting Response on the event args; with no handler attached the result is
        /// 0.
        /// </summary>
        public int runJavaScriptConfirmPanelWithMessage(WebView sender, string message)
        {
            if (this.JavaScriptPromptHandlerEvent != null)
            {
                return this.JavaScriptPromptHandlerEvent(sender, message);
            }
            return 0;
        }

        /// <summary>
        /// No input panel is shown; the page gets back its own default text, so prompt('Name?',
        /// 'guest') yields 'guest'.
        /// </summary>
        public string runJavaScriptTextInputPanelWithPrompt(WebView sender, string message, string defaultText)
        {
            return defaultText;
        }

        public void runModal(WebView WebView)
        {
            
        }

        /// <summary>
        /// The body is empty, so the result listener passed in is never called from here.
        /// </summary>
        public void runOpenPanelForFileButtonWithResultListener(WebView sender, IWebOpenPanelResultListener resultListener)
        {
        }

        public void setActionTitle(string actionTitle)
        {
        }

        public void setContentRect(WebView sender, ref tagRECT contentRect)
        {
        }

        public void setFrame(WebView sender, ref tagRECT frame)
        {
        }
        
        public void setMenuBarVisible(WebView WebView, int visible)
        {
        }

        public void setResizable(WebView sender, int resizable)
        {
        }

        public void setStatusBarVisible(WebView sender, int visible)
        {
        }

        public void setStatusText(WebView sender, string text)
        {
        }

        public void setToolbarsVisible(WebView sender, int visible)
        {
        }

        /// <summary>
        /// Returns 0 on every call, whatever the sender.
        /// </summary>
        public int shouldClose(WebView sender)
        {
            return 0;
        }

        public void shouldPerformAction(WebView WebView, uint itemCommandID, uint sender)
        {
        }

        public void takeFocus(WebView sender, int forward)
        {
        }

        public void trackCustomPopupMenu(WebView sender, uint hMenu, ref tagPOINT point)
        {
        }

        public void undo()
        {
        }

        /// <summary>
        /// Returns 0 whatever defaultValidation says, so the default answer passed in is not used.
        /// </summary>
        public int validateUserInterfaceItem(WebView WebView, uint itemCommandID, int defaultValidation)
        {
            return 0;
        }

        public int webViewAreToolbarsVisible(WebView sender)
        {
            return 0;
        }

        public void webViewClose(WebView sender)
        {
        }

        /// <summary>
        /// A new tagRECT has all four edges at 0; webViewFrame and webViewPrintingMarginRect return
        /// the same empty rectangle.
        /// </summary>
        public tagRECT webViewContentRect(WebView sender)
        {
            return new tagRECT();
        }

        public uint webViewFirstResponder(WebView sender)
        {
            return 0;
        }

        public void webViewFocus(WebView sender)
        {
        }

        public float webViewFooterHeight(WebView WebView)
        {
            return 0;
        }

        public tagRECT webViewFrame(WebView sender)
        {
            return new tagRECT();
        }

        public float webViewHeaderHeight(WebView WebView)
        {
            return 0;
        }

        /// <summary>
        /// One of two int callbacks in this class that return 1 rather than 0.
        /// </summary>
        public int webViewIsResizable(WebView sender)
        {
            return 1;
        }

        public int webViewIsStatusBarVisible(WebView sender)
        {
            return 0;
        }

        public tagRECT webViewPrintingMarginRect(WebView WebView)
        {
            return new tagRECT();
        }

        public void webViewShow(WebView sender)
        {
        }

        public string webViewStatusText(WebView sender)
        {
            return String.Empty;
        }

        public void webViewUnfocus(WebView sender)
        {
        }

        public void willPerformDragDestinationAction(WebView WebView, WebDragDestinationAction action, IDataObject draggingInfo)
        {
        }

        /// <summary>
        /// Returns null rather than the pasteboard object that was passed in.
        /// </summary>
        public IDataObject willPerformDragSourceAction(WebView WebView, WebDragSourceAction action, ref tagPOINT point, IDataObject pasteboard)
        {
            return null;
        }

        #endregion

        #region IWebUIDelegate Members


        /// <summary>
        /// A second pair of overloads that take the concrete WebURLRequest class; like the
        /// IWebURLRequest versions above, both return null.
        /// </summary>
        public WebView createModalDialog(WebView sender, WebURLRequest request)
        {
            return null;
        }

        public WebView createWebViewWithRequest(WebView sender, WebURLRequest request)
        {
            return null;
        }

        #endregion
    }
}
