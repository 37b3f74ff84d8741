using System.Runtime.InteropServices;

namespace kcontextmenu
{
    /// <summary>
    /// A menu handle, passed by value as Windows passes an HMENU.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct HMenu
    {
        /// <summary>
        /// The only field, holding the menu handle value.
        /// </summary>
        public System.IntPtr handle;
    }

}
