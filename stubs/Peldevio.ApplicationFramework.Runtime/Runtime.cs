// Plain stand-ins for the HMI run-time program that loads its tools (the host is not rebuilt): the object
// registry that screens, controllers and tools publish their objects to, the tool base class with its life
// cycle, the test API switch, and the screen objects and tools that the test automation services read.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using Peldevio.ApplicationFramework.Common.Designer;
using Peldevio.ApplicationFramework.Interfaces;

namespace Peldevio.ApplicationFramework.Common.Runtime
{
    /// <summary>The run-time objects by full name, such as "Globals.Screen1.Button1" or "Security".</summary>
    public static class GlobalsBase
    {
        private static readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>Publishes an object under its full name.</summary>
        public static void AddObject(string fullName, object value)
        {
            lock (objects)
            {
                objects[fullName] = value;
            }
        }

        /// <summary>The object of that full name, or <paramref name="defaultValue"/> when there is none.</summary>
        public static object GetObject(string fullName, object defaultValue)
        {
            lock (objects)
            {
                object value;
                return objects.TryGetValue(fullName, out value) ? value : defaultValue;
            }
        }
    }
}

namespace Peldevio.ApplicationFramework.Common
{
    /// <summary>A tool of the run-time program: the program initializes and runs it at start and stops it at exit.</summary>
    public abstract class ToolBase
    {
        public string Name { get; set; }

        /// <summary>What the run-time program does when it starts a tool.</summary>
        public void Startup()
        {
            Init();
            Run();
        }

        /// <summary>What the run-time program does when it ends.</summary>
        public void Shutdown()
        {
            Stop();
        }

        protected virtual void Init()
        {
        }

        protected virtual void Run()
        {
        }

        protected virtual void Stop()
        {
        }
    }
}

namespace Peldevio.ApplicationFramework.Common.Designer
{
    /// <summary>An ordered collection of project items.</summary>
    public class ItemCollection<T> : Collection<T>
    {
    }
}

namespace Peldevio.ApplicationFramework.Tools.Test
{
    /// <summary>Whether the run-time program was started with test automation on.</summary>
    public static class TestApi
    {
        public static bool IsTestApiActive { get; set; }
    }
}

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>One image of a multi-picture symbol.</summary>
    public interface IMultiSymbolItem
    {
        string SymbolName { get; }
    }
}

namespace Peldevio.ApplicationFramework.Controls.Script
{
    /// <summary>The script view of a screen object.</summary>
    public class ControlCFAdapter
    {
        public bool Visible { get; set; }
        public bool IsEnabled { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        /// <summary>The screen object itself, such as a SymbolCF.</summary>
        public object AdaptedObject { get; set; }
    }

    /// <summary>A colour gradient of a shape; the start colour is its main colour.</summary>
    public class GradientColorCF
    {
        public Color StartColor { get; set; }
    }

    /// <summary>The script view of a shape with a fill and an outline.</summary>
    public class ColorControlCFAdapter : ControlCFAdapter
    {
        public ColorControlCFAdapter()
        {
            Fill = new GradientColorCF();
            Outline = new GradientColorCF();
        }

        public GradientColorCF Fill { get; private set; }
        public GradientColorCF Outline { get; private set; }
    }
}

namespace Peldevio.ApplicationFramework.Controls.Symbol
{
    /// <summary>A symbol on a screen: shows one image of its symbol items.</summary>
    public class SymbolCF
    {
        private IMultiSymbolItem m_CurrentSymbolItem;

        public Bitmap CurrentBitmap { get; private set; }
        public bool LockAspectRatio { get; set; }
        public bool Stretch { get; set; }
        public double Value { get; set; }

        /// <summary>Shows the image of a symbol item.</summary>
        public void ShowSymbol(IMultiSymbolItem item, Bitmap bitmap)
        {
            m_CurrentSymbolItem = item;
            CurrentBitmap = bitmap;
        }
    }
}

namespace Peldevio.ApplicationFramework.Tools.Security
{
    /// <summary>The security tool: who is logged in.</summary>
    public class SecurityManager
    {
        public string CurrentUser { get; set; }
    }
}

namespace Peldevio.ApplicationFramework.Tools.Scheduler
{
    /// <summary>A job of the scheduler tool.</summary>
    public class SchedulerJob
    {
        public bool JobIsActivated { get; set; }
    }
}

namespace Peldevio.ApplicationFramework.Tools.OpcClient
{
    /// <summary>A data tag of a controller.</summary>
    public class DataItem
    {
        public object Value { get; set; }
    }
}

namespace Peldevio.ApplicationFramework.Tools.Recipe
{
    /// <summary>A recipe of the recipe tool: its items in order.</summary>
    public class Recipe
    {
        public Recipe()
        {
            RecipeItems = new ItemCollection<RecipeItem>();
        }

        public ItemCollection<RecipeItem> RecipeItems { get; private set; }
    }

    /// <summary>One value of a recipe.</summary>
    public class RecipeItem
    {
        public object Value { get; set; }
    }
}
