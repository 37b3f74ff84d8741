/*
 * Collects platform-invoke declarations for reading an HDROP file list and for creating, filling
 * and querying popup menus, plus the owner-draw window message ids. Menu handles travel as the
 * HMenu struct, which marshals as a bare pointer.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using kcontextmenu;

/// <summary>
/// Declared outside any namespace, so it is reached as Helpers from every file.
/// </summary>
public class Helpers
{
    public const uint WM_DRAWITEM = 0x002B;
    public const uint WM_MEASUREITEM = 0x002C;

    /// <summary>
    /// Passing 0xFFFFFFFF as iFile returns the file count; passing a null buffer returns the name's
    /// length in characters without its terminating null, which getSelectPaths uses to size its
    /// buffer.
    /// </summary>
    [DllImport("shell32", EntryPoint = "DragQueryFile")]
    internal static extern uint DragQueryFile(
        nuint hDrop,
        nuint iFile,
        System.Text.StringBuilder buffer,
        nint cch );

    [DllImport("user32", EntryPoint = "CreatePopupMenu")]
    internal static extern HMenu CreatePopupMenu();

    //insert new item
    [DllImport("user32", EntryPoint = "InsertMenuItem")]
    internal static extern bool InsertMenuItem(HMenu hmenu, nuint uposition, nuint uflags, ref MENUITEMINFO mii);


    /// <summary>
    /// No CharSet is given, so string and StringBuilder arguments marshal as ANSI and the runtime
    /// binds the A-suffixed exports.
    /// </summary>
    [DllImport("user32", EntryPoint = "AppendMenu")]
    internal static extern bool AppendMenu(HMenu hmenu, MFMENU uflags, System.IntPtr uIDNewItemOrSubmenu, string text);

  
    [DllImport("user32", EntryPoint = "InsertMenu")]
    internal static extern bool InsertMenu(HMenu hmenu, System.IntPtr position, MFMENU uflags, IntPtr uIDNewItemOrSubmenu, string text);


    [DllImport("user32", EntryPoint = "SetMenuItemBitmaps")]
    internal static extern int SetMenuItemBitmaps(HMenu hmenu, IntPtr nPosition, MFMENU uflags, IntPtr hBitmapUnchecked, IntPtr hBitmapChecked);


    [DllImport("user32", EntryPoint = "SetMenuInfo")]
    internal static extern bool SetMenuInfo(HMenu hmenu, ref MENUINFO menuinfo);

    [DllImport("user32", EntryPoint = "DeleteMenu")]
    internal static extern bool DeleteMenu(HMenu hmenu, System.IntPtr nPosition, System.IntPtr uflags);
   

    [DllImport("user32", EntryPoint = "RemoveMenu")]
    internal static extern bool RemoveMenu(HMenu hmenu, System.IntPtr nPosition, System.IntPtr uflags);


    [DllImport("user32", EntryPoint = "GetSubMenu")]
    internal static extern HMenu GetSubMenu(HMenu hmenu, System.IntPtr nPosition);

    [DllImport("user32", EntryPoint = "GetMenuItemCount")]
    internal static extern int GetMenuItemCount(HMenu hmenu);

    [DllImport("user32", EntryPoint = "GetMenuString")]
    internal static extern int GetMenuString(HMenu hmenu, System.IntPtr nPosition, StringBuilder text, System.IntPtr nMaxCount, System.IntPtr uflags);

    [DllImport("user32", EntryPoint = "GetMenuItemID")]
    internal static extern int GetMenuItemID(HMenu hmenu, System.IntPtr nPosition);
}
