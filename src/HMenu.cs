using System.Runtime.InteropServices;

namespace kcontextmenu
{
    /// <summary>
    /// H menu class for base menu class
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public class HMenu
    {
        /// <summary>
        /// The only field, holding the menu handle value.
        /// </summary>
        public int d;
    }

}
