/*
 * A key/value store that persists each path as one JSON-serialized NameValuePairCollection in the
 * keychain. Callers open a path for reading or writing, get or set values, and then Close. Only a
 * write-opened store saves on Close, replacing the whole entry. Only one path can be open at a
 * time per instance, and opening a second throws. Copy duplicates one path's entries from a
 * LocalStore to another store.
 */
using System;
using System.Linq;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.Shell.Service
{
	public class LocalStore : ILocalStore, IDisposable
	{
		/// <summary>
		/// Holds the entries for the open path; it is replaced on every open.
		/// </summary>
		NameValuePairCollection contents;
		/// <summary>
		/// True when opened by OpenWrite; it decides whether Close saves.
		/// </summary>
		bool write;
		bool open;
		/// <summary>
		/// The keychain entry name used by Close when saving.
		/// </summary>
		string key;
		private readonly IKeychain keychain;

		public LocalStore(IKeychain keychain)
		{
			this.keychain = keychain;
		}

		public bool OpenRead(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path"); 
			}
			if (open)
			{
				throw new Exception("Cannot open a store that is already open");
			}

			key = path;
			contents = null;
			write = false;

			var raw = keychain.Get(path, null);
			// A missing or empty entry returns false and leaves the store closed, so GetValue or
			// Close would then throw.
			if (string.IsNullOrEmpty(raw))
			{
				return false;
			}

			contents = JsonSerialization.Deserialize<NameValuePairCollection>(raw);
			open = true;
			return open;

		}

		public string GetValue(string keyName)
		{
			if (keyName == null)
			{
				throw new ArgumentNullException("keyName"); 
			}
			if (!open)
			{
				throw new Exception("Cannot read from a store unless it is open");
			}
			return contents[keyName];
		}

		public void Close()
		{
			if (!open)
			{
				throw new Exception("Cannot close a store that is not open");
			}
			if (write)
			{
				// The whole collection is serialized and overwrites the keychain entry for key.
				var raw = JsonSerialization.Serialize(contents);
				keychain.Set(key, raw);
			}
			open = false;
			write = false;
		}

		public bool OpenWrite(string path, bool persistExistingItems = false)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path"); 
			}
			if (open)
			{
				throw new Exception("Cannot open a store that is already open");
			}
			key = path;
			write = true;
			// Without persistExistingItems the store starts empty. If the stored entry holds a and
			// b and only c is set, Close saves just c.
			contents = new NameValuePairCollection();
			if (persistExistingItems)
			{
				var raw = keychain.Get(path, null);
				if (!string.IsNullOrEmpty(raw))
				{
					contents = JsonSerialization.Deserialize<NameValuePairCollection>(raw);
				}
			}
			open = true;
			return true;
		}

		public void SetValue(string keyName, string value)
		{
			if (keyName == null)
			{
				throw new ArgumentNullException("keyName"); 
			}
			if (!open)
			{
				throw new Exception("Cannot read from a store unless it is open");
			}
			contents[keyName] = value;
		}
		public void Dispose()
		{
			// Does nothing when not open, so Dispose can follow an explicit Close.
			if (!open)
			{
				return;
			}

			Close();
		}

		public  void Delete(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException("path"); 
			}
			if (open)
			{
				throw new Exception("Cannot open a store that is already open");
			}
			keychain.Delete(path);
		}

		/// <summary>
		/// Returns false when the source entry is missing or the destination fails to open. The
		/// destination opens without keeping its existing items, so it ends up with exactly the
		/// source's entries. The finally blocks close both stores even if SetValue throws.
		/// </summary>
		public static bool Copy(string path, LocalStore source, ILocalStore destination)
		{
			if (!source.OpenRead(path))
			{
				return false;
			}

			try
			{
				if (!destination.OpenWrite(path))
				{
					return false;
				}

				try
				{
					// Reads the source's private contents directly, which is why the source must
					// be a LocalStore.
					foreach (var nameValuePair in source.contents)
					{
						destination.SetValue(nameValuePair.Key, nameValuePair.Value);
					}
				}
				finally
				{
					destination.Close();
				}
			}
			finally
			{
				source.Close();
			}

			return true;
		}
	}
}
