using Peldevio.ApplicationFramework.Common.Runtime;
using Peldevio.ApplicationFramework.Controls.Script;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using System.Drawing;
using GlobalsFX = Peldevio.ApplicationFramework.Common.Runtime.GlobalsBase;

namespace Peldevio.ApplicationFramework.Tools.RunTimeTestAutomationFX
{

    /// <summary>
    /// This class implements the Dynamics Test API Service
    /// </summary>
    public class DynamicsTestAPIServiceFX : IDynamicsTestAPIServiceFX
    {
        /// <summary>
        /// Gets the left of object
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectLeft(string screenName, string objectName)
        {
            // The lookup returns null when the object is missing or is not a ControlCFAdapter, so
            // this read then throws instead of returning zero.
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj.Left;
        }

        /// <summary>
        /// Gets the top of object
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectTop(string screenName, string objectName)
        {
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj.Top;
        }

        /// <summary>
        /// Gets the height of object
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectHeight(string screenName, string objectName)
        {
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj.Height;
        }

        /// <summary>
        /// Gets the width of object
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectWidth(string screenName, string objectName)
        {
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj.Width;
        }

        /// <summary>
        /// Gets the object's start color of fill
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual Color GetObjectFillStartColor(string screenName, string objectName)
        {
            // Only objects whose adapter is a ColorControlCFAdapter have fill and outline; any
            // other object gives null here and the read throws.
            ColorControlCFAdapter obj = GetObjectAsColorControlCFAdapter(screenName, objectName);
            return obj.Fill.StartColor;
        }

        /// <summary>
        /// Gets the object's start color of outline
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual Color GetObjectOutlineStartColor(string screenName, string objectName)
        {
            ColorControlCFAdapter obj = GetObjectAsColorControlCFAdapter(screenName, objectName);
            return obj.Outline.StartColor;
        }

        /// <summary>
        /// Gets the visibility of an object
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual bool GetObjectVisibility(string screenName, string objectName)
        {
            // Unlike the symbol service, a missing object is not mapped to a default value here;
            // the call fails instead.
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj.Visible;
        }

        /// <summary>
        /// Cast the object to ControlCfAdapter
        /// </summary>
        /// <param name="screenName">The name of a screen whose owner is searched</param>
        /// <param name="objectName">Name of an object</param>
        private static ControlCFAdapter GetObjectAsControlCFAdapter(string screenName, string objectName)
        {
            // Objects are addressed by a dotted path under "Globals", e.g. screen "Main" and
            // object "Button1" give "Globals.Main.Button1".
            return GlobalsFX.GetObject("Globals." + screenName + "." + objectName, null) as ControlCFAdapter;
        }

        /// <summary>
        /// Cast the object to ColorControlCFAdapter
        /// </summary>
        /// <param name="screenName">The name of a screen whose owner is searched</param>
        /// <param name="objectName">Name of an object</param>
        private static ColorControlCFAdapter GetObjectAsColorControlCFAdapter(string screenName, string objectName)
        {
            return GlobalsFX.GetObject("Globals." + screenName + "." + objectName, null) as ColorControlCFAdapter;
        }


        #region Explicit Interface Definitions
        // for more information see
        // http://stackoverflow.com/questions/1311353/what-is-the-purpose-of-explicit-interface-definitions
        
        double IDynamicsTestAPIServiceFX.GetObjectLeft(string screenName, string objectName) { return GetObjectLeft(screenName, objectName); }
        double IDynamicsTestAPIServiceFX.GetObjectTop(string screenName, string objectName) { return GetObjectTop(screenName, objectName); }
        double IDynamicsTestAPIServiceFX.GetObjectHeight(string screenName, string objectName) { return GetObjectHeight(screenName, objectName); }
        double IDynamicsTestAPIServiceFX.GetObjectWidth(string screenName, string objectName) { return GetObjectWidth(screenName, objectName); }
        Color IDynamicsTestAPIServiceFX.GetObjectFillStartColor(string screenName, string objectName) { return GetObjectFillStartColor(screenName, objectName); }
        Color IDynamicsTestAPIServiceFX.GetObjectOutlineStartColor(string screenName, string objectName) { return GetObjectOutlineStartColor(screenName, objectName); }
        bool IDynamicsTestAPIServiceFX.GetObjectVisibility(string screenName, string objectName) { return GetObjectVisibility(screenName, objectName); }
        #endregion
    }
}
