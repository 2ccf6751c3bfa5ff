/*
 * A message box context that carries only whether a close button is shown.
 */
using System.Windows;

namespace ValreTra.FarmManager.UI
{
    public class ModalContext : IMessageBoxContext
    {
        public bool CloseButton { get; set; }
    }
}
