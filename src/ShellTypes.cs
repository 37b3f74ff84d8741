/*
 * Win32 shell constants and structs for the P/Invoke and COM calls between the menu code and its
 * host. CMF flags go to QueryContextMenu, GCS picks what GetCommandString writes, and MFMENU flags
 * go to InsertMenu and GetMenuString. FORMATETC is how the selection is requested:
 * Explorer.DropData.GetData refuses anything but CF_HDROP in TYMED_HGLOBAL.
 */
using System;
using System.Runtime.InteropServices;

namespace kcontextmenu
{
    #region CMF

    /// <summary>
    /// QueryContextMenu flags, values from the Win32 headers.
    /// </summary>
    [Flags]
    public enum CMF : uint
    {
        /// <summary>
        /// CMF_NORMAL is zero, so Enum.HasFlag(CMF_NORMAL) is true for every value. A plain menu is
        /// recognised by the absence of the other bits.
        /// </summary>
        CMF_NORMAL = 0x00000000,
        CMF_DEFAULTONLY = 0x00000001,
        CMF_VERBSONLY = 0x00000002,
        CMF_EXPLORE = 0x00000004,
        CMF_NOVERBS = 0x00000008
    }

    #endregion

    #region GCS

    /// <summary>
    /// GetCommandString request types.
    /// </summary>
    public enum GCS : uint
    {
        /// <summary>
        /// With HELPTEXTW the buffer is filled as UTF-16, and Explorer.HelpText reads it back with
        /// PtrToStringUni.
        /// </summary>
        VERBA = 0x00000000,
        HELPTEXTW = 0x00000005
    }

    #endregion

    #region MFMENU

    /// <summary>
    /// Menu item flags for InsertMenu and AppendMenu.
    /// </summary>
    [Flags]
    public enum MFMENU : uint
    {
        /// <summary>
        /// MF_STRING is zero, so MF_STRING | MF_BYPOSITION is just 0x400. MF_BYPOSITION makes a
        /// position argument mean the n-th item rather than a command id.
        /// </summary>
        MF_STRING = 0x00000000,
        MF_BYPOSITION = 0x00000400
    }

    #endregion

    #region MENUITEMINFO

    /// <summary>
    /// Sequential layout means field order and widths must match the native struct, so reordering
    /// or retyping a field breaks marshaling.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MENUITEMINFO
    {
        public uint cbSize;
        public uint fMask;
        public uint fType;
        public uint fState;
        public uint wID;
        public IntPtr hSubMenu;
        public IntPtr hbmpChecked;
        public IntPtr hbmpUnchecked;
        public IntPtr dwItemData;
        public string dwTypeData;
        public uint cch;
        public IntPtr hbmpItem;
    }

    #endregion

    #region MENUINFO

    [StructLayout(LayoutKind.Sequential)]
    public struct MENUINFO
    {
        public uint cbSize;
        public uint fMask;
        public uint dwStyle;
        public uint cyMax;
        public IntPtr hbrBack;
        public uint dwContextHelpID;
        public UIntPtr dwMenuData;
    }

    #endregion

    #region FORMATETC

    public enum TYMED : uint
    {
        TYMED_HGLOBAL = 1
    }

    public enum CLIPFORMAT : ushort
    {
        CF_HDROP = 15
    }

    public enum DVASPECT : uint
    {
        DVASPECT_CONTENT = 1
    }

    /// <summary>
    /// Field order follows the native FORMATETC. cfFormat and tymed are the two fields GetData
    /// checks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FORMATETC
    {
        public CLIPFORMAT cfFormat;
        public UIntPtr ptd;
        public DVASPECT dwAspect;
        public IntPtr lindex;
        public TYMED tymed;
    }

    #endregion
}
