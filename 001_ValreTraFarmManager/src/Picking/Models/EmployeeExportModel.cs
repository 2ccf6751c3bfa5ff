using System;

namespace ValreTra.FarmManager.Picking.Models
{
    /// <summary>
    /// One picker as a row of the employee export file; the CSV columns follow the property order.
    /// </summary>
    public class EmployeeExportModel
    {
        public string EmployeeId { get; set; }
        public string Reference { get; set; }
        public string ForeName { get; set; }
        public string Surname { get; set; }
        public DateTime StartDate { get; set; }
        public string ServiceDuration { get; set; }
        public string Email { get; set; }
        public string Team { get; set; }
        public string Nationality { get; set; }
        public string Language { get; set; }
        public string WorkType { get; set; }
    }
}
