/*
 * Encrypts and decrypts strings with Rijndael, combining the caller's key with this device's ID
 * and a fixed IV string held by the instance.
 */
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Security.Cryptography;
using System;

namespace ValreTra.FarmManager.Shell.Service
{
    public class CryptoManager : ICryptoManager
    {
        private IDeviceInfo deviceInfo;

        private readonly string iv = "@4f=76f0e1c9g5H1";
        public CryptoManager(IDeviceInfo deviceInfo)
        {
            // Every Encrypt and Decrypt call reads the device ID, so a null device is rejected
            // here rather than on first use.
            if (deviceInfo == null) { throw new ArgumentNullException("deviceInfo"); }

            this.deviceInfo = deviceInfo;
        }

        #region ICryptoManager Members

        public string Encrypt(string plainText, string key)
        {
            return Rijndael.Encrypt(plainText, key, deviceInfo.ID, iv);
        }

        public string Decrypt(string cipherText, string key)
        {
            return Rijndael.Decrypt(cipherText, key, deviceInfo.ID, iv);
        }

        #endregion
    }
}
