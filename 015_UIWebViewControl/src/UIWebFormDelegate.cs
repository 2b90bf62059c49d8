/*
 * Turns WebKit's form callbacks into one true/false notification for editing an input field. The
 * hosting control attaches its TextBoxSelectedChanged method to the public delegate field, and
 * that method raises TextFocus once WebKit is initialized. The other form callbacks in this class
 * have empty bodies or return 0.
 */
using System;
using WebKit.Interop;

namespace UIWebViewControl
{
    class UIWebFormDelegate : IWebFormDelegate
    {
        public delegate void TextBoxSelectedChanged(bool selected);

        /// <summary>
        /// Starts null until a handler is attached; each raise checks for null first, so editing
        /// with no subscriber does nothing.
        /// </summary>
        public TextBoxSelectedChanged TextBoxSelectedChangedEvent;


        #region IWebFormDelegate Members

        public int doPlatformCommand(IDOMHTMLInputElement element, string command, IWebFrame frame)
        {
            return 0;
        }

        public int shouldHandleEvent(IDOMHTMLInputElement element, IntPtr _event, IWebFrame frame)
        {
            return 0;
        }

        public void textDidChangeInTextArea(IDOMHTMLTextAreaElement element, IWebFrame frame)
        {

        }

        public void textDidChangeInTextField(IDOMHTMLInputElement element, IWebFrame frame)
        {
        }

        /// <summary>
        /// Begin editing passes true and end editing passes false, so a subscriber can keep focus
        /// as a single flag.
        /// </summary>
        public void textFieldDidBeginEditing(IDOMHTMLInputElement element, IWebFrame frame)
        {
            if (this.TextBoxSelectedChangedEvent != null)
            {
                TextBoxSelectedChangedEvent(true);
            }
        }

        public void textFieldDidEndEditing(IDOMHTMLInputElement element, IWebFrame frame)
        {
            if (this.TextBoxSelectedChangedEvent != null)
            {
                TextBoxSelectedChangedEvent(false);
            }
        }

        public void willSubmitForm(IWebFrame frame, IWebFrame sourceFrame, IDOMElement form, IPropertyBag values, IWebFormSubmissionListener listener)
        {
        }

        #endregion
    }
}
