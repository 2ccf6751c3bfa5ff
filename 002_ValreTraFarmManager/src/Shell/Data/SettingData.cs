/*
 * Holds one farm-scoped setting as a name and value string pair, keyed by its own Guid.
 */
using System;

namespace ValreTra.FarmManager.Shell.Data
{
    public class SettingData
    {
        public Guid Guid { get; set; }
        public Guid FarmGuid { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
