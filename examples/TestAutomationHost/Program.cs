/*
 * Plays the run-time program's part so that the test services have something to report. It first
 * publishes screen objects, tools, a data tag and a recipe in GlobalsBase under dotted names. Then
 * it switches the test API on and starts the test tool. Next it queries each service through a WCF
 * client, addressing the same objects by their separate name parts. The tool is shut down in a
 * finally block, so it is stopped even when a service call throws.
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

namespace TestAutomationHost
{
    /// <summary>
    /// Example host: does the run-time program's part (publishes screen objects and tools, turns the test API on,
    /// starts and stops the tool) and calls each test service through a WCF client at the addresses of App.config.
    /// </summary>
    class Program
    {
        /// <summary>
        /// A minimal symbol item that carries only the name handed to ShowSymbol.
        /// </summary>
        class Picture : IMultiSymbolItem
        {
            public string SymbolName { get; set; }
        }

        static void Main()
        {
            // The services later read this object back as ("Screen1", "Button1") from
            // "Globals.Screen1.Button1". Its IsEnabled of false is what the security service's
            // enabled query reads.
            GlobalsBase.AddObject("Globals.Screen1.Button1", new ControlCFAdapter { Left = 10, Top = 20, Width = 120, Height = 40, Visible = true, IsEnabled = false });
            ColorControlCFAdapter shape = new ColorControlCFAdapter { Left = 200, Top = 50, Width = 80, Height = 80, Visible = true };
            shape.Fill.StartColor = Color.Orange;
            shape.Outline.StartColor = Color.Navy;
            GlobalsBase.AddObject("Globals.Screen1.Circle1", shape);
            SymbolCF symbol = new SymbolCF { LockAspectRatio = true, Stretch = false, Value = 2 };
            // The symbol itself holds the picture name and a 32x24 bitmap. Position and size come
            // from the adapter below, which wraps it through AdaptedObject.
            symbol.ShowSymbol(new Picture { SymbolName = "PumpRunning" }, new Bitmap(32, 24));
            GlobalsBase.AddObject("Globals.Screen1.Pump", new ControlCFAdapter { Left = 5, Top = 6, Width = 64, Height = 48, AdaptedObject = symbol });
            // The user set here is what GetLoggedInUser is asked for later.
            GlobalsBase.AddObject("Security", new SecurityManager { CurrentUser = "operator" });
            // The two jobs differ only in JobIsActivated. The scheduler query passes both names
            // with the "activated" filter, so their results can be compared.
            GlobalsBase.AddObject("Scheduler.NightShift", new SchedulerJob { JobIsActivated = true });
            GlobalsBase.AddObject("Scheduler.Weekend", new SchedulerJob { JobIsActivated = false });
            // Queried later as ("Controller1", "Motor") through the scheduler service.
            GlobalsBase.AddObject("Controller1.Motor", new DataItem { Value = 1 });
            Recipe recipe = new Recipe();
            recipe.RecipeItems.Add(new RecipeItem { Value = 42 });
            recipe.RecipeItems.Add(new RecipeItem { Value = "Blue" });
            GlobalsBase.AddObject("Recipe1", recipe);

            // The flag is set, and every object is published, before Startup runs.
            TestApi.IsTestApiActive = true;
            RunTimeTestToolFX tool = new RunTimeTestToolFX();
            tool.Startup();
            try
            {
                var dynamics = Client<IDynamicsTestAPIServiceFX>("Dynamics");
                Console.WriteLine("Button1: left {0} top {1} width {2} height {3} visible {4}",
                    dynamics.GetObjectLeft("Screen1", "Button1"), dynamics.GetObjectTop("Screen1", "Button1"),
                    dynamics.GetObjectWidth("Screen1", "Button1"), dynamics.GetObjectHeight("Screen1", "Button1"),
                    dynamics.GetObjectVisibility("Screen1", "Button1"));
                Console.WriteLine("Circle1: fill {0} outline {1}",
                    dynamics.GetObjectFillStartColor("Screen1", "Circle1").Name, dynamics.GetObjectOutlineStartColor("Screen1", "Circle1").Name);

                var symbols = Client<ISymbolTestAPIServiceFX>("Symbol");
                Console.WriteLine("Pump: image {0} {1}x{2}, object {3}x{4} at {5},{6}, lock aspect {7}, stretched {8}, value {9}",
                    symbols.GetCurrentImage("Screen1", "Pump"), symbols.GetCurrentSymbolWidth("Screen1", "Pump"),
                    symbols.GetCurrentSymbolHeight("Screen1", "Pump"), symbols.GetObjectWidth("Screen1", "Pump"),
                    symbols.GetObjectHeight("Screen1", "Pump"), symbols.GetObjectLeft("Screen1", "Pump"),
                    symbols.GetObjectTop("Screen1", "Pump"), symbols.IsLockAspectRatioOn("Screen1", "Pump"),
                    symbols.IsStretched("Screen1", "Pump"), symbols.GetTagValue("Screen1", "Pump"));

                var security = Client<ISecurityTestAPIServiceFX>("Security");
                Console.WriteLine("Security: user {0}, Button1 visible {1} enabled {2}", security.GetLoggedInUser(),
                    security.GetObjectVisibility("Screen1", "Button1"), security.GetObjectIsEnabled("Screen1", "Button1"));

                var scheduler = Client<ISchedulerTestAPIServiceFX>("Scheduler");
                Console.WriteLine("Scheduler: Motor {0} (set {1}), activated jobs: {2}", scheduler.GetDataValue("Controller1", "Motor"),
                    scheduler.IsDataTagValueSet("Controller1", "Motor"),
                    string.Join(", ", scheduler.AllScheduledJobs(new[] { "NightShift", "Weekend" }, "activated")));

                var recipes = Client<IRecipeTestAPIServiceFX>("Recipe");
                Console.WriteLine("Recipe1: {0}", string.Join(", ", recipes.GetRecipeItemValues("Recipe1")));
            }
            finally
            {
                tool.Shutdown();
            }
        }

        /// <summary>
        /// Each call creates a new channel factory with a basic HTTP binding. The endpoint is a
        /// fixed base address followed by the service name, for example "Dynamics".
        /// </summary>
        static T Client<T>(string service)
        {
            return new ChannelFactory<T>(new BasicHttpBinding(), "http://localhost:8731/TestApi/" + service).CreateChannel();
        }
    }
}
