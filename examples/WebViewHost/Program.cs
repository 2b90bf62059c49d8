/*
 * Builds a WinForms window around the web view control and logs the control's navigation, error
 * and script callbacks. Those callbacks are posted to the window's thread with BeginInvoke. The
 * buttons call the control directly. Back and Forward start disabled and follow the control's
 * CanGoBack and CanGoForward change events. The first navigation waits for the window to be shown,
 * and closing the window closes the control.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace WebViewHost
{
    /// <summary>
    /// Example host: a window with the web view control, an address box and Back/Forward/Refresh/Stop,
    /// logging the control's callbacks. The first argument is the address to open (default: start.html beside it).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form { Text = "Web View", Width = 800, Height = 600 };
            UIWebViewControl.UIWebViewControl view = new UIWebViewControl.UIWebViewControl { Dock = DockStyle.Fill };
            TextBox address = new TextBox { Dock = DockStyle.Fill };
            ListBox log = new ListBox { Dock = DockStyle.Bottom, Height = 180 };
            FlowLayoutPanel bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
            Button back = new Button { Text = "Back", Enabled = false }, forward = new Button { Text = "Forward", Enabled = false };
            Button refresh = new Button { Text = "Refresh" }, stop = new Button { Text = "Stop" }, go = new Button { Text = "Go" };
            // The text box fills a fixed-width panel, because the flow panel does not stretch its
            // children.
            Panel addressPanel = new Panel { Width = 380, Height = 24 };
            addressPanel.Controls.Add(address);
            bar.Controls.AddRange(new Control[] { back, forward, refresh, stop, addressPanel, go });
            // The fill-docked view is added first, so it is docked last and takes the space left
            // after the bar and the log.
            form.Controls.AddRange(new Control[] { view, log, bar });

            // The control calls back on its own thread: the log is written on the window's thread.
            Action<string> write = text => form.BeginInvoke((Action)(() => log.Items.Add(text)));
            // These callbacks are assigned rather than added, so each one replaces any earlier
            // handler.
            view.Navigating = (s, e) => write("Navigating " + e.Url);
            view.Navigated = (s, e) => write("Navigated " + e.Url);
            view.Error = (s, e) => write("Error " + e.ErrorCode + " " + e.Url + ": " + e.Reason);
            view.JavaScriptAlert = (s, e) => write("alert: " + e.Message);
            // Every script confirmation is answered with 1 and logged as "yes".
            view.JavaScriptPrompt = (s, e) => { write("confirm: " + e.Message + " -> yes"); e.Response = 1; };
            view.CanGoBackChanged += (s, e) => form.BeginInvoke((Action)(() => back.Enabled = view.CanGoBack));
            view.CanGoForwardChanged += (s, e) => form.BeginInvoke((Action)(() => forward.Enabled = view.CanGoForward));

            // With a Navigating handler attached, the control takes absolute addresses only.
            Action open = () =>
            {
                // open runs from the click, key and Shown handlers on the window's thread, so it
                // writes to the log directly. Only UriFormatException is caught.
                try { view.Navigate(address.Text); }
                catch (UriFormatException e) { log.Items.Add("Not an absolute address: " + e.Message); }
            };
            go.Click += (s, e) => open();
            address.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) open(); };
            back.Click += (s, e) => view.GoBack();
            forward.Click += (s, e) => view.GoForward();
            refresh.Click += (s, e) => view.Refresh();
            stop.Click += (s, e) => view.StopLoading();
            form.FormClosing += (s, e) => view.Close();

            // Without an argument, start.html in the program folder is turned into an absolute
            // file URI.
            address.Text = args.Length > 0 ? args[0] : new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "start.html")).AbsoluteUri;
            view.InitializeHTML5Renderer();
            // Navigation starts once the form is shown, when its handle exists for the callbacks'
            // BeginInvoke.
            form.Shown += (s, e) => open();
            Application.Run(form);
        }
    }
}
