/*
 * Tests the FWSIO file helpers inside a temp folder that each test instance creates and Dispose
 * deletes with all its contents.
 */
using Milavo.Common.Helpers;

namespace Milavo.Tests.Helpers;

public class FWSIOTests : IDisposable
{
    private readonly string root = Directory.CreateTempSubdirectory("fwsio").FullName;

    public void Dispose() => Directory.Delete(root, true);

    [Fact]
    public void DirCopy_CopiesSubFolders()
    {
        var src = Path.Combine(root, "src");
        FWSIO.DirCreate(Path.Combine(src, "sub"));
        File.WriteAllText(Path.Combine(src, "a.txt"), "a");
        File.WriteAllText(Path.Combine(src, "sub", "b.txt"), "b");

        // The target folder does not exist beforehand; the copy creates it along with the sub
        // folder and both files.
        FWSIO.DirCopy(src, Path.Combine(root, "target"));

        Assert.Equal("a", File.ReadAllText(Path.Combine(root, "target", "a.txt")));
        Assert.Equal("b", File.ReadAllText(Path.Combine(root, "target", "sub", "b.txt")));
    }

    [Fact]
    public void FileCopy_NeverOverwrites_FileMoveOntoExistingTargetThrows()
    {
        var src = Path.Combine(root, "new.txt");
        var target = Path.Combine(root, "old.txt");
        File.WriteAllText(src, "new");
        File.WriteAllText(target, "old");

        // Copying onto an existing file leaves its old content and raises nothing.
        FWSIO.FileCopy(src, target);
        Assert.Equal("old", File.ReadAllText(target));

        // A move onto an existing file throws IOException and leaves the source in place.
        Assert.Throws<IOException>(() => FWSIO.FileMove(src, target));
        Assert.True(FWSIO.FileExist(src));
    }
}
