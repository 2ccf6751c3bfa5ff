/*
 * Contact list with three callbacks: AddContact takes nothing, while UpdateContact and
 * DeleteContact receive the contact concerned.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Stock.Data;

namespace ValreTra.FarmManager.Stock.Views
{
    public interface IContactsView : UI.IView
    {
        void Show(List<ContactData> contacts);
        Action<ContactData> DeleteContact { get; set; }
        Action<ContactData> UpdateContact { get; set; }
        Action AddContact { get; set; }
    }
}
