/*
 * Declares only the first method of each COM interface, which is enough because calls go by vtable
 * slot and later slots are never called here; STGMEDIUM receives the HGLOBAL that GetData returns.
 */
using System;
using System.Runtime.InteropServices;

namespace kcontextmenu
{
   #region IDataObject

   [StructLayout(LayoutKind.Sequential)]
    public struct STGMEDIUM
    {
        public TYMED tymed;
        public nuint hGlobal; // Modified to not be dependent on 32/64-bit architecture
        [MarshalAs(UnmanagedType.IUnknown)] 
		public object unkForRelease;
    }

	[ComVisible(true), ComImport]
	[Guid("0000010E-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IDataObject
	{
        /// <summary>
        /// Failure HRESULTs surface as exceptions, since PreserveSig is absent.
        /// </summary>
        void GetData(ref FORMATETC pFormatetcIn, ref STGMEDIUM pmedium);
	}

	#endregion

   #region IEnumFORMATETC

   [ComVisible(true), ComImport]
   [Guid("00000103-0000-0000-C000-000000000046")]
   [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
   public interface IEnumFORMATETC
   {
      [PreserveSig]
      int Next(uint celt, ref FORMATETC rgelt, IntPtr pceltFetched);
   }
   #endregion
}
