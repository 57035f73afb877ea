/*
 * Tracks the process working directory. Assigning Current stores the DirectoryInfo and also
 * changes the process's current directory. Default starts from the directory current when it is
 * initialized.
 */
using System.IO;

namespace Evmedex.IO
{
    public sealed class DirectoryContext
    {
        private DirectoryInfo _Current;
        public DirectoryInfo Current
        {
            get { return _Current; }
            set 
            {
                _Current = value;
                Directory.SetCurrentDirectory(value.FullName);
            }
        }
        private DirectoryContext() 
        {
            Current = new DirectoryInfo(Directory.GetCurrentDirectory());
        }
        public static DirectoryContext Default = new DirectoryContext();
    }
}
