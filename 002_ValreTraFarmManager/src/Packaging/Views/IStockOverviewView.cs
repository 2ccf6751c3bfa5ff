namespace ValreTra.FarmManager.Packaging.Views
{
    /// <summary>
    /// The packaging stock overview screen; it is only shown, so it adds nothing to IView.
    /// </summary>
    public interface IStockOverviewView : UI.IView
    {
    }
}
