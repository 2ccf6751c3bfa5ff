/*
 * Stores and reloads the device's registration response in a local store. Saving serializes the
 * response to JSON, encrypts it with a key built from the response's ticket plus this device's ID
 * and name, and writes the version, the plain ticket and the encrypted data. Loading reads these
 * three values back, picks a deserializer by version, and caches the result. One lock guards both
 * the cache and the store.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Core.Security.Cryptography;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.Client
{
	public class RegistrationService : IRegistrationService
	{
		readonly IDeviceInfo deviceInfo;
		readonly ILocalStore store;
	    readonly ICryptoManager crypto;

		/// <summary>
		/// Last loaded response, shared by every caller. Saving sets it back to null.
		/// </summary>
		RegistrationResponse cachedResponse;

	    // Each account keeps its own registration, in the data folder AccountsController sets for it.
	    static string StoreName => System.IO.Path.Combine(ApplicationFolders.Get(AppFolder.Data), "registration");
		/// <summary>
		/// The version and ticket are stored in plain text next to the encrypted data. Loading
		/// needs the ticket to rebuild the decryption key and the version to choose a deserializer.
		/// </summary>
		const string VersionKeyName = "version";
		const string TicketKeyName = "ticket";
		const string DataKeyName = "data";

		const int CurrentVersion = 1;

		readonly object locker = new object();

		/// <summary>
		/// Maps each stored version number to the function that reads it. Only version 1 is
		/// registered.
		/// </summary>
		readonly Dictionary<int, Func<string, string, RegistrationResponse>> deserialize = new Dictionary<int, Func<string, string, RegistrationResponse>>();

		public RegistrationService(IDeviceInfo deviceInfo, ILocalStore store, ICryptoManager crypto)
		{
			if (store == null)
			{
				throw new ArgumentNullException("store");
			}

			if (deviceInfo == null)
			{
				throw new ArgumentNullException("deviceInfo");
			}

			if (crypto == null)
			{
				throw new ArgumentNullException("crypto");
			}

            this.deviceInfo = deviceInfo;
			this.store = store;
			this.crypto = crypto;

			deserialize[1] = VersionOneDeserialize;
		}

		/// <summary>
		/// Always returns a response object. When nothing can be loaded, an empty
		/// RegistrationResponse is cached and returned, and it stays cached until forceLoad is
		/// passed or a save clears the cache.
		/// </summary>
		public RegistrationResponse LoadRegistrationResponse(bool forceLoad = false)
		{
			lock (locker)
			{
				if (!forceLoad && cachedResponse != null)
				{
					return cachedResponse;
				}

				RegistrationResponse response = null;

				try
				{
					if (store.OpenRead(StoreName))
					{
						try
						{
                            // A missing version gives 0 through Convert.ToInt32, which has no
                            // deserializer. Non-numeric text throws FormatException, which the
                            // outer catch logs.
                            int version = Convert.ToInt32(store.GetValue(VersionKeyName));
							string token = store.GetValue(TicketKeyName);
							string activationData = store.GetValue(DataKeyName);

							Func<string, string, RegistrationResponse> deserializeFunc;

							// Empty data or an unknown version leaves response null, so the empty
							// fallback is used.
							if (!string.IsNullOrEmpty(activationData) && deserialize.TryGetValue(version, out deserializeFunc))
							{
							    response =  deserializeFunc(token, activationData);
							}
						}
						finally
						{
							// The store is closed even when reading or decrypting throws.
							store.Close();
						}
					}
				}
				catch (Exception ex)
				{
					LogManager.Log<RegistrationService>(ex);
				}

				cachedResponse = response ?? new RegistrationResponse();

				return cachedResponse;
			}
		}

	    /// <summary>
	    /// Ties the key to the ticket and to this device's ID and name. Data saved on another
	    /// device, or before the ID or name changed, is read with a different key.
	    /// </summary>
	    private string GenerateKey(string key)
	    {
	        return string.Format("{0}:{1}:{2}", key, deviceInfo.ID, deviceInfo.Name);
	    }

		/// <summary>
		/// Returns null on CryptographicException, JsonException or FormatException after logging.
		/// Other exceptions reach the catch in LoadRegistrationResponse.
		/// </summary>
		RegistrationResponse VersionOneDeserialize(string token, string data)
		{
			try
			{
			    string decryptedJson = crypto.Decrypt(data, GenerateKey(token));

			    RegistrationResponse response = JsonSerialization.Deserialize<RegistrationResponse>(decryptedJson);

			    if (response == null)
			    {
			        return null;
			    }
			    
			    return response;
			}
			catch (CryptographicException ex)
			{
				LogManager.Log<RegistrationService>(ex);
				return null;
			}
			catch (JsonException ex)
			{
				LogManager.Log<RegistrationService>(ex);
				return null;
			}
		    catch (FormatException ex)
		    {
                LogManager.Log<RegistrationService>(ex);
		        return null;
		    }
		}

        public string SerializeActivationResponse(int version, RegistrationResponse response)
	    {
            string serializedJson = JsonSerialization.Serialize(response);
            // Encrypts with the same key GenerateKey will rebuild at load time from the stored
            // ticket.
            return crypto.Encrypt(serializedJson, GenerateKey(response.Ticket));
	    }

	    /// <summary>
	    /// Clears the cache before writing, so the next load reads back what was stored. If
	    /// OpenWrite returns false, nothing is written but the cache is still cleared.
	    /// </summary>
	    void SaveActivationResponse(RegistrationResponse response, string activationXml)
		{
			lock (locker)
			{
				// clear the cache
				cachedResponse = null;

				if (store.OpenWrite(StoreName, false))
				{
					try
					{
						// Writing CurrentVersion makes the next load pick VersionOneDeserialize,
						// which matches the format SerializeActivationResponse produces.
						store.SetValue(VersionKeyName, CurrentVersion.ToString());
						store.SetValue(TicketKeyName, response.Ticket);
						store.SetValue(DataKeyName, activationXml);
					}
					finally
					{
						store.Close();
					}
				}
			}
		}

		/// <summary>
		/// Encryption runs outside the lock. Only the cache reset and the store write are locked.
		/// </summary>
		public void SaveRegistrationResponse(RegistrationResponse response)
		{
            string activationXml = SerializeActivationResponse(CurrentVersion, response);
			SaveActivationResponse(response, activationXml);
		}
	}
}
