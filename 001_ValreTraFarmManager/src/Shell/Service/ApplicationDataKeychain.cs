/*
 * Stores each keychain value as a plain text file under the user-local application folder, one
 * file per key, so Set writes, Get reads and Delete removes the path that GetFullPath builds.
 */
using System.IO;

namespace ValreTra.FarmManager.Shell.Service
{
    public class ApplicationDataKeychain : IKeychain
    {
        public string Get(string key, string defaultValue = null)
        {
            var fullPath = GetFullPath(key);
            if (!File.Exists(fullPath))
                return defaultValue;

            var text = File.ReadAllText(fullPath);
            // An existing but empty file counts as missing, so the default is returned.
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            return text;
        }

        public void Set(string key, string value)
        {
            var fullPath = GetFullPath(key);
            var dir = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            using (var fs = File.Create(fullPath))
            using (var sw = new StreamWriter(fs))
                sw.Write(value);
        }

        public void Delete(string key)
        {
            var fullPath = GetFullPath(key);
            if (File.Exists(fullPath))
                File.Delete(fullPath);
        }

        private string GetFullPath(string path)
        {
            // A key without an extension gains ".dat", so "token" becomes "token.dat" while
            // "token.txt" is kept; folders in the key are created by Set.
            var result = path;
            if (!Path.HasExtension(result))
                result = Path.ChangeExtension(result, ".dat");
            return Path.Combine(ApplicationFolders.Get(AppFolder.UserLocal), result);
        }
    }
}
