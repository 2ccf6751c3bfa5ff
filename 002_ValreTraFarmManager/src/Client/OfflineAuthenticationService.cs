/*
 * Wraps an online provider so authentication still works without the server. It keeps one
 * encrypted cache of the last good login in the local store, under the Data folder's "Offline"
 * entry. An online Authorised result writes the cache, NotAvailable falls back to it, and any
 * other status wipes it. With no online provider, the cache alone decides. The cache key mixes
 * device ID, username, password hash and server URL, so the same credentials on another device or
 * server give a different key. Register and Authorise go straight to the online provider.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Core.Security.Cryptography;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Json;
using ValreTra.FarmManager.Security.Cryptography;

namespace ValreTra.FarmManager.Client
{
    public class OfflineAuthenticationService : IOfflineAuthenticationService
	{
        private readonly IAuthenticationProvider provider;
		private readonly ILocalStore store;
        private readonly ICryptoManager crypto;
        private readonly IMobileServer server;
        private readonly IDeviceInfo deviceInfo;
		
        /// <summary>
        /// Written as the "version" value on every write or wipe. ReadCredentials does not check
        /// it.
        /// </summary>
        private const int CurrentVersion = 2;
		private const string VersionKeyName = "version";
		private const string DataKeyName = "data";
		// Kept with the selected account, as its registration is.
		private static string StoreKeyName => System.IO.Path.Combine(ApplicationFolders.Get(AppFolder.Data), "Offline");

        public OfflineAuthenticationService(IOnlineAuthenticationService provider, ILocalStore store, ICryptoManager crypto, IDeviceInfo deviceInfo, IMobileServer server)
        {
            if (store == null)
            {
                throw new ArgumentNullException("store");
            }

            if (crypto == null)
            {
                throw new ArgumentNullException("crypto");
            }

            if (deviceInfo == null)
            {
                throw new ArgumentNullException("deviceInfo");
            }

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }
            
            this.provider = provider;
			this.store = store;
			this.crypto = crypto;
            this.deviceInfo = deviceInfo;
            this.server = server;
        }

        #region IAuthenticationService implementation

        public AuthenticationResponse Authenticate(Guid deviceGuid, Guid farmGuid, string username, string password)
		{
            // If we are directly calling offline provider with no backup handler then do it in this call
            if (provider == null)
            {
                return InternalAuthenticate(username, password);
            }

            // If not then the success or failure comes from the backup handler
            var response = provider.Authenticate(deviceGuid, farmGuid, username, password);
            switch (response.Status)
            {
                // The server is unreachable, so the cached login decides. That response names this
                // service as Provider.
                case AuthenticationStatus.NotAvailable:
                    response = InternalAuthenticate(username, password);
                    break;
                case AuthenticationStatus.Authorised:
                    WriteCredentials(username, password);
                    break;
                // Unauthorised from the server clears the cache, so a changed or revoked password
                // also stops working offline.
                default:
                    WipeCredentials();
                    break;
            }

            return response;
		}

		public bool Register(string username, string password, RegisterRequest request)
		{
            return provider.Register(username, password, request);
		}

        public AuthorisationResponse Authorise(string username, string password)
        {
            return provider.Authorise(username, password);
        }

        #endregion

        private AuthenticationResponse InternalAuthenticate(string username, string password)
        {
            // The response starts as NotAvailable, which is what a missing, unreadable or expired
            // cache returns.
            var response = new AuthenticationResponse { Provider = this, Status = AuthenticationStatus.NotAvailable };

            var cache = ReadCredentials(GenerateKey(username, password));
            if (cache != null)
            {
                // Expiry applies only when CredentialsExpiry is positive. In that case, the cache
                // is refused once DateTime.Now reaches ExpiryDate, giving NotAvailable rather than
                // Unauthorised.
                var authenticate = cache.CredentialsExpiry <= 0 || cache.ExpiryDate > DateTime.Now;
                if (!authenticate)
                {
                    response.Status = AuthenticationStatus.NotAvailable;
                    return response;
                }
                        

                // Compares the SHA256 hash of the typed password with the stored hash. A match
                // gives Authorised and a mismatch gives Unauthorised.
                authenticate = authenticate && ComparePasswords(SHA256.ComputeHash(password), cache.Password);
                if (authenticate)
                {
                    response.Status = AuthenticationStatus.Authorised;
                }
                else
                {
                    response.Status = AuthenticationStatus.Unauthorised;
                }
            }

            return response;
        }

        private bool ComparePasswords(string p1, string p2)
        {
            return p1 == p2;
        }

        /// <summary>
        /// If OpenWrite returns false, nothing is saved. Any exception is swallowed, so a cache
        /// failure never changes the login result.
        /// </summary>
        private void WriteCredentials(string username, string password)
		{
			try
			{
				if (store.OpenWrite(StoreKeyName, false))
				{
					try
					{
						store.SetValue(VersionKeyName, CurrentVersion.ToString());

					    var key = GenerateKey(username, password);
						// There is only one data slot, so a login by another user replaces the
						// previous user's cache.
						store.SetValue(DataKeyName, Serialize(key, password));
					}
					finally
					{
						store.Close();
					}
				}
			}
			catch
			{
				// Ignore for now
			}
		}

		/// <summary>
		/// Keeps the store entry but sets the data to an empty string, which ReadCredentials treats
		/// as no cache.
		/// </summary>
		private void WipeCredentials()
		{
			try
			{
				if (store.OpenWrite(StoreKeyName, false))
				{
					try
					{
						store.SetValue(VersionKeyName, CurrentVersion.ToString());
						store.SetValue(DataKeyName, string.Empty);
					}
					finally
					{
						store.Close();
					}
				}
			}
			catch
			{
				// Ignore for now
			}
		}

		private string Serialize(string key, string password)
		{
			// The record holds the password hash and an expiry five days from now. It is
			// serialised to JSON and encrypted with the key from GenerateKey.
			var cache = new CachedCredentials { Password = SHA256.ComputeHash(password), ExpiryDate = DateTime.Now.AddDays(5) };
            string content = JsonSerialization.Serialize(cache);
			return crypto.Encrypt(content, key);
		}
        
        /// <summary>
        /// Returns null when the store cannot be opened, the data is empty, or decryption or
        /// parsing fails. The store is closed even if reading throws.
        /// </summary>
        private CachedCredentials ReadCredentials(string key)
        {
            CachedCredentials cache = null;

            if (store.OpenRead(StoreKeyName))
            {
                try
                {
                    string content = store.GetValue(DataKeyName);
                    if (!String.IsNullOrEmpty(content))
                    {
                        cache = Deserialize(key, content);
                    }
                }
                finally
                {
                    store.Close();
                }
            }
            return cache;
        }

        /// <summary>
        /// Only the crypto library's CryptographicException and JsonException map to null. Any
        /// other exception propagates to the caller.
        /// </summary>
        private CachedCredentials Deserialize(string key, string cipherContent)
        {
            try
            {
                string content = crypto.Decrypt(cipherContent, key);
                return JsonSerialization.Deserialize<CachedCredentials>(content);
            }
            catch (Core.Security.Cryptography.CryptographicException)
            {
                return null;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private string GenerateKey(string username, string password)
        {
            // The key text is deviceId:username:passwordHash:serverUrl. ServerName must be set,
            // because its Url is read here.
            return string.Format("{0}:{1}:{2}:{3}", deviceInfo.ID , username, SHA256.ComputeHash(password), server.ServerName.Url);
        }
    }
}
