/*
 * A modal view model for creating or editing a packaging record with a description, cost, hired
 * flag and system type code. ShowForAdd and ShowForUpdate set the mode flags, copy the type list,
 * store a callback and open the modal. Add copies the edited values into a new PackagingData, and
 * Update copies them into the existing one; each then hands the record to the callback and closes.
 * Property setters raise change notices for CanAdd and CanUpdate, which decide when each action is
 * allowed. Close drops the record and both callbacks.
 */
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Picking.Data;
using ValreTra.FarmManager.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// Interaction logic for UpdatePackagingView.xaml
    /// </summary>
    public partial class UpdatePackagingView : UserControl
    {
        public UpdatePackagingView()
        {
            InitializeComponent();
        }
    }

    public class UpdatePackagingViewModel : ModalViewModelBase
    {
        private PackagingData packaging;
        private string description;
        private string systemType;
        private decimal cost;
        private bool isHired;
        private bool isAdd;
        private bool isUpdate;

        private Action<PackagingData> addAction;
        private Action<PackagingData> updateAction;
        private List<ProductType> systemTypes;

        /// <summary>
        /// systemType is cleared through the field, bypassing the setter, so no description fill-in
        /// or change notice runs.
        /// </summary>
        public void ShowForAdd(List<ProductType> productTypes, Action<PackagingData> addAction)
        {
            this.IsAdd = true;
            this.IsUpdate = false;
            this.addAction = addAction;
            this.SystemTypes = new List<ProductType>(productTypes);
            this.systemType = null;
            this.shell.ShowInModal(this, true);
        }

        public void ShowForUpdate(PackagingData packaging, List<ProductType> productTypes, Action<PackagingData> updateAction)
        {
            // packaging is stored before the setters below because CanUpdate compares the edited
            // values with it once IsUpdate is true.
            this.packaging = packaging;
            this.updateAction = updateAction;

            this.Description = packaging.Description;
            this.Cost = packaging.Cost;
            // The record keeps the hired flag as a "Y" or "N" string; any other value, including
            // null, reads as not hired.
            this.IsHired = string.Equals("Y", packaging.IsHired, StringComparison.OrdinalIgnoreCase);
            // Description is already set from the record, so this setter fills it from the type
            // list only when the stored description is blank.
            this.SystemType = packaging.SystemCode;
            this.IsAdd = false;
            this.IsUpdate = true;

            this.SystemTypes = new List<ProductType>(productTypes);

            this.shell.ShowInModal(this, true);
        }

        public List<ProductType> SystemTypes
        {
            get
            {
                return this.systemTypes;
            }
            set
            {
                // Equals compares list references here, so a new list with the same items still
                // raises a notice.
                if (Equals(value, this.systemTypes)) return;
                this.systemTypes = value;
                this.NotifyOfPropertyChange("SystemTypes");
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (value == this.description) return;
                this.description = value;
                this.NotifyOfPropertyChange(() => this.Description);
                this.NotifyOfPropertyChange(() => this.CanAdd);
                this.NotifyOfPropertyChange(() => this.CanUpdate);
            }
        }

        public string SystemType
        {
            get { return this.systemType; }
            set
            {
                if (value == this.systemType) return;
                this.systemType = value;

                // A blank description is filled from the chosen type's Description, or set to null
                // when no type has that code. A description the user typed is kept.
                if (string.IsNullOrWhiteSpace(this.Description))
                {
                    this.Description = this.systemTypes.FirstOrDefault(t => t.Code == this.systemType)?.Description;
                }

                this.NotifyOfPropertyChange(() => this.SystemType);
                this.NotifyOfPropertyChange(() => this.CanAdd);
                this.NotifyOfPropertyChange(() => this.CanUpdate);
            }
        }

        public decimal Cost
        {
            get { return this.cost; }
            set
            {
                if (value == this.cost) return;
                this.cost = value;
                this.NotifyOfPropertyChange(() => this.Cost);
                this.NotifyOfPropertyChange(() => this.CanUpdate);
            }
        }

        public bool IsHired
        {
            get { return this.isHired; }
            set
            {
                if (value == this.isHired) return;
                this.isHired = value;
                this.NotifyOfPropertyChange(() => this.IsHired);
                this.NotifyOfPropertyChange(() => this.CanUpdate);
            }
        }

        /// <summary>
        /// Adding needs only a non-blank description; cost, hired flag and system type may stay
        /// unset.
        /// </summary>
        public bool CanAdd
        {
            get
            {
                return this.IsAdd &&
                    !string.IsNullOrWhiteSpace(this.Description);
            }
            set { }
        }

        public void Add()
        {
            if (!this.IsAdd) { return; }
            // Each Add builds a fresh record, and the callback receives it.
            this.packaging = new PackagingData();
            this.packaging.Description = this.Description;
            this.packaging.Cost = this.Cost;
            this.packaging.IsHired = this.IsHired ? "Y" : "N";
            this.packaging.SystemCode = this.SystemType;
            this.addAction(this.packaging);
            this.Close();
        }

        public bool IsAdd
        {
            get { return this.isAdd; }
            set
            {
                if (value.Equals(this.isAdd)) return;
                this.isAdd = value;
                this.NotifyOfPropertyChange(() => this.IsAdd);
            }
        }

        /// <summary>
        /// Updating needs a description, a system type, a callback and at least one value that
        /// differs from the stored record. For example, changing only Cost from 1.50 to 1.75
        /// enables it.
        /// </summary>
        public bool CanUpdate
        {
            get
            {
                return this.IsUpdate &&
                    !string.IsNullOrWhiteSpace(this.Description) &&
                    !string.IsNullOrWhiteSpace(this.SystemType) &&
                    (this.packaging.Description != this.Description ||
                    this.packaging.SystemCode != this.SystemType ||
                    this.packaging.Cost != this.Cost ||
                    !string.Equals(this.packaging.IsHired, this.IsHired ? "Y" : "N", StringComparison.OrdinalIgnoreCase)) &&
                    this.updateAction != null;
            }
            set { }
        }

        public void Update()
        {
            if (!this.IsUpdate || this.packaging == null || this.updateAction == null) { return; }
            // Writes into the same object that was passed to ShowForUpdate, so the caller's record
            // has changed before the callback runs.
            this.packaging.Description = this.Description;
            this.packaging.Cost = this.Cost;
            this.packaging.IsHired = this.IsHired ? "Y" : "N";
            this.packaging.SystemCode = this.SystemType;
            this.updateAction(this.packaging);
            this.Close();
        }

        public bool IsUpdate
        {
            get { return this.isUpdate; }
            set
            {
                if (value.Equals(this.isUpdate)) return;
                this.isUpdate = value;
                this.NotifyOfPropertyChange(() => this.IsUpdate);
            }
        }

        public void Cancel()
        {
            this.Close();
        }
        /// <summary>
        /// Drops the references to the caller's record and callbacks; IsAdd and IsUpdate keep their
        /// values.
        /// </summary>
        public override void Close()
        {
            base.Close();
            this.shell.CloseModalView(true);
            this.packaging = null;
            this.updateAction = null;
            this.addAction = null;
        }
    }
}
