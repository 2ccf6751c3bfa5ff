/*
 * Holds a string key/value pair, plus a list of pairs that also works as a lookup table. Keys
 * match by ordinal, case-sensitive equality. The list may hold duplicate keys when pairs are added
 * through Add.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace ValreTra.FarmManager
{
    public class NameValuePair
    {
        private string key;
        private string value;

        public NameValuePair()
        {
        }

        public NameValuePair(string key, string value)
        {
            this.Key = key;
            this.Value = value;
        }

        public string Key
        {
            get { return key; }
            set { key = value; }
        }

        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }

    public class NameValuePairCollection : List<NameValuePair>
    {
        public void Add(string name, string value)
        {
            Add(new NameValuePair(name, value));
        }

        /// <summary>
        /// Reading a missing key gives an empty string, not null. With duplicate keys, both getting
        /// and setting use the first match.
        /// </summary>
        public string this[string key]
        {
            get
            {
                NameValuePair nvp = FindItem(key);
                if (nvp == null)
                    return String.Empty;
                else
                    return nvp.Value;
            }
            set
            {
                NameValuePair nvp = FindItem(key);
                // A missing key is appended at the end.
                if (nvp == null)
                    Add(new NameValuePair(key, value));
                else
                    nvp.Value = value;
            }
        }

        private NameValuePair FindItem(string key)
        {
            return this.FirstOrDefault(nvp => nvp.Key == key);
        }

        /// <summary>
        /// Keys come back in list order, duplicates included.
        /// </summary>
        public string[] GetKeys()
        {
            string[] results = new string[this.Count];

            int i = 0;
            foreach (NameValuePair nvp in this)
            {
                results[i] = nvp.Key;
                i++;
            }

            return results;
        }
    }
}
