/*
 * Starts the runtime test tool's WCF hosts and queries them as an outside client would. Each
 * service must answer from objects registered in GlobalsBase under dotted names such as
 * Globals.Main.Button. The constructor registers a button and a circle, switches the test API on
 * and starts the hosts, and Dispose shuts them down, so every test runs against freshly started
 * hosts. Clients are created per call from a ChannelFactory with a basic HTTP binding.
 */
using System;
using System.Drawing;
using System.ServiceModel;
using Peldevio.ApplicationFramework.Common.Runtime;
using Peldevio.ApplicationFramework.Controls.Script;
using Peldevio.ApplicationFramework.Controls.Symbol;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using Peldevio.ApplicationFramework.Tools.OpcClient;
using Peldevio.ApplicationFramework.Tools.Recipe;
using Peldevio.ApplicationFramework.Tools.RunTimeFXTestTool;
using Peldevio.ApplicationFramework.Tools.Scheduler;
using Peldevio.ApplicationFramework.Tools.Security;
using Peldevio.ApplicationFramework.Tools.Test;
using Xunit;

namespace Enterprise.Tests
{
    // The services' endpoints come from this test assembly's App.config (localhost:18731).
    public class TestAutomationTests : IDisposable
    {
        /// <summary>
        /// Minimal IMultiSymbolItem that supplies only the symbol name the symbol control is asked
        /// to show.
        /// </summary>
        private class Picture : IMultiSymbolItem
        {
            public string SymbolName { get; set; }
        }

        private readonly RunTimeTestToolFX tool = new RunTimeTestToolFX();

        public TestAutomationTests()
        {
            // Queries pass a screen name and an object name, and Main plus Button are expected to
            // resolve to Globals.Main.Button. Visible is true while IsEnabled is false, so the
            // security test can tell those two answers apart.
            GlobalsBase.AddObject("Globals.Main.Button", new ControlCFAdapter { Left = 10, Top = 20, Width = 120, Height = 40, Visible = true, IsEnabled = false });
            ColorControlCFAdapter shape = new ColorControlCFAdapter { Visible = false };
            shape.Fill.StartColor = Color.Orange;
            shape.Outline.StartColor = Color.Navy;
            GlobalsBase.AddObject("Globals.Main.Circle", shape);
            // The flag is set before Startup; the last test shows that Startup with the flag off
            // opens no hosts.
            TestApi.IsTestApiActive = true;
            tool.Startup();
        }

        public void Dispose()
        {
            tool.Shutdown();
        }

