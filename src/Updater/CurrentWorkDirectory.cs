/*
 * Gives the application base directory without a trailing separator, so callers can append "/" and
 * a path.
 */
using System;
using System.IO;

namespace Updater
{
    public static class CurrentWorkDirectory
    {
        public static string FullName
        {
            get { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }
        }
    }
}
