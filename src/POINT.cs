/*
 * Two unsigned coordinates laid out in sequence for native marshalling, used as the invoke point
 * in INVOKECOMMANDINFOEX.
 */
using System.Runtime.InteropServices;

namespace kcontextmenu
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct POINT
    {
        public uint x;
        public uint y;

        public POINT(uint x, uint y)
        {
            this.x = x;
            this.y = y;
        }
    }  
}
