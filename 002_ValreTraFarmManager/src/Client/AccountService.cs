/*
 * Keeps the account list as JSON in accounts.dat under the root application folder. The selected
 * account is held only in memory. Add, update and delete each read the whole file, change the list
 * and write it all back. Each account also owns a folder under the same root, named by its Guid,
 * and DeleteAccount removes that folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ValreTra.FarmManager.Json;

namespace ValreTra.FarmManager.Client
{
    public class AccountService : IAccountService
    {
        private const string accountFilePath = "accounts.dat";
        private readonly string filePath;
        private IAccount selectedAccount;

        public AccountService()
        {
            filePath = Path.Combine(ApplicationFolders.Get(AppFolder.Root), accountFilePath);
        }

        /// <summary>
        /// A missing or blank file falls back to a list holding at most the initial account.
        /// Otherwise the file's JSON array is returned as Account objects.
        /// </summary>
        public IEnumerable<IAccount> GetAvailableAccounts()
        {
            var content = string.Empty;
            if (File.Exists(filePath))
            {
                content = File.ReadAllText(filePath);
            }

            if (!string.IsNullOrWhiteSpace(content))
            {
                return JsonSerialization.Deserialize<Account[]>(content);
            }

            var accounts = new List<IAccount>();
            var initial = BuildInitialFolders();
            if (initial != null)
            {
                accounts.Add(initial);
            }
            return accounts;
        }

        private IAccount BuildInitialFolders()
        {
            return null;
        }

        public void AddAccount(IAccount account)
        {
            var existing = GetAvailableAccounts().ToList();
            // Duplicates are judged by Guid only, so two accounts with the same name are allowed.
            if (existing.Exists(e => e.Guid == account.Guid))
            {
                throw new Exception("Farm Already Exists");
            }

            existing.Add(account);
            // The sort is ordinal, so uppercase letters sort before lowercase: "Zeta" comes before
            // "alpha".
            existing.Sort((l, r) => string.CompareOrdinal(l.Name, r.Name));
            SaveAccounts(existing);
        }

        private void SaveAccounts(List<IAccount> existing)
        {
            File.WriteAllText(filePath, JsonSerialization.Serialize(existing));
        }

        public void UpdateAccount(IAccount account)
        {
            var existing = GetAvailableAccounts().ToList();
            // Single throws unless exactly one stored account has the Guid. Only the name is
            // copied, and it goes through UpdateName's 50-character cut.
            existing.Single(a => a.Guid == account.Guid).UpdateName(account.Name);
            SaveAccounts(existing);
        }

        public void DeleteAccount(IAccount account)
        {
            // The account is looked up before its farm folder is deleted, so if the account is
            // missing the folder is left in place.
            var existing = GetAvailableAccounts().ToList();
            var match = existing.Single(a => a.Guid == account.Guid);

            var farmDirectory = GetFarmDirectory(account);
            if (Directory.Exists(farmDirectory))
            {
                Directory.Delete(farmDirectory, true);
            }

            existing.Remove(match);
            SaveAccounts(existing);
        }

        private static string GetFarmDirectory(IAccount account)
        {
            return Path.Combine(ApplicationFolders.Get(AppFolder.Root), account.Guid.ToString());
        }

        public bool SetSelectedAccount(IAccount account)
        {
            // Single throws InvalidOperationException when the Guid is not stored, so an unknown
            // account raises an exception instead of returning false. The stored copy is kept, not
            // the argument.
            var match = GetAvailableAccounts().ToList().Single(a => a.Guid == account.Guid);
            try
            {
                selectedAccount = match;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// This is null until SetSelectedAccount succeeds. The selection lives only in this
        /// instance and is never written to the file.
        /// </summary>
        public IAccount GetSelectedAccount()
        {
            return selectedAccount;
        }
    }
}
