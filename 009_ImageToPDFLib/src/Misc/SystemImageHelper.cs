using System;
using System.Windows.Interop;

namespace ImageToPDFLib.Misc
{
    /// <summary>
    /// Flags are ORed together; ShellIconStateNormal is zero, so it adds nothing to a combination.
    /// </summary>
    [Flags()]
    public enum ShellIconStateConstants
    {
        ShellIconStateNormal = 0x0,
        ShellIconStateLinkOverlay = 0x8000,
        ShellIconStateSelected = 0x10000,
        ShellIconStateOpen = 0x2,
        ShellIconAddOverlays = 0x20
    }

    /// <summary>
    /// Size selector for the system image list; it is a plain value, not flags.
    /// </summary>
    public enum SystemImageListSize
    {
        LargeIcons = 0x0,
        SmallIcons = 0x1,
        ExtraLargeIcons = 0x2
    }

    /// <summary>
    /// Draw flags for an image list, combined with bitwise OR; ILD_NORMAL is zero.
    /// </summary>
    [Flags()]
    public enum ImageListDrawItemConstants
    {
        ILD_NORMAL = 0x0,
        ILD_TRANSPARENT = 0x1,
        ILD_BLEND25 = 0x2,
        ILD_SELECTED = 0x4,
        ILD_MASK = 0x10,
        ILD_IMAGE = 0x20,
        ILD_ROP = 0x40,
        ILD_PRESERVEALPHA = 0x1000,
        ILD_SCALE = 0x2000,
        ILD_DPISCALE = 0x4000
    }

    /// <summary>
    /// Draw-state flags for an image list, combined with bitwise OR.
    /// </summary>
    [Flags()]
    public enum ImageListDrawStateConstants
    {
        ILS_NORMAL = 0x00000000,
        ILS_GLOW = 0x00000001, //The icon is drawn using the colors in the system highlight color palette. 
        ILS_SHADOW = 0x00000002, //The icon is drawn with a shadow beneath it. 
        ILS_SATURATE = 0x00000004, //The icon is drawn using a saturation effect. 
        ILS_ALPHA = 0x00000008  //The icon is drawn using an alpha blending effect. 
    }
}
