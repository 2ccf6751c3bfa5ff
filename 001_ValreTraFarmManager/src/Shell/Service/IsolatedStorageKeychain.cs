/*
 * Keeps keychain values as text files in .NET isolated storage for the current user, using the
 * same key-to-filename rule as the application-data keychain but with no base folder. Each call
 * opens the store, works on one file and disposes the store again, so no store handle is held
 * between calls.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace ValreTra.FarmManager.Shell.Service
{
    public class IsolatedStorageKeychain : IKeychain
    {
        /// <summary>
        /// Set only when the process has no activation context identity; GetIsolatedStorageFile
        /// uses it purely as a flag to pick the per-domain store instead of the per-application
        /// one.
        /// </summary>
        readonly string appId;
        public IsolatedStorageKeychain()
        {
            if (AppDomain.CurrentDomain.ActivationContext == null || AppDomain.CurrentDomain.ActivationContext.Identity == null)
            {
                appId = Guid.NewGuid().ToString();
            }
        }

        private IsolatedStorageFile GetIsolatedStorageFile()
        {
            if (appId == null)
                return IsolatedStorageFile.GetUserStoreForApplication();
            return IsolatedStorageFile.GetUserStoreForDomain();
        }

        public string Get(string key, string defaultValue = null)
        {
            var fullPath = GetFullPath(key);
            using (var fileSystem = GetIsolatedStorageFile())
            {
                // Reading also creates the key's directory, so a Get on "a/b" leaves folder "a"
                // behind even when no value exists.
                var dir = Path.GetDirectoryName(fullPath);
                if (!string.IsNullOrEmpty(dir))
                    fileSystem.CreateDirectory(dir);

                if (!fileSystem.FileExists(fullPath))
                {
                    return defaultValue;
                }
                using (var stream = new IsolatedStorageFileStream(fullPath, FileMode.OpenOrCreate, FileAccess.Read, fileSystem))
                using (var reader = new StreamReader(stream))
                {
                    var result = reader.ReadToEnd();
                    // Unlike a missing file, an empty file yields null only when the default is
                    // null; with a default of "x" an empty file returns "".
                    if (string.IsNullOrEmpty(result) && defaultValue == null)
                        return null;
                    return result;
                }
            }
        }

        public void Set(string key, string value)
        {
            var fullPath = GetFullPath(key);
            using (var fileSystem = GetIsolatedStorageFile())
            {
                var dir = Path.GetDirectoryName(fullPath);
                if (!string.IsNullOrEmpty(dir))
                    fileSystem.CreateDirectory(dir);
                // FileMode.Create truncates any earlier value before writing.
                using (var stream = new IsolatedStorageFileStream(fullPath, FileMode.Create, FileAccess.Write, fileSystem))
                using (var writer = new StreamWriter(stream))
                    writer.Write(value);
            }
        }

        public void Delete(string path)
        {
            using (var fileSystem = GetIsolatedStorageFile())
            {
                var fullPath = GetFullPath(path);
                if (fileSystem.FileExists(fullPath))
                    fileSystem.DeleteFile(fullPath);
            }
        }

        private string GetFullPath(string path)
        {
            var result = path;
            if (!Path.HasExtension(result))
                result = Path.ChangeExtension(result, ".dat");
            return result;
        }
    }
}
