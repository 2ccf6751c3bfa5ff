using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Houses.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Houses.Views
{
    /// <summary>
    /// Modal editor of the area each picker picked in one flush of a cycle. Save stores every
    /// picker's area, then closes and calls back once the last one is stored.
    /// </summary>
    public class UpdateCycleFlushAreaViewModel : ModalViewModelBase
    {
        private int flush;
        private Guid cycleGuid;
        private Guid houseGuid;
        private Action areasUpdated;
        private List<PickerFlushArea> pickers;

        public override string Title => string.Format("Flush {0} Areas", flush);

        public List<PickerFlushArea> Pickers
        {
            get { return pickers; }
            private set
            {
                pickers = value;
                NotifyOfPropertyChange(() => Pickers);
            }
        }

        public void Show(int flush, Guid cycleGuid, Guid houseGuid, Action areasUpdated, List<PickerFlushArea> pickers)
        {
            this.flush = flush;
            this.cycleGuid = cycleGuid;
            this.houseGuid = houseGuid;
            this.areasUpdated = areasUpdated;
            Pickers = pickers;

            base.Show();
            shell.ShowInModal(this, true);
        }

        public void Save()
        {
            if (pickers.Count == 0)
            {
                Done();
                return;
            }

            var dispatcher = ServiceLocator.Current.GetInstance<IRequestDispatcher>();
            // Callbacks come back on the UI thread one at a time, so the count needs no lock.
            var pending = pickers.Count;
            foreach (var picker in pickers)
            {
                dispatcher.Execute<UpdateFlushAreaRequest, UpdateFlushAreaResponse>(new UpdateFlushAreaRequest(cycleGuid, houseGuid, picker.Guid, flush, picker.Area), (req, res, ex) =>
                {
                    if (ex != null)
                        LogManager.Log<UpdateCycleFlushAreaViewModel>(ex);

                    if (--pending == 0)
                        Done();
                });
            }
        }

        public void Cancel()
        {
            shell.CloseModalView(true);
        }

        private void Done()
        {
            shell.CloseModalView(true);
            areasUpdated?.Invoke();
        }
    }
}
