/*
 * Bundles boolean print switches and a font size for payslips.
 */
namespace ValreTra.FarmManager.Picking.Entities
{
	public class PayslipPrintOptions
	{
		/// <summary>
		/// Uniform size, variance, hourly pay rate and calculated pay default to on; every other
		/// switch defaults to off and FontSize to zero.
		/// </summary>
		public PayslipPrintOptions()
		{
			UniformSize = true;
			ShowVariance = true;
			ShowHourlyPayRate = true;
			ShowCalculatedPay = true;
		}

		public bool ShowTime { get; set; }

		public bool KeepOnePerPage { get; set; }

		public bool ShowUnits { get; set; }

		public bool ShowPercent { get; set; }

		public bool ShowWeight { get; set; }

		public bool ShowTotals { get; set; }

		public int FontSize { get; set; }

		public bool UniformSize { get; set; }

		public bool ShowHourlyPayRate { get; set; }

		public bool ShowVariance { get; set; }

		public bool ShowCalculatedPay { get; set; }

		public bool ShowHourlyPickRate { get; set; }
	}
}
