/*
 * Shows modal screens as modal or plain dialogs, optionally with a back action. Also controls back
 * and close buttons, closes the active item and reports the modal count.
 */
namespace ValreTra.FarmManager.Shell
{
    using ValreTra.FarmManager.UI;
    using System;

    public interface IDialogManager
    {
        void ShowAsModalDialog(IModalScreen dialogModel);

        void ShowAsDialog(IModalScreen dialogModel);

        void ShowAsDialog(IModalScreen dialogModel, Action<Caliburn.Micro.IScreen> dialogBackAction);

        bool BackButton { get; set; }

        bool CloseButton { get; set; }

        void CloseActiveItemCore();

        int ModalCount { get; }
    }
}
