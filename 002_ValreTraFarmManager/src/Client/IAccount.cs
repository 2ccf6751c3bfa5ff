/*
 * An account has a name and a Guid. The account service lists, adds, updates and deletes accounts
 * and tracks one selected account; SetSelectedAccount returns a bool.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Client
{
    public interface IAccount
    {
        string Name { get; }
        Guid Guid { get; }

        void UpdateName(string name);
    }

    public interface IAccountService
    {
        IEnumerable<IAccount> GetAvailableAccounts();
        void AddAccount(IAccount account);
        bool SetSelectedAccount(IAccount account);
        IAccount GetSelectedAccount();
        void UpdateAccount(IAccount account);
        void DeleteAccount(IAccount account);
    }
}
