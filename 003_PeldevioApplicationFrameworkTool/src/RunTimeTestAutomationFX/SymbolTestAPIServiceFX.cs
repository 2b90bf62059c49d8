using Peldevio.ApplicationFramework.Common.Runtime;
using Peldevio.ApplicationFramework.Controls.Script;
using Peldevio.ApplicationFramework.Controls.Symbol;
using Peldevio.ApplicationFramework.Interfaces;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using System;
using System.Reflection;
using GlobalsFX = Peldevio.ApplicationFramework.Common.Runtime.GlobalsBase;
namespace Peldevio.ApplicationFramework.Tools.RunTimeTestAutomationFX
{
    /// <summary>
    /// This class implements the Symbol Test API Service
    /// </summary>
    public class SymbolTestAPIServiceFX : ISymbolTestAPIServiceFX
    {
        /// <summary>
        /// The name of the current image of a symbol
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual string GetCurrentImage(string screenName, string objectName)
        {
            // In this service a missing object or a non-symbol yields a default ("" here, 0 or
            // false elsewhere) instead of an error, so tests cannot tell absence from a real
            // default.
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            if (obj != null)
            {
                var oSymbolCF = obj.AdaptedObject as SymbolCF;
                if (oSymbolCF != null)
                {
                    // Reads the private field m_CurrentSymbolItem by reflection; if that field is
                    // renamed or removed, GetField returns null and the next line throws.
                    var fieldInfo = typeof(SymbolCF).GetField("m_CurrentSymbolItem", BindingFlags.NonPublic | BindingFlags.Instance);
                    // The field is used only when it holds an IMultiSymbolItem; otherwise the
                    // method falls through to the empty string.
                    var oSymbolItem = fieldInfo.GetValue(oSymbolCF) as IMultiSymbolItem;
                    if (oSymbolItem != null)
                    {
                        return oSymbolItem.SymbolName;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// The height of the current image of a symbol
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetCurrentSymbolHeight(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            if (obj != null)
            {
                var oSymbolCF = obj.AdaptedObject as SymbolCF;
                if (oSymbolCF != null)
                {
                    // These are the pixel dimensions of the bitmap currently shown, which can
                    // differ from the object's own size when the symbol is stretched or keeps its
                    // aspect ratio.
                    return oSymbolCF.CurrentBitmap.Height;
                }
            }
            return 0;
        }

        /// <summary>
        /// The width of the current image of a symbol
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetCurrentSymbolWidth(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            if (obj != null)
            {
                var oSymbolCF = obj.AdaptedObject as SymbolCF;
                if (oSymbolCF != null)
                {
                    return oSymbolCF.CurrentBitmap.Width;
                }
            }
            return 0;
        }

        /// <summary>
        /// The left of a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectLeft(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            // A missing object reports 0, which is also a valid position, so tests must check that
            // the object exists some other way.
            return obj != null ? obj.Left : 0;
        }

        /// <summary>
        /// The top of a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectTop(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj != null ? obj.Top : 0;
        }

        /// <summary>
        /// The height of a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectHeight(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj != null ? obj.Height : 0;
        }

        /// <summary>
        /// The width of a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetObjectWidth(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj != null ? obj.Width : 0;
        }

        /// <summary>
        /// The lock aspect ratio property of a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual bool IsLockAspectRatioOn(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            if (obj != null)
            {
                var oSymbolCF = obj.AdaptedObject as SymbolCF;
                if (oSymbolCF != null)
                {
                    return oSymbolCF.LockAspectRatio;
                }
            }
            return false;
        }

        /// <summary>
        /// The stretch property of a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual bool IsStretched(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            if (obj != null)
            {
                var oSymbolCF = obj.AdaptedObject as SymbolCF;
                if (oSymbolCF != null)
                {
                    return oSymbolCF.Stretch;
                }
            }
            return false;
        }

        /// <summary>
        /// The Value of TagName a screen item
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual double GetTagValue(string screenName, string objectName)
        {
            var obj = GetObjectAsControlCFAdapter(screenName, objectName);
            if (obj != null)
            {
                var oSymbolCF = obj.AdaptedObject as SymbolCF;
                if (oSymbolCF != null)
                {
                    // Returns the symbol's own Value property, not a lookup of a tag by name.
                    return oSymbolCF.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Cast the object to ControlCfAdapter
        /// </summary>
        /// <param name="screenName">The name of a screen whose owner is searched</param>
        /// <param name="objectName">Name of an object</param>
        private static ControlCFAdapter GetObjectAsControlCFAdapter(string screenName, string objectName)
        {
            return GlobalsFX.GetObject("Globals." + screenName + "." + objectName, null) as ControlCFAdapter;
        }

        #region Explicit Interface Definitions
        // for more information see
        // http://stackoverflow.com/questions/1311353/what-is-the-purpose-of-explicit-interface-definitions
        string ISymbolTestAPIServiceFX.GetCurrentImage(string screenName, string objectName) { return GetCurrentImage(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetCurrentSymbolHeight(string screenName, string objectName) { return GetCurrentSymbolHeight(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetCurrentSymbolWidth(string screenName, string objectName) { return GetCurrentSymbolWidth(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetObjectHeight(string screenName, string objectName) { return GetObjectHeight(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetObjectWidth(string screenName, string objectName) { return GetObjectWidth(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetObjectTop(string screenName, string objectName) { return GetObjectTop(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetObjectLeft(string screenName, string objectName) { return GetObjectLeft(screenName, objectName); }
        bool ISymbolTestAPIServiceFX.IsLockAspectRatioOn(string screenName, string objectName) { return IsLockAspectRatioOn(screenName, objectName); }
        bool ISymbolTestAPIServiceFX.IsStretched(string screenName, string objectName) { return IsStretched(screenName, objectName); }
        double ISymbolTestAPIServiceFX.GetTagValue(string screenName, string objectName) { return GetTagValue(screenName, objectName); }
        #endregion
    }
}
