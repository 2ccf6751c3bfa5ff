using System;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager
{
    /// <summary>
    /// Hides object members such as GetType from editor completion on interfaces deriving from this
    /// one.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public interface IHideObjectMembers
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        Type GetType();
    }

    /// <summary>
    /// Provides common operations that exist on the shell window
    /// </summary>
    public interface IShellWindow
    {
        /// <summary>
        /// Shows the series of views in full display panel.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ShowInFullPanel(IView view, bool animated = true);

        /// <summary>
        /// Shows the series of views in navigation panel.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ShowInNavigationPanel(IView view, bool animated = true);
        /// <summary>
        /// Shows the series of views in content panel.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ShowInContentPanel(IView view, bool animated = true);
        /// <summary>
        /// Shows the series of views in modal.
        /// </summary>
        /// <param name="view">The view.</param>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ShowInModal(IView view, bool animated = true);

        /// <summary>
        /// Closes the modal view.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void CloseModalView(bool animated = true);

        /// <summary>
        /// Resets the navigation panels.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ResetNavigationPanels(bool animated = true);
        /// <summary>
        /// Resets the content containing panels.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ResetContentPanel(bool animated = true);
        /// <summary>
        /// Resets the full display panel.
        /// </summary>
        /// <param name="animated">if set to <c>true</c> [animated].</param>
        void ResetFullPanel(bool animated = true);
    }
}
