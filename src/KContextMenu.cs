using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;

namespace kcontextmenu
{
    [Guid("38F8154B-5CDD-4733-94B8-C978F36623B3")]
    [ComVisible(true)]
    public class KContextMenu : IShellExtInit, IContextMenu
    {
        /// <summary>
        /// Must equal the Guid attribute above; this string is what the registry entries point at.
        /// </summary>
        private const string GUID = "{38F8154B-5CDD-4733-94B8-C978F36623B3}";
        private const string KEYNAME = "ZalsalioContextShellExt";
        private const int S_OK = 0;
        private const int S_FALSE = 1;
        private const uint E_NOTIMPL = 0x80004001;

        private const uint QITIPF_DEFAULT = 0x00000000;

        protected string szFileName;
        protected long lngFileSize;

        #region Register Server

        /// <summary>
        /// Runs when the assembly is registered for COM. Any exception, including one from a key
        /// that cannot be opened for writing, is swallowed, so registration reports no error.
        /// </summary>
        [ComRegisterFunction]
        private static void RegisterServer(String str1)
        {
          
            try
            {
                // Register your DLL with the system
                RegistryKey hk = Registry.LocalMachine;
                RegistryKey hk2 = hk.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved", true);
                hk2.SetValue(GUID, KEYNAME);
                hk2.Close();
                hk.Close();
                // Runs only when the write to the approved list succeeded.
                RegAll();
            }
            catch (Exception)
            {
            }
        }




        [ComUnregisterFunction]
        private static void UnregisterServer(String str1)
        {
            
            try
            {
                RegistryKey hk = Registry.LocalMachine;
                RegistryKey hk2 = hk.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved", true);
                // DeleteValue throws when the value is absent, and in that case UnRegAll is
                // skipped.
                hk2.DeleteValue(GUID);
                hk2.Close();
                hk.Close();
                UnRegAll();
            }
            catch (Exception)
            {
            }
        }


