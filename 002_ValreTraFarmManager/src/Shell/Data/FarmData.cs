/*
 * Plain record of the farm's settings: name, currency, weight unit, flush and cycle intervals, two
 * password levels, and the registration and address details. No column map for it appears
 * alongside.
 */
using System;

namespace ValreTra.FarmManager.Shell.Data
{
    /// <summary>
    /// The farm the signed-in user works for, stored in the Farm table.
    /// </summary>
    public class FarmData
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string Currency { get; set; }
        public bool Active { get; set; }
        public string AdminUser { get; set; }
        /// <summary>
        /// The unit quantities are weighed in.
        /// </summary>
        public WeightUnit Unit { get; set; }
        public int FlushInterval { get; set; }
        public int CycleInterval { get; set; }
        public bool UseSdCard { get; set; }
        public string Level1Password { get; set; }
        public string Level2Password { get; set; }
        /// <summary>
        /// A flag only; this record does nothing with it.
        /// </summary>
        public bool GenerateYieldFromPicking { get; set; }
        public string RegisteredNumber { get; set; }
        public string Address { get; set; }
        public string ProducerOrganisation { get; set; }
    }
}
