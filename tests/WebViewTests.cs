/*
 * Tests a web view control by turning each of its callbacks into a text line in a blocking queue
 * and comparing those lines, in order, with expected strings. The constructor wires the callbacks
 * and starts the renderer. Page writes HTML files into a random temporary folder and returns their
 * file URIs. Expect then pulls one line at a time, each with a timeout. xUnit builds a new
 * instance for every test, so each test gets its own control, queue and folder, and Dispose closes
 * the control afterwards.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Xunit;
using WebViewControl = UIWebViewControl.UIWebViewControl;

namespace Enterprise.Tests
{
    public class WebViewTests : IDisposable
    {
        private readonly WebViewControl view = new WebViewControl();
        /// <summary>
        /// The callbacks add to this queue and the test thread takes from it, so the order of Add
        /// calls is the order the assertions see.
        /// </summary>
        private readonly BlockingCollection<string> events = new BlockingCollection<string>();
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public WebViewTests()
        {
            Directory.CreateDirectory(folder);
            // Navigating, Navigated and Error are assigned with =, while the two history events
            // are subscribed with +=; all are in place before InitializeHTML5Renderer runs.
            view.Navigating = (s, e) => events.Add("Navigating " + e.Url.AbsoluteUri);
            view.Navigated = (s, e) => events.Add("Navigated " + e.Url.AbsoluteUri);
            // e.Url is concatenated without AbsoluteUri, so the Error expectations match its plain
            // string form.
            view.Error = (s, e) => events.Add("Error " + e.ErrorCode + " " + e.Url);
            view.CanGoBackChanged += (s, e) => events.Add("CanGoBack " + view.CanGoBack);
            view.CanGoForwardChanged += (s, e) => events.Add("CanGoForward " + view.CanGoForward);
            view.InitializeHTML5Renderer();
        }

        public void Dispose()
        {
            view.Close();
            // Waits 200 ms after Close before the next test creates another control.
            Thread.Sleep(200);
        }

        private string Page(string name, string body)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "<html><head><title>" + name + "</title></head><body>" + body + "</body></html>");
            return new Uri(path).AbsoluteUri;
        }

        private string Next()
        {
            string next;
            // Fails the test with this message if no line arrives within 5000 ms.
            Assert.True(events.TryTake(out next, 5000), "no callback from the control");
            return next;
        }

        /// <summary>
        /// Checks only as many lines as given, in strict order; any later lines stay in the queue
        /// unchecked.
        /// </summary>
        private void Expect(params string[] expected)
        {
            foreach (string e in expected)
            {
                Assert.Equal(e, Next());
            }
        }

        [Fact]
        public void NavigateReportsNavigatingAndNavigatedWithTheUrl()
        {
            string first = Page("first.html", "one");
            view.Navigate(first);
            Expect("Navigating " + first, "Navigated " + first);
            Assert.Equal(first, view.Url.AbsoluteUri);
        }

        [Fact]
        public void BackAndForwardFollowTheHistory()
        {
            string first = Page("first.html", "one"), second = Page("second.html", "two");
            view.Navigate(first);
            Expect("Navigating " + first, "Navigated " + first);
            // With one page in history GoBack returns false and queues nothing, since the next
            // lines expected are for the second page.
            Assert.False(view.GoBack());
            view.Navigate(second);
            Expect("Navigating " + second, "Navigated " + second, "CanGoBack True");

            Assert.True(view.GoBack());
            // Going back reports Navigated without Navigating, then both history flags change.
            Expect("Navigated " + first, "CanGoBack False", "CanGoForward True");
            Assert.Equal(first, view.Url.AbsoluteUri);
            Assert.True(view.GoForward());
            Expect("Navigated " + second, "CanGoBack True", "CanGoForward False");
            Assert.Equal(second, view.Url.AbsoluteUri);
        }

        [Fact]
        public void APageThatCannotBeLoadedReachesError()
        {
            string missing = new Uri(Path.Combine(folder, "missing.html")).AbsoluteUri;
            view.Navigate(missing);
            // The error code is compared exactly as the control reports it.
            Expect("Navigating " + missing, "Error -1100 " + missing);

            // An address without a scheme is reported and loaded with "http://" added.
            view.Navigate("127.0.0.1:1/missing");
            Expect("Navigating http://127.0.0.1:1/missing", "Error -1004 http://127.0.0.1:1/missing");
        }

        [Fact]
        public void ASecondControlLeavesTheFirstRunningAndDisposingEndsItsEngine()
        {
            string first = Page("first.html", "one"), second = Page("second.html", "two");
            view.Navigate(first);
            Expect("Navigating " + first, "Navigated " + first);
            view.Navigate(second);
            Expect("Navigating " + second, "Navigated " + second, "CanGoBack True");
            // A second control is created and disposed while the first still shows a page; the
            // first must keep its URL and history.
            using (new WebViewControl())
            {
                Assert.Equal(second, view.Url.AbsoluteUri);
                Assert.True(view.GoBack());
                Expect("Navigated " + first, "CanGoBack False", "CanGoForward True");
            }

            // Reads the private webkitThread field by reflection, so renaming that field makes
            // this line throw.
            Thread engine = (Thread)typeof(WebViewControl).GetField("webkitThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            view.Dispose();
            // The engine thread must end within 2000 ms of Dispose.
            Assert.True(engine.Join(2000), "the engine's thread still runs");
        }

        [Fact]
        public void ScriptAlertAndConfirmReachTheCallbacks()
        {
            view.JavaScriptAlert = (s, e) => events.Add("alert " + e.Message);
            // Setting Response to 1 answers the confirm; alert must be reported before confirm,
            // following script order.
            view.JavaScriptPrompt = (s, e) => { events.Add("confirm " + e.Message); e.Response = 1; };
            string page = Page("script.html", "<script>alert('Hello'); if (confirm(\"Go on?\")) {}</script>");
            view.Navigate(page);
            Expect("Navigating " + page, "Navigated " + page, "alert Hello", "confirm Go on?");
        }

        [Fact]
        public void TheUserAgentIsKeptAndSentWithPageRequests()
        {
            string first = Page("first.html", "one");
            view.Navigate(first);
            Expect("Navigating " + first, "Navigated " + first);
            view.UserAgent = "EnterpriseTest/1.0";
            Assert.Equal("EnterpriseTest/1.0", view.UserAgent);

            // Next(20000) gives 0 to 19999, so the port falls in 20000 to 39999.
            int port = 20000 + new Random().Next(20000);
            string address = "http://127.0.0.1:" + port + "/page";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                // The listener begins waiting before Navigate, so the request is caught as it
                // arrives.
                IAsyncResult pending = listener.BeginGetContext(null, null);
                view.Navigate(address);
                Assert.True(pending.AsyncWaitHandle.WaitOne(5000));
                HttpListenerContext context = listener.EndGetContext(pending);
                Assert.Equal("EnterpriseTest/1.0", context.Request.UserAgent);
                byte[] page = Encoding.UTF8.GetBytes("<html><body>served</body></html>");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                // The callbacks are checked only after the response is closed; CanGoBack True
                // appears because first.html is already in history.
                Expect("Navigating " + address, "Navigated " + address, "CanGoBack True");
            }
        }
    }
}
