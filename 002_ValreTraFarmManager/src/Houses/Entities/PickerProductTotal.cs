/*
 * Extends ProductTotal with the picker's Guid and sticker text.
 */
using System;

namespace ValreTra.FarmManager.Houses.Entities
{
    public class PickerProductTotal : ProductTotal
    {
        public Guid PickerGuid { get; set; }
        public string PickerSticker { get; set; }
    }
}