        /// <summary>
        /// The channel uses a binding built here and an address made from the service name, so both
        /// must match the host's endpoint noted above.
        /// </summary>
        private static T Client<T>(string service)
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), "http://localhost:18731/TestApi/" + service).CreateChannel();
        }

        [Fact]
        public void DynamicsServiceAnswersWithTheObjectsGeometryAndColours()
        {
            var dynamics = Client<IDynamicsTestAPIServiceFX>("Dynamics");
            // The integer geometry set in the constructor comes back from the service as doubles.
            Assert.Equal(new[] { 10.0, 20, 120, 40 }, new[] { dynamics.GetObjectLeft("Main", "Button"), dynamics.GetObjectTop("Main", "Button"),
                dynamics.GetObjectWidth("Main", "Button"), dynamics.GetObjectHeight("Main", "Button") });
            Assert.True(dynamics.GetObjectVisibility("Main", "Button"));
            // Colours are compared through ToArgb because a Color made from a known name does not
            // equal one rebuilt from ARGB values under Color's own equality.
            Assert.Equal(Color.Orange.ToArgb(), dynamics.GetObjectFillStartColor("Main", "Circle").ToArgb());
            Assert.Equal(Color.Navy.ToArgb(), dynamics.GetObjectOutlineStartColor("Main", "Circle").ToArgb());
        }

        [Fact]
        public void AScreenObjectThatDoesNotExistIsAFaultOrAnEmptyAnswer()
        {
            // The services answer a missing object differently: Dynamics and Scheduler raise a
            // fault, while Symbol returns an empty image name and a zero width.
            Assert.ThrowsAny<FaultException>(() => Client<IDynamicsTestAPIServiceFX>("Dynamics").GetObjectLeft("Main", "Missing"));
            var symbols = Client<ISymbolTestAPIServiceFX>("Symbol");
            Assert.Equal("", symbols.GetCurrentImage("Main", "Missing"));
            Assert.Equal(0, symbols.GetObjectWidth("Main", "Missing"));
            Assert.ThrowsAny<FaultException>(() => Client<ISchedulerTestAPIServiceFX>("Scheduler").IsDataTagValueSet("Plc", "Missing"));
        }

        [Fact]
        public void SymbolServiceAnswersWithTheShownImage()
        {
            // The bitmap's 32 x 24 is expected back as the symbol size, the adapter's 64 x 48 as
            // the object size, and Value 2.5 as the tag value. AdaptedObject is what ties the
            // adapter to the symbol control.
            SymbolCF symbol = new SymbolCF { LockAspectRatio = true, Stretch = true, Value = 2.5 };
            symbol.ShowSymbol(new Picture { SymbolName = "PumpRunning" }, new Bitmap(32, 24));
            GlobalsBase.AddObject("Globals.Main.Pump", new ControlCFAdapter { Left = 5, Top = 6, Width = 64, Height = 48, AdaptedObject = symbol });

            var symbols = Client<ISymbolTestAPIServiceFX>("Symbol");
            Assert.Equal("PumpRunning", symbols.GetCurrentImage("Main", "Pump"));
            Assert.Equal(new[] { 32.0, 24, 64, 48, 5, 6, 2.5 }, new[] { symbols.GetCurrentSymbolWidth("Main", "Pump"),
                symbols.GetCurrentSymbolHeight("Main", "Pump"), symbols.GetObjectWidth("Main", "Pump"), symbols.GetObjectHeight("Main", "Pump"),
                symbols.GetObjectLeft("Main", "Pump"), symbols.GetObjectTop("Main", "Pump"), symbols.GetTagValue("Main", "Pump") });
            Assert.True(symbols.IsLockAspectRatioOn("Main", "Pump"));
            Assert.True(symbols.IsStretched("Main", "Pump"));
        }

        [Fact]
        public void SecurityServiceAnswersWithTheUserAndTheObjectsState()
        {
            var security = Client<ISecurityTestAPIServiceFX>("Security");
            // Before a Security object is registered, the logged-in user is empty. Registering a
            // SecurityManager later changes the answer without restarting the hosts, so each call
            // reads GlobalsBase afresh.
            Assert.Equal("", security.GetLoggedInUser());
            GlobalsBase.AddObject("Security", new SecurityManager { CurrentUser = "operator" });
            Assert.Equal("operator", security.GetLoggedInUser());
            Assert.True(security.GetObjectVisibility("Main", "Button"));
            Assert.False(security.GetObjectIsEnabled("Main", "Button"));
        }

        [Fact]
        public void SchedulerServiceAnswersWithTagValuesAndJobsInAState()
        {
            // Tags live under Plc and jobs under Scheduler. Motor's value 1 counts as set, while
            // Level's 7 makes IsDataTagValueSet raise a fault rather than return false;
            // GetDataValue still returns 7.
            GlobalsBase.AddObject("Plc.Motor", new DataItem { Value = 1 });
            GlobalsBase.AddObject("Plc.Level", new DataItem { Value = 7 });
            GlobalsBase.AddObject("Scheduler.Night", new SchedulerJob { JobIsActivated = true });
            GlobalsBase.AddObject("Scheduler.Weekend", new SchedulerJob { JobIsActivated = false });

            var scheduler = Client<ISchedulerTestAPIServiceFX>("Scheduler");
            Assert.Equal(7, scheduler.GetDataValue("Plc", "Level"));
            Assert.True(scheduler.IsDataTagValueSet("Plc", "Motor"));
            Assert.ThrowsAny<FaultException>(() => scheduler.IsDataTagValueSet("Plc", "Level"));
            // AllScheduledJobs filters the given names by the state word: "activated" yields Night
            // and "deactivated" yields Weekend.
            Assert.Equal(new[] { "Night" }, scheduler.AllScheduledJobs(new[] { "Night", "Weekend" }, "activated"));
            Assert.Equal(new[] { "Weekend" }, scheduler.AllScheduledJobs(new[] { "Night", "Weekend" }, "deactivated"));
        }

        [Fact]
        public void RecipeServiceAnswersWithTheItemValuesAsText()
        {
            Recipe recipe = new Recipe();
            recipe.RecipeItems.Add(new RecipeItem { Value = 42 });
            recipe.RecipeItems.Add(new RecipeItem { Value = "Blue" });
            GlobalsBase.AddObject("Recipes.Paint", recipe);

            // Items are expected back in insertion order, each turned into text, so the integer 42
            // arrives as "42".
            Assert.Equal(new object[] { "42", "Blue" }, Client<IRecipeTestAPIServiceFX>("Recipe").GetRecipeItemValues("Recipes.Paint"));
        }

        [Fact]
        public void StopClosesTheHostsAndAnInactiveTestApiOpensNone()
        {
            // Shutdown closes the hosts, so a call fails with a communication error, and Startup
            // with the flag off must leave them closed. Dispose still calls Shutdown after this
            // test.
            tool.Shutdown();
            Assert.ThrowsAny<CommunicationException>(() => Client<ISecurityTestAPIServiceFX>("Security").GetLoggedInUser());

            TestApi.IsTestApiActive = false;
            tool.Startup();
            Assert.ThrowsAny<CommunicationException>(() => Client<ISecurityTestAPIServiceFX>("Security").GetLoggedInUser());
        }
    }
}
