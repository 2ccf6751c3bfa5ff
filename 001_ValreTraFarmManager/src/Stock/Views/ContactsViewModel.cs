/*
 * Lists contacts in the main content panel and forwards add, update and remove requests to
 * delegates set by the caller. Show with a list replaces the bound collection. Picking a contact
 * calls the update delegate and then clears the selection after a short delay, so the list acts
 * like a set of buttons and the same contact can be picked again. Remove asks for confirmation,
 * drops the contact from the shown list and then calls the delete delegate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
    public class ContactsViewModel : ViewModelBase, IContactsView
    {
        private ObservableCollection<ContactData> contacts;
        private ContactData selectedContact;

        public override string Title => "Manage Contacts";

        public override void Show()
        {
            shell.ResetContentPanel(true);
            shell.ShowInContentPanel(this, true);
        }

        public ObservableCollection<ContactData> Contacts
        {
            get => contacts;
            set
            {
                if (Equals(value, contacts))
                {
                    return;
                }

                contacts = value;
                NotifyOfPropertyChange(() => Contacts);
            }
        }

        public ContactData SelectedContact
        {
            get => selectedContact;
            set
            {
                if (Equals(value, selectedContact))
                {
                    return;
                }

                selectedContact = value;
                NotifyOfPropertyChange(() => SelectedContact);
                // Clearing the selection also passes through here with null, which skips the
                // update delegate.
                if (selectedContact != null)
                {
                    UpdateContact?.Invoke(selectedContact);
                }

#pragma warning disable CS4014
                // About 100 ms later the selection is reset to null on the UI thread; the null
                // pass schedules one more reset, which returns early because the value has not
                // changed.
                Task.Factory.StartNew(() => { Thread.Sleep(100); }).ContinueWith(_ => SelectedContact = null,
                    TaskScheduler.FromCurrentSynchronizationContext());
#pragma warning restore CS4014
            }
        }

        public void Add()
        {
            AddContact?.Invoke();
        }

        public void Remove(ContactData contact)
        {
            // With no delete delegate nothing is removed, not even from the shown list.
            if (contact == null || DeleteContact == null)
            {
                return;
            }

            if (MessageBox.Show("Are you sure you want to remove " + contact.Name + "?", "Remove", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The shown list is updated before the delegate runs, so the row disappears even
                // if the delete itself later fails.
                contacts.Remove(contact);
                DeleteContact(contact);
            }
        }

        public void Show(List<ContactData> contacts)
        {
            Contacts = contacts.ToObservableCollection();
        }

        public Action<ContactData> DeleteContact { get; set; }

        public Action<ContactData> UpdateContact { get; set; }

        public Action AddContact { get; set; }
    }
}
