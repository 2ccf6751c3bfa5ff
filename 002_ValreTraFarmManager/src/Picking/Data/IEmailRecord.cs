/*
 * Read-only recipient details for an emailed record; Emailed is the only property callers can set.
 */
namespace ValreTra.FarmManager.Picking.Data
{
    public interface IEmailRecord
    {
        string EmailAddress { get; }
        bool Emailed { get; set; }
        bool ShouldEmail { get; }
        string Forename { get; }
        string Surname { get; }
        string Sticker { get; }
        string EmailPin { get; }
        string FileType { get; }
    }
}
