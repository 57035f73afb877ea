/*
 * Holds one shared current directory, and its setter also changes the process working directory,
 * so the two stay equal as long as changes go through this property.
 */
namespace Evmedex.IO;

public sealed class DirectoryContext
{
    public static DirectoryContext Default = new();

    DirectoryContext()
    {
        Current = new DirectoryInfo(Directory.GetCurrentDirectory());
    }

    private DirectoryInfo _Current;
    public DirectoryInfo Current
    {
        get
        {
            return _Current;
        }
        set
        {
            _Current = value;
            Directory.SetCurrentDirectory(value.FullName);
        }
    }
}
