/*
 * Declares a modal editor view model whose add and update methods take no arguments and have empty
 * bodies, and a detail model holding a key, day of crop, and optional yield and flush.
 */
using System;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Planning.Views
{
    internal class CropPlanDetailEditorViewModel : ModalViewModelBase
    {
        public void ShowAdd()
        {

        }
        public void ShowUpdate()
        {
            
        }
    }

    internal class CropPlanDetailModel
    {
        public Guid Guid { get; set; }
        public int DayOfCrop { get; set; }
        public decimal? Yield { get; set; }
        public int? Flush { get; set; }
    }
}
