using System.Collections.Generic;

namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Interface for the <see cref="CrossReferenceManager"/> which is using this inteface to get all cross references from some manager (e.g. <see cref="ObjectManager"/>).
    /// </summary>
    public interface ICrossReferenceProvider
    {
        /// <summary>
        /// Gets a list of all symbols.
        /// </summary>
        /// <returns></returns>
        List<ISymbolCrossReferenceItem> GetSymbols();
        /// <summary>
        /// Gets a list of all expressions.
        /// </summary>
        List<ICrossReferenceItem> GetExpressions();
        /// <summary>
        /// Gets a list of all fonts.
        /// </summary>
        List<ICrossReferenceItem> GetFonts();
        /// <summary>
        /// Gets a list of all dataItems.
        /// </summary>
        List<ICrossReferenceItem> GetDataItems();
        /// <summary>
        /// Gets a list of all screens.
        /// </summary>
        List<ICrossReferenceItem> GetScreens();
        /// <summary>
        /// Gets a list of all references with specific reference type.
        /// </summary>
        /// <param name="referenceType">the reference type.</param>
        List<T> GetReferences<T>(CrossReferenceTypes referenceType) where T : class, ICrossReferenceItem;
        /// <summary>
        /// Gets a list of all objects.
        /// </summary>
        List<IObjectCrossReferenceItem> GetObjects();

        /// <summary>
        /// Initializes all settings for the CrossReferenceManager.
        /// </summary>
        void InitializeCrossReferenceManager();
        /// <summary>
        /// Gets a list of all alarm viewers.
        /// </summary>
        List<IAlarmViewerCrossReferenceItem> GetAlarmViewers();
    }
}
