/*
 * Holds an account's name and Guid. UpdateName keeps at most 50 characters, so a 60-character name
 * keeps only its first 50.
 */
using System;

namespace ValreTra.FarmManager.Client
{
    public class Account : IAccount
    {
        public string Name { get; set; }

        public Guid Guid { get; set; }

        public void UpdateName(string name)
        {
            Name = name.Length > 50 ? name.Substring(0, 50) : name;
        }
        
        public override string ToString()
        {
            return Name;
        }
    }
}
