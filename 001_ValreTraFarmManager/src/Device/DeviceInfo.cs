/*
 * Describes the local machine from the current Windows account: Name is read once and lowercased
 * on each read, and ID is a hash of that name, also computed once and cached.
 */
using System;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;

namespace ValreTra.FarmManager.Device
{
    public class DeviceInfo : IDeviceInfo
    {
        private string name;
        private string id;

        public string Name
        {
            get
            {
                if (name == null)
                {
                    var identity = WindowsIdentity.GetCurrent() ?? WindowsIdentity.GetAnonymous();

                    name = identity.Name;
                }
                return name.ToLower();
            }
        }

        public string ID
        {
            get
            {
                if (id == null)
                {
                    var encoding = Encoding.UTF8;
                    var sha1 = new SHA1CryptoServiceProvider();
                    var nameBytes = encoding.GetBytes(Name);

                    // BitConverter writes the 20-byte SHA-1 digest as uppercase hex pairs joined
                    // by hyphens, 59 characters in all; because Name is lowercased first, account
                    // names that differ only in case share an ID.
                    id = BitConverter.ToString(sha1.ComputeHash(nameBytes));
                }
                return id;
            }
        }

        public string Os => Environment.OSVersion.ToString();

        public string Processor => "x86";

        public System.Guid UniqueIdentity { get; set; }

        public override string ToString()
        {
            return $"[DeviceInfo: Name={Name}, ID={ID}, Os={Os}, Processor={Processor}]";
        }
    }
}