        private static void RegAll()
        {
            // The handler key goes under * (every file type) and under Folder, each created if
            // missing, with its default value set to the CLSID; a failed write is shown, but both
            // keys are still closed.
            RegistryKey hk = Registry.ClassesRoot.OpenSubKey(@"*\shellex\ContextMenuHandlers", true);
            RegistryKey hk2 = hk.OpenSubKey(KEYNAME);
            if (null == hk2)
                hk2 = hk.CreateSubKey(KEYNAME);
            try
            {
                hk2.SetValue(null, GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            hk2.Close();
            hk.Close();

            hk = Registry.ClassesRoot.OpenSubKey(@"Folder\shellex\ContextMenuHandlers", true);
            hk2 = hk.OpenSubKey(KEYNAME);
            if (null == hk2)
                hk2 = hk.CreateSubKey(KEYNAME);
            try
            {



                hk2.SetValue(null, GUID);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            hk2.Close();
            hk.Close();


        }




        private static void UnRegAll()
        {
            RegistryKey hk = Registry.ClassesRoot.OpenSubKey(@"*\shellex\ContextMenuHandlers", true);
            // The false argument lets a key that is already gone pass without an exception.
            hk.DeleteSubKey(KEYNAME, false);
            hk.Close();

            hk = Registry.ClassesRoot.OpenSubKey(@"Folder\shellex\ContextMenuHandlers", true);
            hk.DeleteSubKey(KEYNAME, false);
            hk.Close();
        }


        #endregion
        protected IDataObject m_dataObject = null;



        /// <summary>
        /// Returns 0 when the data object yields an HDROP with at least one file, and -1 for a null
        /// data object, an empty drop or any exception.
        /// </summary>
        int IShellExtInit.Initialize(IntPtr pidlFolder, IntPtr lpdobj, uint hKeyProgID)
        {
            try
            {
                m_dataObject = null;
                if (lpdobj != IntPtr.Zero)
                {
                    m_dataObject = (IDataObject)Marshal.GetObjectForIUnknown(lpdobj);

                    // Asks for the whole content (lindex -1) as a file drop list in global memory.
                    FORMATETC fmt = new FORMATETC();
                    fmt.cfFormat = CLIPFORMAT.CF_HDROP;
                    fmt.ptd = Utils.toUIntPtr(0);
                    fmt.dwAspect = DVASPECT.DVASPECT_CONTENT;
                    fmt.lindex = Utils.toIntPtr(-1);
                    fmt.tymed = TYMED.TYMED_HGLOBAL;

                    STGMEDIUM stg = new STGMEDIUM();

                    m_dataObject.GetData(ref fmt, ref stg);

                     m_hDrop = stg.hGlobal;

                    // Index 0xFFFFFFFF asks DragQueryFile for the number of files instead of a
                    // name.
                    uint nFileCount = Helpers.DragQueryFile(m_hDrop, Utils.toUIntPtr(0xFFFFFFFF), null, Utils.toIntPtr(0));

                    if (nFileCount == 0 ) return -1;

                    return S_OK;
                }
            }
            catch (Exception)
            {
            }

            return -1;
        }





        protected uint m_CmdFirst = 0;

        /// <summary>
        /// Built anew by each QueryContextMenu call and read back in InvokeCommand.
        /// </summary>
        private MenuMng m_mm = null;

        private UIntPtr m_hDrop = new UIntPtr(0);


        int IContextMenu.QueryContextMenu(HMenu hMenu, uint iMenu, uint idCmdFirst, uint idCmdLast, CMF uFlags)
        {
            // Items are added when none of the default-only, verbs-only or no-verbs flags is set,
            // or whenever CMF_EXPLORE is set; for example, CMF_DEFAULTONLY alone returns 0 and
            // adds nothing. The MenuMng id count is returned as the HRESULT, and the shell reads
            // its code field as the number of ids used.
            if (
               ((uFlags & (CMF.CMF_DEFAULTONLY | CMF.CMF_VERBSONLY | CMF.CMF_NOVERBS)) == 0)
               || ((uFlags & CMF.CMF_EXPLORE) != 0))
            {
                #region 调用扩展操纵菜单代码
                m_mm = new MenuMng(getSelectPaths());
                m_mm.CreateMenu(hMenu, iMenu, idCmdFirst, idCmdLast, uFlags);

                return m_mm.m_idCount;
                #endregion
            }
            else
            {
                #region 不调用扩展菜单
                return 0;
                #endregion
            }
        }


        void IContextMenu.GetCommandString(uint idcmd, GCS uflags, uint reserved, IntPtr commandstring, int cchMax)
        {
            try
            {
                string result = "";
                // Only HELPTEXTW writes to the buffer; VERBA and every other flag leave it
                // untouched.
                switch (uflags)
                {
                    case GCS.VERBA:
                        break;
                    case GCS.HELPTEXTW:
                        result = Command.getCommandString(idcmd);
                        if (!String.IsNullOrEmpty(result))
                        {
                            // The byte array starts zero-filled and is copied whole, so text
                            // shorter than cchMax characters ends with a null; text that needs
                            // more than cchMax*2 bytes makes GetBytes throw into the catch below.
                            byte[] bytes = new byte[cchMax * 2];
                            System.Text.Encoding.Unicode.GetBytes(result, 0, result.Length, bytes, 0);                            
                            Marshal.Copy(bytes, 0, commandstring, bytes.Length);
                        }

                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("aaa:" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns null rather than an empty array when the drop holds no files.
        /// </summary>
        private string[] getSelectPaths()
        {

            string[] paths = null;
            uint nFileCount = Helpers.DragQueryFile(m_hDrop, Utils.toUIntPtr(0xFFFFFFFF), null, Utils.toIntPtr(0));
            if (nFileCount != 0)
            {
                paths = new string[nFileCount];
            }
            for (uint n = 0; n < nFileCount; n++)
            {
                // With no buffer DragQueryFile gives the name's length, so no path is cut short.
                StringBuilder Buffer = new StringBuilder((int)Helpers.DragQueryFile(m_hDrop, Utils.toUIntPtr(n), null, Utils.toIntPtr(0)) + 1);
                Helpers.DragQueryFile(m_hDrop, Utils.toUIntPtr(n), Buffer, Utils.toIntPtr(Buffer.Capacity + 1));
                paths[n] = Buffer.ToString();
            }
            return paths;
        }
        void IContextMenu.InvokeCommand(IntPtr pici)
        {
          
            // The catches below run from specific to general; ArgumentNullException must stay
            // ahead of ArgumentException, its base class, or C# rejects the later catch as
            // unreachable.
            try
            { 

                INVOKECOMMANDINFO commandInfo = (INVOKECOMMANDINFO)System.Runtime.InteropServices.Marshal.PtrToStructure(pici, typeof(INVOKECOMMANDINFO));
                string[] paths = getSelectPaths();
                if (paths == null || paths.Length == 0)
                {
                    MessageBox.Show("你没有选择文件或者您选择了一个系统节点");
                    return;
                }
                // m_mm must have been set by QueryContextMenu; otherwise this throws and the last
                // catch shows it. A verb that maps to nothing ends the call silently.
                string klc = m_mm.getClick(commandInfo.verb);
                if (klc == null || klc.Length == 0)
                {
                    return;
                }
                StringBuilder pathlist = new StringBuilder();
                for (int i = 0; i < paths.Length; i++)
                {
                    
                    if (pathlist.Length == 0)
                    {
                        pathlist.Append(paths[i]);
                    }
                    else
                    {
                        pathlist.Append("#@#").Append(paths[i]);
                    }
                }

                byte[] buffer = System.Text.Encoding.Default.GetBytes(pathlist.ToString());

                KLocalTools.openFile("klc://" + klc + "/" + System.Convert.ToBase64String(buffer)); 

            }
            catch (ArgumentNullException err)
            {
                MessageBox.Show("ArgumentNullException... " + err.ToString());
            }
            catch (MissingMethodException err)
            {
                MessageBox.Show("MissingMethodException... " + err.ToString());
            }
            catch (ArgumentException err)
            {
                MessageBox.Show("ArgumentException... " + err.ToString());
            }
            catch (AccessViolationException err)
            {
                MessageBox.Show("AccessViolationException... " + err.ToString());
            }
            catch (Exception err)
            {
                MessageBox.Show("Exception... " + err.ToString());
            }
        }

    }
}
