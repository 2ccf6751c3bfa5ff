/*
 * Keys for the folder paths that ApplicationFolders stores and returns.
 */
namespace ValreTra.FarmManager;

public enum AppFolder
{
    Data,
    Cache,
    AppPath,
    Bundle,
    Logs,
    Root,
    AppData,
    UserLocal,
    Documents
}
