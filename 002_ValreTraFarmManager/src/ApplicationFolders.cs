/*
 * Holds one path per AppFolder in a static dictionary: Set stores or replaces it, and Get reads it
 * back.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager;

public static class ApplicationFolders
{
    private static readonly Dictionary<AppFolder, string> folders;

    static ApplicationFolders()
    {
        folders = new Dictionary<AppFolder, string>();
    }

    public static string Get(AppFolder folder)
    {
        // Throws KeyNotFoundException if no path was set for this folder first.
        return folders[folder];
    }

    public static void Set(AppFolder folder, string path)
    {
        folders[folder] = path;
    }
}
