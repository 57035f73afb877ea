/*
 * Tests DirectoryContext.Default, which moves the process's working folder. Each test records the
 * starting folder and makes a temporary root. Dispose moves back to the saved folder and deletes
 * the root, so later tests start where they expect.
 */
using Evmedex.IO;

namespace Evmedex.Tests.Core;

[CollectionDefinition(nameof(DirectoryContextTests), DisableParallelization = true)]
public class WorkingFolderCollection { }

/// <summary>DirectoryContext moves the process's working folder, so these run alone and put it back.</summary>
[Collection(nameof(DirectoryContextTests))]
public class DirectoryContextTests : IDisposable
{
    /// <summary>
    /// This is captured when the instance is constructed, before the test moves the folder. xUnit
    /// builds a new instance for each test.
    /// </summary>
    private readonly string _Saved = Directory.GetCurrentDirectory();
    private readonly DirectoryInfo _Root = Directory.CreateTempSubdirectory("evmedex-dir");

    public void Dispose()
    {
        DirectoryContext.Default.Current = new DirectoryInfo(_Saved);
        _Root.Delete(true);
    }

    [Fact]
    public void DirectoryContext_MovesTheWorkingFolderAndCreatesRelativeFolders()
    {
        var context = DirectoryContext.Default;
        context.Current = _Root;

        // Both paths are created relative to the current folder, _Root, and "a/b" makes nested
        // folders. GoParent then moves to _Root's parent, which the process's current directory is
        // checked against.
        context.EnsureDirectory("a/b", "c").GoParent();

        Assert.True(Directory.Exists(Path.Combine(_Root.FullName, "a", "b")));
        Assert.True(Directory.Exists(Path.Combine(_Root.FullName, "c")));
        Assert.Equal(_Root.Parent!.FullName, Directory.GetCurrentDirectory());
        // Trailing separators are trimmed from both sides, so the comparison holds whether or not
        // a path ends with one.
        Assert.Equal(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory),
            Path.TrimEndingDirectorySeparator(context.GoBase().Current.FullName));
    }
}
