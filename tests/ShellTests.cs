/*
 * Drives KContextMenu through the Explorer console host, from registry registration to menu
 * building, help text and command invocation. Each test gets a temp root holding docs/report.txt
 * under K: and local.txt, and the current directory moves into it so the relative paths resolve
 * there. The extension is then registered. Dispose undoes all three steps in reverse order. The
 * current directory and the registry are process-wide, so these tests depend on xUnit running one
 * class's tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using kcontextmenu;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// KContextMenu as the stand-in Explorer joins it. The working folder holds a folder named K:,
/// which stands for the cloud disk.
/// </summary>
public class ShellTests : IDisposable
{
    /// <summary>
    /// The class id that registration writes as a value name under Approved and as the default
    /// value of both handler keys.
    /// </summary>
    const string GUID = "{38F8154B-5CDD-4733-94B8-C978F36623B3}";
    const string FILE = "K:/docs/report.txt";
    const string FOLDER = "K:/docs";
    readonly string root = Path.Combine(Path.GetTempPath(), "kshell-" + Guid.NewGuid().ToString("N"));
    readonly string previous = Directory.GetCurrentDirectory();

    public ShellTests()
    {
        Directory.CreateDirectory(Path.Combine(root, FOLDER));
        File.WriteAllText(Path.Combine(root, FILE), "x");
        File.WriteAllText(Path.Combine(root, "local.txt"), "x");
        // The files exist and the directory is switched before any path is resolved, because
        // Handlers calls KFile.isDir on the relative FOLDER.
        Directory.SetCurrentDirectory(root);
        Explorer.Register(true);
    }

    public void Dispose()
    {
        Explorer.Register(false);
        Directory.SetCurrentDirectory(previous);
        Directory.Delete(root, true);
    }

    static Explorer Open(params string[] paths)
    {
        // Single() throws if no handler, or more than one, is registered for the selection's kind,
        // so stray registrations surface as failures.
        return new Explorer(Explorer.Handlers(paths).Single(), paths);
    }

    static string Handler(string key)
    {
        // The ?. yields null once unregistering has removed the key.
        using (RegistryKey handler = Registry.ClassesRoot.OpenSubKey(key + @"\ZalsalioContextShellExt"))
            return (string)handler?.GetValue(null);
    }

    [Fact]
    public void RegisterWritesTheKeysAndUnregisterRemovesThem()
    {
        Assert.Equal("ZalsalioContextShellExt", Registry.LocalMachine.OpenSubKey(Explorer.APPROVED).GetValue(GUID));
        Assert.Equal(GUID, Handler(Explorer.FILE_HANDLERS));
        Assert.Equal(GUID, Handler(Explorer.FOLDER_HANDLERS));

        Explorer.Register(false);
        // A second unregister, and Dispose's third, must not throw when the keys are already gone.
        Explorer.Register(false);
        Assert.Null(Registry.LocalMachine.OpenSubKey(Explorer.APPROVED).GetValue(GUID));
        Assert.Null(Handler(Explorer.FILE_HANDLERS));
        Assert.Null(Handler(Explorer.FOLDER_HANDLERS));
        Assert.Empty(Explorer.Handlers(new[] { FILE }));
    }

    /// <summary>
    /// Rows split on | into paths. A file on K: gets the file table, a K: folder the folder table,
    /// and a path off K: the local table. Any selection of two or more gets the multi table, so
    /// FILE|local.txt shows share release link.
    /// </summary>
    [Theory]
    [InlineData(FILE, "preview version share release link permission rss workflow")]
    [InlineData(FOLDER, "share release link permission rss workflow")]
    [InlineData("local.txt", "upload share link")]
    [InlineData(FILE + "|local.txt", "share release link")]
    public void MenuShowsTheTableOfTheSelection(string selection, string names)
    {
        Explorer explorer = Open(selection.Split('|'));
        string[] expected = names.Split(' ');
        Assert.Equal(expected.Length, explorer.QueryContextMenu(CMF.CMF_NORMAL));
        // Each entry reads as offset from ID_FIRST, then name, then help text equal to the name.
        Assert.Equal(expected.Select((name, offset) => offset + "\t" + name + "\thelp: " + name), explorer.Entries());
    }

    [Fact]
    public void QueryAddsNothingForDefaultOnlyUnlessExploring()
    {
        Explorer explorer = Open(FILE);
        // CMF_DEFAULTONLY alone adds nothing, but adding CMF_EXPLORE brings back all 8 file
        // entries.
        Assert.Equal(0, explorer.QueryContextMenu(CMF.CMF_DEFAULTONLY));
        Assert.Empty(explorer.Entries());
        Assert.Equal(8, explorer.QueryContextMenu(CMF.CMF_DEFAULTONLY | CMF.CMF_EXPLORE));
    }

    [Fact]
    public void InitializeRefusesAnEmptySelection()
    {
        // With no paths, Initialize fails and the Explorer constructor throws. Called directly
        // with a null data object, Initialize returns -1 instead of throwing.
        Assert.Throws<COMException>(() => Open());
        object initialize = typeof(KContextMenu).GetInterface("IShellExtInit").GetMethod("Initialize")
            .Invoke(new KContextMenu(), new object[] { IntPtr.Zero, IntPtr.Zero, 0u });
        Assert.Equal(-1, initialize);
    }

    [Fact]
    public void HelpTextIsTheEntrysNameAndEmptyForNoEntry()
    {
        Explorer explorer = Open(FOLDER);
        explorer.QueryContextMenu(CMF.CMF_NORMAL);
        // The folder table runs share 0, release 1, link 2, permission 3. Offset 6 is past its
        // last entry, 5, so the zeroed buffer reads as "".
        Assert.Equal("permission", explorer.HelpText(3));
        Assert.Equal("", explorer.HelpText(6));
    }

    [Fact]
    public void InvokeLaunchesTheEntryAsKlcLink()
    {
        string log = Path.Combine(root, "klc.log");
        // The log lives under root, so Dispose removes it.
        Environment.SetEnvironmentVariable("KLC_LOG", log);
        Explorer explorer = Open(FILE, FOLDER);
        explorer.QueryContextMenu(CMF.CMF_NORMAL);

        // Each invoke logs the entry name and then each selected path on its own line. Verb 3 is
        // past the multi table's three rows, so it must add nothing before link.
        explorer.InvokeCommand("1");
        string release = "release\n" + FILE + "\n" + FOLDER + "\n";
        Assert.Equal(release, ReadWhenLong(log, release.Length));
        explorer.InvokeCommand("3");
        explorer.InvokeCommand("2");
        string link = "link\n" + FILE + "\n" + FOLDER + "\n";
        Assert.Equal(release + link, ReadWhenLong(log, (release + link).Length));
    }

    /// <summary>
    /// The klc stand-in runs apart from the test: waits up to ten seconds for its log to grow.
    /// </summary>
    static string ReadWhenLong(string log, int length)
    {
        // The loop returns as soon as the log is long enough. On timeout it returns whatever is
        // there, or "", so the caller's Equal reports the mismatch.
        for (int wait = 0; wait < 100 && (!File.Exists(log) || File.ReadAllText(log).Length < length); wait++)
            Thread.Sleep(100);
        return File.Exists(log) ? File.ReadAllText(log) : "";
    }
}
