using System;
using System.Runtime.InteropServices;

namespace kcontextmenu
{
    /// <summary>
    /// Mirrors the shell's invoke structure. The per-field LPStr overrides CharSet.Unicode, so
    /// verb, parameters and directory are read as ANSI strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct INVOKECOMMANDINFO
    {
        public int cbSize;
        public uint fMask;
        public IntPtr hwnd;
        [MarshalAs(UnmanagedType.LPStr)]
        public string verb;
        [MarshalAs(UnmanagedType.LPStr)]
        public string parameters;
        [MarshalAs(UnmanagedType.LPStr)]
        public string directory;
        public int nShow;
        public uint dwHotKey;
        public IntPtr hIcon;
    }
    
    /// <summary>
    /// The extended form adds Unicode copies and the invoke point. Fields after hIcon are
    /// meaningful only when cbSize covers them.
    /// </summary>
    public struct INVOKECOMMANDINFOEX
    {
        public uint cbSize; // sizeof(CMINVOKECOMMANDINFOEX)
        public uint fMask;  // any combination of CMIC_MASK_*
        public IntPtr hwnd;   // might be NULL (indicating no owner window)
        public IntPtr _lpVerb;   // either a string of MAKEINTRESOURCE()
        public IntPtr _lpParameters; // might be NULL (indicating no parameter)
        public IntPtr _lpDirectory;  // might be NULL (indicating no specific directory)
        public int nShow;            // one of SW_ values for ShowWindow() API
        public uint dwHotKey;
        public IntPtr hIcon;
        public IntPtr _lpTitle;	// For CreateProcess-StartupInfo.lpTitle
        public IntPtr _lpVerbW; // Unicode verb (for those who can use it)
        public IntPtr _lpParametersW; // Unicode parameters (for those who can use it)
        public IntPtr _lpDirectoryW; // Unicode directory (for those who can use it)
        public IntPtr _lpTitleW; // Unicode title (for those who can use it)
        public POINT ptInvoke; // Point where it's invoked
    }
}
