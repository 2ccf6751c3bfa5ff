/*
 * Shows the packaging hire view, fetches active contacts for it, and turns the view's save,
 * contact and record actions into dispatcher requests. The handlers are wired when the view is
 * created and cleared before it is destroyed. Each reply reaches the view only while a view is
 * still assigned and the request raised no exception.
 */
using System;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Packaging.Service;
using ValreTra.FarmManager.Packaging.Views;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Stock.Service;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;

namespace ValreTra.FarmManager.Packaging.Controllers
{
  public class PackagingHireController : UI.Controller<IPackagingHireView>
  {
    private readonly IRequestDispatcher dispatcher;

    public PackagingHireController(IRequestDispatcher dispatcher)
    {
      this.dispatcher = dispatcher;
    }

    public void Start()
    {
      View.Show();

      // The callback drops the reply if the view has gone or the request failed, so ShowContacts
      // only ever gets a successful response.
      dispatcher.Execute(new GetContactsRequest(activeOnly: true), (req, res, ex) =>
              {
                if (!IsViewAssigned || ex != null)
                  return;
                View.ShowContacts(res.Contacts);
              });
    }

    protected override void AfterViewCreate()
    {
      base.AfterViewCreate();

      // Plain assignment, not +=, so each delegate holds only this controller's handler and
      // replaces any earlier one.
      View.Save = Save;
      View.LoadContact = LoadContact;
      View.LoadRecords = LoadRecords;
    }

    private void Save(PackagingHireData obj)
    {
      // A null record is ignored and no request is dispatched.
      if (obj is null)
        return;

      dispatcher.Execute(new SavePackagingHireRequest(obj), (req, res, ex) =>
      {

      });
    }

    protected override void BeforeViewDestroy()
    {
      base.BeforeViewDestroy();
      // Nulling the delegates stops the view calling back into this controller after teardown.
      View.Save = null;
      View.LoadContact = null;
      View.LoadRecords = null;
    }

    private void LoadContact(ContactData contact, DateTime fromDate, DateTime toDate)
    {
      // The request carries only the contact's Guid, while LoadRecords sends the whole contact
      // object.
      dispatcher.Execute(new GetPackagingHireBalanceRequest(contact.Guid, fromDate, toDate), (req, res, ex) =>
      {
        if (!IsViewAssigned || ex != null)
          return;
        View.ShowBalances(res.Balances);
      });
    }

    private void LoadRecords(ContactData obj, DateTime fromDate, DateTime toDate)
    {
      dispatcher.Execute(new GetPackagingHireRecordsRequest { Contact = obj, FromDate = fromDate, ToDate = toDate }, (req, res, ex) =>
      {
        if (!IsViewAssigned || ex != null)
          return;
        View.ShowRecords(res.Records);
      });
    }
  }
}
