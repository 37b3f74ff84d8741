/*
 * Stand-in for Windows Explorer and regasm: a console host that registers kcontextmenu.dll as
 * regasm does, and shows its context menu for a selection and runs a chosen entry as Explorer
 * does. It runs on the stand-ins for user32/shell32 (stubs/win32.c) and for the klc: link
 * dispatch (stubs/klc-open.c, stubs/klc); see stubs/explorer for how it is started.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
using kcontextmenu;

public class Explorer
{
    public const string APPROVED = @"Software\Microsoft\Windows\CurrentVersion\Shell Extensions\Approved";
    public const string FILE_HANDLERS = @"*\shellex\ContextMenuHandlers";
    public const string FOLDER_HANDLERS = @"Folder\shellex\ContextMenuHandlers";
    public const uint ID_FIRST = 1;
    const uint ID_LAST = 0x7FFF;
    static readonly Guid IID_IShellExtInit = new Guid("000214e8-0000-0000-c000-000000000046");
    static readonly Guid IID_IContextMenu = new Guid("000214E4-0000-0000-C000-000000000046");

    [DllImport("user32")]
    static extern HMenu CreatePopupMenu();

    [DllImport("user32")]
    static extern int GetMenuItemCount(HMenu hmenu);

    [DllImport("user32")]
    static extern int GetMenuString(HMenu hmenu, IntPtr position, StringBuilder text, IntPtr max, IntPtr flags);

    [DllImport("user32")]
    static extern int GetMenuItemID(HMenu hmenu, IntPtr position);

    /// <summary>
    /// The selection as Explorer hands it on: CF_HDROP in an HGLOBAL, NUL-ended names ended by an
    /// empty name.
    /// </summary>
    class DropData : kcontextmenu.IDataObject
    {
        readonly IntPtr hDrop;

        public DropData(string[] paths)
        {
            byte[] names = Encoding.UTF8.GetBytes(string.Concat(paths.Select(p => p + "\0")) + "\0");
            hDrop = Marshal.AllocHGlobal(names.Length);
            Marshal.Copy(names, 0, hDrop, names.Length);
        }

        public void GetData(ref FORMATETC format, ref STGMEDIUM medium)
        {
            if (format.cfFormat != CLIPFORMAT.CF_HDROP || format.tymed != TYMED.TYMED_HGLOBAL)
                throw new COMException("DV_E_FORMATETC", unchecked((int)0x80040064));
            medium.tymed = TYMED.TYMED_HGLOBAL;
            medium.hGlobal = (nuint)(ulong)hDrop;
        }
    }

    /// <summary>
    /// As regasm does: makes the keys every Windows has, then calls the DLL's
    /// [ComRegisterFunction] or [ComUnregisterFunction] methods.
    /// </summary>
    public static void Register(bool register)
    {
        Registry.LocalMachine.CreateSubKey(APPROVED).Close();
        Registry.ClassesRoot.CreateSubKey(FILE_HANDLERS).Close();
        Registry.ClassesRoot.CreateSubKey(FOLDER_HANDLERS).Close();
        Type attribute = register ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute);
        foreach (Type type in typeof(HMenu).Assembly.GetTypes())
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (method.IsDefined(attribute, false))
                    method.Invoke(null, new object[] { @"HKEY_CLASSES_ROOT\CLSID\" + type.GUID.ToString("B").ToUpper() });
    }

    public static IEnumerable<string> Keys()
    {
        using (RegistryKey approved = Registry.LocalMachine.OpenSubKey(APPROVED))
            foreach (string name in approved.GetValueNames())
                yield return @"HKLM\" + APPROVED + ": " + name + " = " + approved.GetValue(name);
        foreach (string key in new[] { FILE_HANDLERS, FOLDER_HANDLERS })
            using (RegistryKey handlers = Registry.ClassesRoot.OpenSubKey(key))
                foreach (string name in handlers.GetSubKeyNames())
                    yield return @"HKCR\" + key + @"\" + name + " = " + handlers.OpenSubKey(name).GetValue(null);
    }

    /// <summary>
    /// The class ids of the context menu handlers registered for the selection's first item.
    /// </summary>
    public static IEnumerable<Guid> Handlers(string[] paths)
    {
        string key = paths.Length > 0 && KFile.isDir(paths[0]) ? FOLDER_HANDLERS : FILE_HANDLERS;
        using (RegistryKey handlers = Registry.ClassesRoot.OpenSubKey(key))
            foreach (string name in handlers?.GetSubKeyNames() ?? new string[0])
                yield return new Guid((string)handlers.OpenSubKey(name).GetValue(null));
    }

    public readonly object Extension;
    public readonly HMenu Menu = CreatePopupMenu();

    /// <summary>
    /// Creates the class registered under clsid and initializes it with the selection.
    /// </summary>
    public Explorer(Guid clsid, string[] paths)
    {
        Type type = typeof(HMenu).Assembly.GetTypes().FirstOrDefault(t => t.IsClass && t.GUID == clsid);
        if (type == null)
            throw new COMException("Class not registered: " + clsid.ToString("B"));
        Extension = Activator.CreateInstance(type);
        IntPtr dataObject = Marshal.GetIUnknownForObject(new DropData(paths));
        int result = (int)Call(IID_IShellExtInit, "Initialize", IntPtr.Zero, dataObject, 0u);
        if (result != 0)
            throw new COMException("Initialize failed", result);
    }

    /// <summary>
    /// Calls a method of the interface that the extension implements under iid.
    /// </summary>
    object Call(Guid iid, string method, params object[] args)
    {
        Type itf = Extension.GetType().GetInterfaces().First(i => i.GUID == iid);
        try
        {
            return itf.GetMethod(method).Invoke(Extension, args);
        }
        catch (TargetInvocationException e)
        {
            throw e.InnerException;
        }
    }

    public int QueryContextMenu(CMF flags)
    {
        return (int)Call(IID_IContextMenu, "QueryContextMenu", Menu, (uint)GetMenuItemCount(Menu), ID_FIRST, ID_LAST, flags);
    }

    public string HelpText(uint offset)
    {
        const int max = 256;
        IntPtr buffer = Marshal.AllocHGlobal(max * 2);
        try
        {
            Marshal.Copy(new byte[max * 2], 0, buffer, max * 2);
            Call(IID_IContextMenu, "GetCommandString", offset, GCS.HELPTEXTW, 0u, buffer, max);
            return Marshal.PtrToStringUni(buffer);
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
    }

    /// <summary>
    /// The menu's entries as "offset name help text", one a line.
    /// </summary>
    public IEnumerable<string> Entries()
    {
        for (int i = 0; i < GetMenuItemCount(Menu); i++)
        {
            StringBuilder name = new StringBuilder(256);
            GetMenuString(Menu, (IntPtr)i, name, (IntPtr)name.Capacity, (IntPtr)(uint)MFMENU.MF_BYPOSITION);
            uint offset = (uint)GetMenuItemID(Menu, (IntPtr)i) - ID_FIRST;
            yield return offset + "\t" + name + "\thelp: " + HelpText(offset);
        }
    }

    public void InvokeCommand(string verb)
    {
        INVOKECOMMANDINFO info = new INVOKECOMMANDINFO { verb = verb, nShow = 1 };
        info.cbSize = Marshal.SizeOf(info);
        IntPtr pici = Marshal.AllocHGlobal(info.cbSize);
        try
        {
            Marshal.StructureToPtr(info, pici, false);
            Call(IID_IContextMenu, "InvokeCommand", pici);
        }
        finally
        {
            Marshal.FreeHGlobal(pici);
        }
    }

    /// <summary>
    /// register | unregister | PATH... | --invoke N PATH...
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length == 0 || (args[0] == "--invoke" && args.Length < 3))
        {
            Console.Error.WriteLine("usage: explorer register | unregister | PATH... | --invoke N PATH...");
            return 2;
        }
        if (args[0] == "register" || args[0] == "unregister")
        {
            Register(args[0] == "register");
            foreach (string key in Keys())
                Console.WriteLine(key);
            return 0;
        }
        bool invoke = args[0] == "--invoke";
        string[] paths = invoke ? args.Skip(2).ToArray() : args;
        int handlers = 0;
        foreach (Guid clsid in Handlers(paths))
        {
            Explorer explorer = new Explorer(clsid, paths);
            explorer.QueryContextMenu(CMF.CMF_NORMAL);
            foreach (string entry in explorer.Entries())
                Console.WriteLine(entry);
            if (invoke)
                explorer.InvokeCommand(args[1]);
            handlers++;
        }
        if (handlers == 0)
            Console.Error.WriteLine("no context menu handler is registered: run 'register' first");
        return handlers == 0 ? 1 : 0;
    }
}
