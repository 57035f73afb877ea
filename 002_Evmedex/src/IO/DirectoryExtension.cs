/*
 * Chainable extension methods on DirectoryContext: each returns the same context, and the
 * navigation methods move through the Current setter, which also changes the process working
 * directory.
 */
namespace Evmedex.IO
{
    public static class DirectoryExtension
    {
        public static DirectoryContext EnsureDirectory(this DirectoryContext current, params String[] dirs)
        {
            foreach (String item in dirs)
            {
                // Relative names resolve against the process working directory, which GoParent and
                // GoBase change.
                DirectoryInfo dir = new(item);
                if (!dir.Exists)
                {
                    dir.Create();
                }
            }
            return current;
        }
        public static DirectoryContext GoParent(this DirectoryContext current)
        {
            current.Current = current.Current.Parent;
            return current;
        }
        public static DirectoryContext GoBase(this DirectoryContext current)
        {
            current.Current = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            return current;
        }
    }
}
