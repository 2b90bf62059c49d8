using System.Collections.Generic;
using System.Drawing;
using System.ServiceModel;

namespace Peldevio.ApplicationFramework.Interfaces.TestAutomationFX
{
    /// <summary>Position, size, colours and visibility of a screen object, by screen and object name.</summary>
    [ServiceContract]
    public interface IDynamicsTestAPIServiceFX
    {
        [OperationContract]
        double GetObjectLeft(string screenName, string objectName);

        [OperationContract]
        double GetObjectTop(string screenName, string objectName);

        [OperationContract]
        double GetObjectHeight(string screenName, string objectName);

        [OperationContract]
        double GetObjectWidth(string screenName, string objectName);

        [OperationContract]
        Color GetObjectFillStartColor(string screenName, string objectName);

        [OperationContract]
        Color GetObjectOutlineStartColor(string screenName, string objectName);

        [OperationContract]
        bool GetObjectVisibility(string screenName, string objectName);
    }

    /// <summary>The values of a recipe's items, by recipe name.</summary>
    [ServiceContract]
    public interface IRecipeTestAPIServiceFX
    {
        [OperationContract]
        IList<object> GetRecipeItemValues(string recipeName);
    }

    /// <summary>Data tag values of a controller and the scheduled jobs in a state ("activated" or "deactivated").</summary>
    [ServiceContract]
    public interface ISchedulerTestAPIServiceFX
    {
        [OperationContract]
        int GetDataValue(string controllerName, string dataTagName);

        [OperationContract]
        bool IsDataTagValueSet(string controllerName, string dataTagName);

        [OperationContract]
        IList<string> AllScheduledJobs(IList<string> listOfAllScheduledJobs, string jobStatus);
    }

    /// <summary>Visibility and enabled state of a screen object, and the logged-in user.</summary>
    [ServiceContract]
    public interface ISecurityTestAPIServiceFX
    {
        [OperationContract]
        bool GetObjectVisibility(string screenName, string objectName);

        [OperationContract]
        bool GetObjectIsEnabled(string screenName, string objectName);

        [OperationContract]
        string GetLoggedInUser();
    }

    /// <summary>The shown image, size, position, scaling and tag value of a symbol on a screen.</summary>
    [ServiceContract]
    public interface ISymbolTestAPIServiceFX
    {
        [OperationContract]
        string GetCurrentImage(string screenName, string objectName);

        [OperationContract]
        double GetCurrentSymbolHeight(string screenName, string objectName);

        [OperationContract]
        double GetCurrentSymbolWidth(string screenName, string objectName);

        [OperationContract]
        double GetObjectHeight(string screenName, string objectName);

        [OperationContract]
        double GetObjectWidth(string screenName, string objectName);

        [OperationContract]
        double GetObjectTop(string screenName, string objectName);

        [OperationContract]
        double GetObjectLeft(string screenName, string objectName);

        [OperationContract]
        bool IsLockAspectRatioOn(string screenName, string objectName);

        [OperationContract]
        bool IsStretched(string screenName, string objectName);

        [OperationContract]
        double GetTagValue(string screenName, string objectName);
    }
}
