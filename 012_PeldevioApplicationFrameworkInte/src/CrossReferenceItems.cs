namespace Peldevio.ApplicationFramework.Interfaces
{
    /// <summary>The kinds of project objects a cross reference can point at.</summary>
    public enum CrossReferenceTypes
    {
        Symbol,
        Expression,
        Font,
        DataItem,
        Screen,
        Object,
        AlarmViewer,
        Action
    }

    /// <summary>A reference to a symbol.</summary>
    public interface ISymbolCrossReferenceItem : ICrossReferenceItem
    {
    }

    /// <summary>A reference to a screen object.</summary>
    public interface IObjectCrossReferenceItem : ICrossReferenceItem
    {
    }

    /// <summary>A reference from an alarm viewer.</summary>
    public interface IAlarmViewerCrossReferenceItem : ICrossReferenceItem
    {
    }

    /// <summary>A reference made by an action, such as a screen alias instance.</summary>
    public interface IActionCrossReferenceItem : ICrossReferenceItem
    {
    }
}
