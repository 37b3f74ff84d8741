/*
 * xUnit tests of the KFile, KJson and KLocalTools helpers. xUnit builds a new instance for each
 * test, so each test gets its own GUID-named temp folder, and Dispose deletes it with everything
 * inside. The file test is a chain in which each step works on what the step before left behind. A
 * failure early on therefore hides the later checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using kcontextmenu;
using Xunit;

public class LibraryTests : IDisposable
{
    /// <summary>
    /// The "N" format gives 32 hex digits without hyphens, which keeps the folder name plain.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "kfile-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The folder may not exist if a test failed before creating it.
        if (Directory.Exists(dir))
            Directory.Delete(dir, true);
    }

    [Fact]
    public void KFileManagesFilesAndFolders()
    {
        string a = Path.Combine(dir, "a");
        Assert.True(KFile.createDirs(a));
        string file = Path.Combine(a, "1.txt");
        // "ab\r\ncd" is six UTF-8 bytes, so the size is 6 and reading it back must keep the CRLF
        // as is.
        Assert.True(KFile.createFile(file, new MemoryStream(Encoding.UTF8.GetBytes("ab\r\ncd"))));
        Assert.Equal(6, KFile.getFileSize(file));
        Assert.Equal("ab\r\ncd", KFile.readContentUTF8(file));
        Assert.Equal("f3fef6f30307f02bcae736775152bcda", KFile.getMD5(file));
        // With another read handle open under FileShare.Read, getMD5 must still return the same
        // digest.
        using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
            Assert.Equal("f3fef6f30307f02bcae736775152bcda", KFile.getMD5(file));
        Assert.True(KFile.getModifyTime(file) > 0);

        // é takes two bytes in UTF-8, so this round trip checks the encoding in both directions.
        KFile.writeContentUTF8(file, "héllo");
        Assert.Equal("héllo", KFile.readContentUTF8(file));
        Assert.True(KFile.copyFile(file, Path.Combine(a, "2.txt")));
        // renameFile takes a bare new name and keeps the folder, which is why the next line finds
        // 3.txt in a.
        Assert.True(KFile.renameFile(Path.Combine(a, "2.txt"), "3.txt"));
        Assert.True(KFile.moveFile(Path.Combine(a, "3.txt"), Path.Combine(dir, "4.txt")));
        Assert.True(KFile.deleteFile(Path.Combine(dir, "4.txt")));
        Assert.False(KFile.exists(Path.Combine(dir, "4.txt")));

        // renameDir also takes a bare name, so a becomes dir/b.
        Assert.True(KFile.renameDir(a, "b"));
        Assert.True(KFile.moveDir(Path.Combine(dir, "b"), Path.Combine(dir, "c")));
        Assert.True(KFile.deleteFile(Path.Combine(dir, "c", "1.txt")));
        Assert.True(KFile.deleteDir(Path.Combine(dir, "c")));
        Assert.False(KFile.isDir(Path.Combine(dir, "c")));
    }

    [Fact]
    public void KFileChecksItsPreconditions()
    {
        Directory.CreateDirectory(dir);
        string file = Path.Combine(dir, "1.txt");
        File.WriteAllText(file, "x");
        string missing = Path.Combine(dir, "missing");

        // Assert.Throws<Exception> matches the exact type Exception, not its subclasses, so each
        // failing precondition must throw a plain Exception.
        Assert.Throws<Exception>(() => KFile.createDirs(dir));
        Assert.Throws<Exception>(() => KFile.deleteDir(missing));
        Assert.Throws<Exception>(() => KFile.createFile(file, new MemoryStream()));
        Assert.Throws<Exception>(() => KFile.copyFile(file, file));
        Assert.Throws<Exception>(() => KFile.deleteFile(missing));
        // A missing file does not throw here: the size comes back as -1 and the MD5 as "".
        Assert.Equal(-1, KFile.getFileSize(missing));
        Assert.Equal("", KFile.getMD5(missing));
    }

    [Fact]
    public void KJsonRoundTripsAndGivesEmptyForNothing()
    {
        var map = new Dictionary<string, string> { { "a", "1" }, { "b", "x y" } };
        Assert.Equal(map, KJson.Json2Map(KJson.Map2Json(map)));
        string[] array = { "a", "b" };
        Assert.Equal(array, KJson.Json2Array(KJson.Array2Json(array)));
        string[][] arrays = { new[] { "a" }, new[] { "b", "c" }, new string[0] };
        // An empty inner array comes back as null, so rows round-trip exactly only when they are
        // non-empty.
        Assert.Equal(new[] { new[] { "a" }, new[] { "b", "c" }, null }, KJson.Json2Arrays(KJson.Arrays2Json(arrays)));

        // Empty or null input encodes to "" rather than to an empty JSON value, and "" or null
        // decodes to null.
        Assert.Equal("", KJson.Map2Json(new Dictionary<string, string>()));
        Assert.Equal("", KJson.Array2Json(null));
        Assert.Equal("", KJson.Arrays2Json(new string[0][]));
        Assert.Null(KJson.Json2Map(""));
        Assert.Null(KJson.Json2Array(null));
        Assert.Null(KJson.Json2Arrays(""));
    }

    [Fact]
    public void KLocalToolsFindsTheDll()
    {
        // The test assembly must run beside the built kcontextmenu.dll, because the reported
        // parent folder has to contain it.
        Assert.Equal("kcontextmenu.dll", Path.GetFileName(KLocalTools.getDLLPath()));
        Assert.True(File.Exists(Path.Combine(KLocalTools.getDLLParentPath(), "kcontextmenu.dll")));
    }
}
