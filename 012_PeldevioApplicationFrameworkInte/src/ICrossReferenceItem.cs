namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>
    /// Interface for a cross reference item which is returned by the <see cref="ICrossReferenceProvider"/> or by the <see cref="CrossReferenceService"/>.
    /// </summary>
    public interface ICrossReferenceItem
    {
        /// <summary>
        /// Get the target full name
        /// </summary>
        string TargetFullName { get; }
        /// <summary>
        /// Get the target property name
        /// </summary>
        string TargetPropertyName { get; }
        /// <summary>
        /// Get the name of the object.
        /// </summary>
        string TargetName { get; }
        /// <summary>
        /// Get the name of the object in the designer tree.
        /// </summary>
        string TargetDesignerName { get; }
        /// <summary>
        /// Gets the parent object´s name (including complete namespace)
        /// </summary>
        string SourceFullName { get; }

        /// <summary>
        /// Gets the value whether this reference should be ignored by validation.
        /// </summary>
        bool IgnoreValidation { get; }
    }
}
