using System.Threading.Tasks;

namespace Evmedex.IO;

/// <summary>
/// IO相关的扩展方法。
/// </summary>
public static class Extensions
{
    /// <summary>
    /// 扩展 IBinaryWriter 类型，直接写入可写入对象。
    /// </summary>
    /// <param name="writer">目标写入器对象。</param>
    /// <param name="writeable">可写入对象。</param>
    public static void Write(this IBinaryWriter writer, IWriteable writeable)
    {
        writeable.WriteTo(writer);
    }

    /// <summary>
    /// 扩展 IBinaryWriter 类型，异步写入可写入对象。
    /// </summary>
    /// <param name="writer">目标写入器对象。</param>
    /// <param name="writeable">可写入对象。</param>
    public static Task WriteAsync(this IBinaryWriter writer, IWriteable writeable)
    {
        return writeable.WriteToAsync(writer);
    }

    /// <summary>
    /// 扩展 DirectoryContext 类型，确保指定的子目录存在，不存在则新建。
    /// </summary>
    /// <param name="current">首次添加使用方法来实现连写的目录对象。</param>
    /// <param name="dirs">要创建的新的子目录名。</param>
    /// <returns>返回调用方法者。</returns>
    public static DirectoryContext EnsureDirectory(this DirectoryContext current, params string[] dirs)
    {
        // Each name is resolved by DirectoryInfo against the process working directory;
        // current.Current is not used.
        foreach (string d in dirs)
        {
            var dir = new DirectoryInfo(d);
            // Existing directories are left as they are. Create also makes any missing parent
            // directories.
            if (!dir.Exists)
                dir.Create();
        }
        return current;
    }

    /// <summary>
    /// 扩展 DirectoryContext 类型，转到父目录。
    /// </summary>
    /// <param name="current">首次添加使用方法来实现连写的目录对象。</param>
    /// <returns>返回调用方法者。</returns>
    public static DirectoryContext GoParent(this DirectoryContext current)
    {
        // The parent of a root directory is null, so Current becomes null at the root.
        current.Current = current.Current.Parent;
        return current;
    }

    /// <summary>
    /// 扩展 DirectoryContext 类型，切换到应用程序运行目录。
    /// </summary>
    /// <param name="current">首次添加使用方法来实现连写的目录对象。</param>
    /// <returns>返回调用方法者。</returns>
    public static DirectoryContext GoBase(this DirectoryContext current)
    {
        // Always the application base directory, whatever the working directory or the previous
        // Current is.
        current.Current = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
        return current;
    }
}
