using System.Collections.Generic;

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Contract consumers use to query cross references across the project; each Get call returns a
    /// List or sequence of items, and ShowReferences takes any object to display where it is
    /// referenced. GetReferences constrains T to reference types implementing ICrossReferenceItem,
    /// so callers pick the item interface matching the requested CrossReferenceTypes value.
    /// GetScreenAliasInstanceReferences yields action items keyed by the alias screen prefix before
    /// the first dot.
    /// </summary>
    public interface ICrossReferenceService
    {
        /// <summary>
        /// Gets all symbol references of objects and actions.
        /// </summary>
        List<ISymbolCrossReferenceItem> GetSymbols();
        /// <summary>
        /// Get all expression references of objects and actions.
        /// </summary>
        List<ICrossReferenceItem> GetExpressions();
        /// <summary>
        /// Gets all font references of objects.
        /// </summary>
        List<ICrossReferenceItem> GetFonts();
        /// <summary>
        /// Gets all data item references of actions.
        /// </summary>
        List<ICrossReferenceItem> GetDataItems();
        /// <summary>
        /// Gets all references with specific reference type.
        /// </summary>
        /// <param name="referenceType">The reference type.</param>
        List<T> GetReferences<T>(CrossReferenceTypes referenceType) where T : class, ICrossReferenceItem;
        /// <summary>
        /// Gets all object references of actions.
        /// </summary>
        List<IObjectCrossReferenceItem> GetObjects();
        /// <summary>
        /// Display references of objects and actions for a specific object.
        /// </summary>
        /// <param name="referencedObject">The object to display.</param>
        void ShowReferences(object referencedObject);
        /// <summary>
        /// Gets all alarm viewer references of actions.
        /// </summary>
        List<IAlarmViewerCrossReferenceItem> GetAlarmViewers();
        /// <summary>
        /// Gets all references of actions with shortcut name of alias screens.
        /// e.g.: If an action/expression uses "ScreenAlias2.ParameterAlias" the shortcurname of the
        /// action/expression source is "ScreenAlias2".
        /// </summary>
        IEnumerable<IActionCrossReferenceItem> GetScreenAliasInstanceReferences();
    }
}
