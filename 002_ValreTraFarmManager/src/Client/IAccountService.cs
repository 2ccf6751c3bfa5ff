/*
 * Contracts for storing accounts and tracking the selected one. An IAccount is identified by its
 * Guid, which is read-only here, while Name stays settable.
 */
using System;
using System.Collections.Generic;

namespace ValreTra.FarmManager.Client
{
    public interface IAccountService
    {
        IEnumerable<IAccount> GetAvailableAccounts();
        void AddAccount(IAccount account);
        void UpdateAccount(IAccount account);
        void DeleteAccount(IAccount account);

        bool SetSelectedAccount(IAccount farm);
        IAccount GetSelectedAccount();
    }

    public interface IAccount
    {
        string Name { get; set; }
        Guid Guid { get; }

        void UpdateName(string name);
    }
}
