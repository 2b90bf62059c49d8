using Peldevio.ApplicationFramework.Common.Runtime;
using Peldevio.ApplicationFramework.Controls.Script;
using Peldevio.ApplicationFramework.Interfaces.TestAutomationFX;
using Peldevio.ApplicationFramework.Tools.Security;
using GlobalsFX = Peldevio.ApplicationFramework.Common.Runtime.GlobalsBase;

namespace Peldevio.ApplicationFramework.Tools.RunTimeTestAutomationFX
{
    /// <summary>
    /// This class implements the Security Test API Service
    /// </summary>
    public class SecurityTestAPIServiceFX : ISecurityTestAPIServiceFX
    {
        /// <summary>
        /// Gets the visibility of an object
        /// </summary>
        /// <param name="screenName">Name of the screen containing the object</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual bool GetObjectVisibility(string screenName, string objectName)
        {
            // A missing object or one that is not a ControlCFAdapter makes this throw; there is no
            // default value as in the symbol service.
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            return obj.Visible;
        }

        /// <summary>
        /// Gets the IsEnabled value of an object
        /// </summary>
        /// <param name="screenName">Name of the screen containing the object</param>
        /// <param name="objectName">Name of an object</param>
        protected virtual bool GetObjectIsEnabled(string screenName, string objectName)
        {
            ControlCFAdapter obj = GetObjectAsControlCFAdapter(screenName, objectName);
            // Tests read the enabled state here to check how security settings affect a control.
            return obj.IsEnabled;
        }

        /// <summary>
        /// Gets the logged in user
        /// </summary>
        protected virtual string GetLoggedInUser()
        {
            // Returns an empty string when no SecurityManager is registered under "Security", so a
            // missing manager and no user cannot be told apart by the result.
            var secManager = GlobalsFX.GetObject("Security", null) as SecurityManager;

            return secManager == null ? "" : secManager.CurrentUser;
        }

        /// <summary>
        /// Cast the object to ControlCfAdapter
        /// </summary>
        /// <param name="screenName">Screen Name</param>
        /// <param name="objectName">Name of an object</param>
        private static ControlCFAdapter GetObjectAsControlCFAdapter(string screenName, string objectName)
        {
            return GlobalsFX.GetObject("Globals." + screenName + "." + objectName, null) as ControlCFAdapter;
        }

        #region Explicit Interface Definitions
        // for more information see
        // http://stackoverflow.com/questions/1311353/what-is-the-purpose-of-explicit-interface-definitions
        bool ISecurityTestAPIServiceFX.GetObjectVisibility(string screenName, string objectName) { return GetObjectVisibility(screenName, objectName); }
        bool ISecurityTestAPIServiceFX.GetObjectIsEnabled(string screenName, string objectName) { return GetObjectIsEnabled(screenName, objectName); }
        string ISecurityTestAPIServiceFX.GetLoggedInUser() { return GetLoggedInUser(); }
        #endregion
    }
}
