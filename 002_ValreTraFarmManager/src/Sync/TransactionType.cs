/*
 * The three allowed txnType strings, compared case-sensitively; TransactionValidator checks
 * membership in Types, and ChangeHandler keys its appliers by them.
 */
using System.Collections.Generic;

namespace ValreTra.FarmManager.Sync
{
    public static class TransactionType
    {
        public const string Insert = "INSERT";
        public const string Update = "UPDATE";
        public const string Delete = "DELETE";

        static readonly List<string> types = new List<string> { Insert, Update, Delete };
        public static List<string> Types { get { return types; } }
    }
}
