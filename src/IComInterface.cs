/*
 * Re-declares the shell's context-menu and extension-init COM interfaces so managed classes can
 * implement them. Each is IUnknown-based, so the runtime calls methods by vtable slot, and the
 * Guid and the member order must match the shell's definitions exactly. For that reason
 * IContextMenu2 and IContextMenu3 repeat every inherited method first.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace kcontextmenu
{

    #region IContextMenu

    [ComVisible(true), ComImport]
    [Guid("000214E4-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IContextMenu
    {
        /// <summary>
        /// PreserveSig hands the returned int straight back as the HRESULT, so the implementation
        /// chooses that value itself.
        /// </summary>
        [PreserveSig]
        int QueryContextMenu(HMenu hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);
        /// <summary>
        /// Without PreserveSig, a normal return means S_OK and an escaping exception becomes a
        /// failure HRESULT.
        /// </summary>
        void InvokeCommand(IntPtr pici);
        /// <summary>
        /// Takes the output buffer as a raw pointer, which KContextMenu fills with Marshal.Copy;
        /// the later interfaces marshal it as an ANSI StringBuilder instead.
        /// </summary>
        void GetCommandString(uint idcmd, GCS uflags, uint reserved, IntPtr commandstring, int cchMax);
    }


    #endregion

    #region IContextMenu2

    [ComVisible(true), ComImport]
    [Guid("000214f4-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IContextMenu2
    {
        [PreserveSig]
        int QueryContextMenu(HMenu hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);
        void InvokeCommand(IntPtr pici);
        [PreserveSig]
        int GetCommandString(uint idcmd, GCS uflags, uint reserved, [MarshalAs(UnmanagedType.LPStr)]StringBuilder commandstring, int cchMax);
        [PreserveSig]
        int HandleMenuMsg(uint uMsg, IntPtr wParam, IntPtr lParam);
    }

    #endregion

    #region IContextMenu3

    [ComVisible(true), ComImport]
    [Guid("bcfce0a0-ec17-11d0-8d10-00a0c90f2719")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IContextMenu3
    {
        [PreserveSig]
        int QueryContextMenu(HMenu hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags);
        void InvokeCommand(IntPtr pici);
        [PreserveSig]
        int GetCommandString(uint idcmd, GCS uflags, uint reserved, [MarshalAs(UnmanagedType.LPStr)]StringBuilder commandstring, int cchMax);
        [PreserveSig]
        int HandleMenuMsg(uint uMsg, IntPtr wParam, IntPtr lParam);
        [PreserveSig]
        int HandleMenuMsg2(uint uMsg, IntPtr wParam, IntPtr lParam, out IntPtr plResult);
    }

    #endregion

    #region IShellExtInit

    [ComVisible(true), ComImport]
    [Guid("000214e8-0000-0000-c000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IShellExtInit
    {
        [PreserveSig]
        int Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID);
    }

    #endregion

}
