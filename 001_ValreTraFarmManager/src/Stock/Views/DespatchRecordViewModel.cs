/*
 * Shows one stock transaction, either an inbound receipt or an outbound despatch, through the
 * shell's content panel. It works out which commands the record allows from its status and builds
 * a printable FlowDocument of its header, detail lines and product totals. Show must run first: it
 * stores the record, loads the per-contact crate-grading option from the local store, sets the
 * totals and then builds the document, so Print, Export and every command act on that one stored
 * record. Delete, Verify, Update and grade saving hand the record to action delegates that the
 * owner assigns. Grading edits are made on the shared ProductTotals objects, which SaveGrading
 * then prices and passes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Printing;
using ValreTra.FarmManager.Shell.Views;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Stock.Views
{
	public class DespatchRecordViewModel : ViewModelBase, IDespatchRecordView
	{
		/// <summary>
		/// The transaction being shown; Show sets it and Delete clears it, so later commands on
		/// this instance find no record and do nothing.
		/// </summary>
		private StockTransactionData record;
		/// <summary>
		/// Built once per Show from the record and null until then, which is what CanPrint and
		/// CanExport report.
		/// </summary>
		private FlowDocument document;
		private bool canDelete;
		private bool canVerify;
		private bool canUpdate;
		private System.Collections.Generic.List<StockTransactionTotalData> productTotals;
		private bool despatch;
		private bool receipt;
		private bool hasCodes;
		private bool isGraded;
		private bool notGraded;
		private bool hasIntakeDate;
		private bool gradeByCrate;
		/// <summary>
		/// Holds per-contact options under the name "options"; each access opens it, reads or
		/// writes, then closes it.
		/// </summary>
		private readonly ILocalStore localStore;

		public DespatchRecordViewModel(ILocalStore localStore)
		{
			this.localStore = localStore;
		}

		/// <summary>
		/// For an outbound record this yields "Despatch - {contact name} - {reference} - {short
		/// date}", with "Receipt" for inbound; the reference and its separator are dropped when the
		/// reference is empty, and before Show the base title is used.
		/// </summary>
		public override string Title
		{
			get
			{
				if (record != null)
				{
					return (record.Direction == StockTransactionDirection.In
						? "Receipt - "
						: "Despatch - ")
						+ record.Contact.Name
						+ (!string.IsNullOrEmpty(record.Reference) ? " - " + record.Reference : "")
						+ " - " + record.Date.ToShortDateString();
				}
				return base.Title;
			}
		}

		public void Show(StockTransactionData record)
		{
			this.record = record;
			// Receipt is always the inverse of Despatch, so exactly one of the two is true after
			// Show.
			Despatch = record.Direction == StockTransactionDirection.Out;
			Receipt = !Despatch;

			// The option is written to the field directly, bypassing the GradeByCrate setter so
			// loading does not save it straight back; that is why the three change notifications
			// below are raised by hand.
			LoadGradeByCrateOption(record);
			NotifyOfPropertyChange(() => GradeByCrate);
			NotifyOfPropertyChange(() => ShowCrateGrading);
			NotifyOfPropertyChange(() => ShowUnitGrading);

			// ProductTotals must be set before BuildDocument runs, because the document's totals
			// table is drawn from this property rather than from the record.
			ProductTotals = record.Totals;
			NotifyOfPropertyChange(() => Title);
			NotifyOfPropertyChange(() => Record);
			shell.ShowInContentPanel(this, true);

			// Invoiced and Verified records are locked against delete and update. Verify is
			// allowed only from Pending.
			CanDelete = (record.Status != StockTransactionStatus.Invoiced) && (record.Status != StockTransactionStatus.Verified);
			CanUpdate = (record.Status != StockTransactionStatus.Invoiced) && (record.Status != StockTransactionStatus.Verified);
			CanVerify = (record.Status == StockTransactionStatus.Pending);

			// Building the document is what makes CanPrint and CanExport true; the notifications
			// let bound buttons read them again.
			document = BuildDocument(record);
			NotifyOfPropertyChange(() => CanPrint);
			NotifyOfPropertyChange(() => CanExport);

			HasCodes = record.Details.Any(d => !string.IsNullOrWhiteSpace(d.ProductCode));
			// A record counts as graded when any product total has a grade 1, grade 2 or reject
			// quantity above zero; the IsGraded setter also sets NotGraded and refreshes the crate
			// and unit grading flags.
			IsGraded = record.Totals.Any(t => (t.Grade1Quantity > 0) || (t.Grade2Quantity > 0) || (t.GradeRejectQuantity > 0));
			HasIntakeDate = record.IntakeDate.HasValue;
		}

		private void LoadGradeByCrateOption(StockTransactionData record)
		{
			// If the store cannot be opened, gradeByCrate keeps whatever value it already had,
			// which may come from a record shown earlier.
			if (localStore.OpenRead("options"))
			{
				// Reads the key "<contact reference> GradeByCrate"; only "Y", in any letter case,
				// gives true, and any other value means grading by unit.
				gradeByCrate = "Y".Equals(localStore.GetValue(record.Contact.Reference + " GradeByCrate"), StringComparison.OrdinalIgnoreCase);
				localStore.Close();
			}
		}
		private void SaveGradeByCrateOption(string reference, bool gradeByCrate)
		{
			// Stores "Y" or "N" under the same key LoadGradeByCrateOption reads, so the choice is
			// remembered per contact.
			if (localStore.OpenWrite("options", true))
			{
				localStore.SetValue(reference + " GradeByCrate", gradeByCrate ? "Y" : "N");
				localStore.Close();
			}
		}

		public bool HasCodes
		{
			get { return hasCodes; }
			set
			{
				if (value == hasCodes) return;
				hasCodes = value;
				NotifyOfPropertyChange(() => HasCodes);
			}
		}

		public bool IsGraded
		{
			get { return isGraded; }
			set
			{
				// NotGraded is assigned before the equality check so it stays in step even when
				// IsGraded does not change; for example, the first Show of an ungraded record
				// leaves isGraded false but still sets NotGraded to true.
				NotGraded = !value;
				if (value == isGraded) return;
				isGraded = value;
				NotifyOfPropertyChange(() => IsGraded);
				NotifyOfPropertyChange(() => ShowCrateGrading);
				NotifyOfPropertyChange(() => ShowUnitGrading);
			}
		}

		public bool NotGraded
		{
			get { return notGraded; }
			set
			{
				if (value == notGraded) return;
				notGraded = value;
				NotifyOfPropertyChange(() => NotGraded);
			}
		}

		/// <summary>
		/// Switches the view into grading and gives every product total with no grades recorded
		/// (grade 1, 2, 3 and reject all zero) its whole quantity as grade 1. A total of 40 with no
		/// grades becomes grade 1 = 40, while one already split 30/10 is left alone. ProductTotals
		/// is null until Show has run, so this must follow Show.
		/// </summary>
		public void SetGrading()
		{
			IsGraded = true;
			foreach (var t in ProductTotals)
			{
				if ((t.Grade1Quantity == 0)
					&& (t.Grade2Quantity == 0)
					&& (t.Grade3Quantity == 0)
					&& (t.GradeRejectQuantity == 0))
				{
					t.Grade1Quantity = t.Quantity;
				}
			}
		}

		/// <summary>
		/// Asks whether to reprice. On Yes the record's Value is replaced by the sum of each
		/// total's GetGradeValue, so totals worth 12.50 and 7.50 give 20.00; on No the existing
		/// value is kept. Either way the record then goes to SaveGradingAction, and nothing happens
		/// when no action is assigned or no record is shown.
		/// </summary>
		public void SaveGrading()
		{
			var action = SaveGradingAction;
			var data = record;
			if (action != null && data != null)
			{
				// Ask operator
				if (this.MessageBoxShow("Update transaction value based on grade prices?", "Update Value",
					MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				{
					decimal value = 0;
					foreach (var productTotal in ProductTotals)
					{
						value += productTotal.GetGradeValue();
					}
					data.Value = value;
				}
				action(data);
			}
		}

		/// <summary>
		/// Handlers assigned by the owner; this view model only decides when to call them and with
		/// which record, and skips the call while one is unset.
		/// </summary>
		public Action<StockTransactionData> DeleteAction { set; get; }

		public Action<StockTransactionData> VerifyAction { set; get; }

		public Action<StockTransactionData> UpdateAction { set; get; }

		public Action<StockTransactionData> SaveGradingAction { set; get; }

		public StockTransactionData Record
		{
			get { return record; }
		}

		public bool HasIntakeDate
		{
			get { return hasIntakeDate; }
			set
			{
				if (value == hasIntakeDate) return;
				hasIntakeDate = value;
				NotifyOfPropertyChange(() => HasIntakeDate);
			}
		}

		public System.Collections.Generic.List<StockTransactionTotalData> ProductTotals
		{
			get { return productTotals; }
			set
			{
				if (Equals(value, productTotals)) return;
				productTotals = value;
				NotifyOfPropertyChange(() => ProductTotals);
			}
		}

		public bool GradeByCrate
		{
			get { return gradeByCrate; }
			set
			{
				if (value == gradeByCrate) return;
				gradeByCrate = value;
				NotifyOfPropertyChange(() => GradeByCrate);
				NotifyOfPropertyChange(() => ShowCrateGrading);
				NotifyOfPropertyChange(() => ShowUnitGrading);

				// The choice is saved only when the record's contact has a non-blank reference,
				// since that reference forms the storage key.
				if (Record != null
				    && Record.Contact != null
				    && !string.IsNullOrWhiteSpace(Record.Contact.Reference))
				{
					SaveGradeByCrateOption(Record.Contact.Reference, value);
				}
			}
		}

		/// <summary>
		/// Crate and unit grading never show together, and both are false while the record is not
		/// graded; GradeByCrate true with IsGraded false shows neither.
		/// </summary>
		public bool ShowCrateGrading
		{
			get { return GradeByCrate && IsGraded; }
		}

		public bool ShowUnitGrading
		{
			get { return !GradeByCrate && IsGraded; }
		}

		public bool CanExport
		{
			// Follows the document rather than a stored flag; the setter does nothing, so the
			// value changes only when Show builds the document and raises the notification.
			get { return document != null; }
			set { }
		}

		public void Export()
		{
			// Hands the built document to Exporter in portrait orientation; does nothing before
			// Show has built one.
			var doc = document;
			if (doc == null) return;
			Exporter.Export(doc, PageOrientation.Portrait);
		}

		public bool CanPrint
		{
			get { return document != null; }
			set { }
		}

		public bool Receipt
		{
			get { return receipt; }
			set
			{
				if (value.Equals(receipt)) return;
				receipt = value;
				NotifyOfPropertyChange(() => Receipt);
			}
		}

		public bool Despatch
		{
			get { return despatch; }
			set
			{
				if (value.Equals(despatch)) return;
				despatch = value;
				NotifyOfPropertyChange(() => Despatch);
			}
		}

		public void Print()
		{
			// Opens a print preview of the same document that Export uses, in portrait
			// orientation.
			var doc = document;
			if (doc == null) return;
			var printPreview = new PrintPreview();
			printPreview.Show(doc, PageOrientation.Portrait, true);
		}

		public bool CanDelete
		{
			get { return canDelete; }
			set
			{
				if (value.Equals(canDelete)) return;
				canDelete = value;
				NotifyOfPropertyChange(() => CanDelete);
			}
		}

		public void Delete()
		{
			// A No answer leaves everything untouched. Otherwise the record is cleared and
			// CanDelete dropped before DeleteAction runs, so the view no longer holds or offers
			// the deleted record, and the view is closed even when no action or record was
			// available.
			if (MessageBox.Show(Locale.Current.GetText("DELETE_CONFIRM"),
				Locale.Current.GetText("DELETE"),
				MessageBoxButton.YesNo) == MessageBoxResult.No) return;
			var action = DeleteAction;
			var data = record;
			if (action != null && data != null)
			{
				record = null;
				CanDelete = false;
				action(data);
			}
			Close();
		}

		public bool CanVerify
		{
			get { return canVerify; }
			set
			{
				if (value.Equals(canVerify)) return;
				canVerify = value;
				NotifyOfPropertyChange(() => CanVerify);
			}
		}

		public void Verify()
		{
			// A level 2 authentication comes first; the confirmation and the status change run
			// inside the callback, and only after it reports success.
			var levelViewModel = new AuthenticateViewModel();
			levelViewModel.ShowLevel2(auth=>
			{
				if (!auth) return;

				if (MessageBox.Show("Verify record? Once verified it is no longer possible to edit or delete.",
					"Verify",
					MessageBoxButton.YesNo) == MessageBoxResult.No) return;
				var data = record;
				var action = VerifyAction;
				// Status is checked again because it may have changed since Show set CanVerify;
				// only a Pending record moves to Verified, and the status is set before
				// VerifyAction receives the record, so the handler sees the new status.
				if (action != null && data != null && data.Status == StockTransactionStatus.Pending)
				{
					data.Status = StockTransactionStatus.Verified;
					action(data);
					// Clearing the three flags applies the rule from Show that Verified records
					// cannot be verified, deleted or updated again.
					CanVerify = false;
					CanDelete = false;
					CanUpdate = false;
				}
			});
		}

		public bool CanUpdate
		{
			get { return canUpdate; }
			set
			{
				if (value.Equals(canUpdate)) return;
				canUpdate = value;
				NotifyOfPropertyChange(() => CanUpdate);
			}
		}

		public void Update()
		{
			// The record is passed on unchanged; this method does not check the status itself,
			// because that lock is expressed through CanUpdate.
			var data = record;
			var action = UpdateAction;
			if (action != null && data != null)
			{
				action(data);
			}
		}

		/// <summary>
		/// Lays out the page as a one-column title table, a five-column header table, and then the
		/// detail lines and the product totals as separate tables. The two AddDetails overloads are
		/// chosen by the element type of each list.
		/// </summary>
		private FlowDocument BuildDocument(StockTransactionData data)
		{
			var doc = new FlowDocument { FontSize = 12 };

			var pTitle = new Paragraph{TextAlignment = TextAlignment.Left};
			pTitle.Inlines.Add(new Run(FarmConfiguration.Name) {FontSize = 24, FontWeight = FontWeights.Bold});
			pTitle.Inlines.Add(new LineBreak());
			// The date under the farm name is the day the document is built, not the transaction
			// date.
			pTitle.Inlines.Add(new Run(System.DateTime.Now.ToShortDateString()) {FontSize = 14, FontWeight = FontWeights.Medium, Foreground = Brushes.SlateGray});
			var titleTable = new Table {BorderBrush = Brushes.SlateGray};
			titleTable.CellSpacing = 0;
			titleTable.Columns.Add(new TableColumn());
			var trTitle = new TableRow();
			trTitle.Cells.Add(new TableCell(pTitle).ApplyBottomBorder());
			var trgTitle = new TableRowGroup();
			trgTitle.Rows.Add(trTitle);
			titleTable.RowGroups.Add(trgTitle);
			doc.Blocks.Add(titleTable);

			var table = new Table { BorderBrush = Brushes.SlateGray, FontSize = 14 };
			table.CellSpacing = 0;
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			doc.Blocks.Add(table);
			var trg = new TableRowGroup();
			table.RowGroups.Add(trg);

			var trHeaderTop = new TableRow();
			// The caption spans the first two of the five columns, and the three empty cells fill
			// out the row.
			trHeaderTop.Cells.Add(new TableCell(new Paragraph(new Run(data.Direction == StockTransactionDirection.Out ? "Despatch Details" : "Receipt Details") { FontWeight = FontWeights.Bold })) { ColumnSpan = 2 }.ApplyBorder(1, 1, 1, 1));
			trHeaderTop.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
			trHeaderTop.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
			trHeaderTop.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
			trg.Rows.Add(trHeaderTop);

			var trCustomer = new TableRow();
			trCustomer.Cells.Add(new TableCell(new Paragraph(new Run("Customer") { FontWeight = FontWeights.Bold })).ApplyBorder(1, 0, 0, 0));
			// A missing contact or contact name prints as an empty cell instead of failing.
			trCustomer.Cells.Add(new TableCell(new Paragraph(new Run(data.Contact != null ? data.Contact.Name ?? string.Empty : string.Empty) { FontWeight = FontWeights.Medium })).ApplyBorder(0, 0, 1, 0));
			trCustomer.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
			trCustomer.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
			trCustomer.Cells.Add(new TableCell(new Paragraph(new Run(string.Empty))));
			trg.Rows.Add(trCustomer);

			var trDate = new TableRow();
			trDate.Cells.Add(new TableCell(new Paragraph(new Run("Date") { FontWeight = FontWeights.Bold })).ApplyBorder(1, 0, 0, 0));
			trDate.Cells.Add(new TableCell(new Paragraph(new Run(data.Date.ToShortDateString()))).ApplyBorder(0, 0, 1, 0));
			trg.Rows.Add(trDate);

			var trRef = new TableRow();
			trRef.Cells.Add(new TableCell(new Paragraph(new Run("Reference") { FontWeight = FontWeights.Bold })).ApplyBorder(1, 0, 0, 0));
			trRef.Cells.Add(new TableCell(new Paragraph(new Run(data.Reference ?? string.Empty))).ApplyBorder(0, 0, 1, 0));
			trg.Rows.Add(trRef);

			var trOrder = new TableRow();
			trOrder.Cells.Add(new TableCell(new Paragraph(new Run("Order") { FontWeight = FontWeights.Bold })).ApplyBorder(1, 0, 0, 1));
			// The row labelled Order prints the record's Notes.
			trOrder.Cells.Add(new TableCell(new Paragraph(new Run(data.Notes ?? string.Empty))).ApplyBorder(0, 0, 1, 1));
			trg.Rows.Add(trOrder);

			AddDetails(doc, data.Details, data.Weight);

			AddDetails(doc, ProductTotals, data.Weight);
			
			return doc;
		}

		/// <summary>
		/// Writes one row per detail line: pallet, a code column when any line has a product code,
		/// the product name across four columns, and the quantity. The footer shows the weight
		/// passed in, not a sum of the rows.
		/// </summary>
		private void AddDetails(FlowDocument doc, List<StockTransactionDetailData> details, decimal weight)
		{
			var hasCodes = details.Any(d => !string.IsNullOrWhiteSpace(d.ProductCode));
			var table = new Table();
			table.CellSpacing = 0;
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			doc.Blocks.Add(table);

			var trg = new TableRowGroup();
			table.RowGroups.Add(trg);

			var trHeader = new TableRow();
			trg.Rows.Add(trHeader);

			trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Pallet"))){FontWeight = FontWeights.Bold}.ApplyBorder(1, 1, 0, 0.5));
			if (hasCodes)
			{
				var tc = new TableCell(new Paragraph(new Run("Code"))) { FontWeight = FontWeights.Bold };
				if (trHeader.Cells.Count == 0) tc.ApplyBorder(1, 1, 0, 0.5);
				else tc.ApplyBorder(0.2, 1, 0, 0.5);
				trHeader.Cells.Add(tc);
			}
			var tc2 = new TableCell(new Paragraph(new Run("Product"))) { ColumnSpan = 4, FontWeight = FontWeights.Bold };
			if (trHeader.Cells.Count == 0) tc2.ApplyBorder(1, 1, 0, 0.5);
			else tc2.ApplyBorder(0.2, 1, 0, 0.5);
			trHeader.Cells.Add(tc2);
			trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Quantity"))) { FontWeight = FontWeights.Bold }.ApplyBorder(0.2, 1, 1, 0.5));

			foreach (var d in details)
			{
				var tr = new TableRow();
				trg.Rows.Add(tr);
				tr.Cells.Add(new TableCell(new Paragraph(new Run(d.Pallet))).ApplyBorder(1, 0, 0, 0));
				if (hasCodes)
				{
					var tc = new TableCell(new Paragraph(new Run(d.ProductCode)));
					if(tr.Cells.Count > 0) tc.ApplyBorder(0.2, 0, 0, 0);
					else tc.ApplyBorder(1, 0, 0, 0);
					tr.Cells.Add(tc);
				}
				var tc3 = new TableCell(new Paragraph(new Run(d.ProductName))) { ColumnSpan = 4};
				if (tr.Cells.Count > 0) tc3.ApplyBorder(0.2, 0, 0, 0);
				else tc3.ApplyBorder(1, 0, 0, 0);
				tr.Cells.Add(tc3);
				// Shows crate size times crate count, so CrateSize 12 and CrateQuantity 5 print
				// "12x5"; if either is missing or not above zero, Quantity is printed in the
				// current UI culture.
				tr.Cells.Add(new TableCell(new Paragraph(new Run((d.CrateQuantity.HasValue && d.CrateSize.HasValue && d.CrateQuantity>0 && d.CrateSize>0)
					? string.Format("{0}x{1}", d.CrateSize, d.CrateQuantity)
					: d.Quantity.ToString(System.Globalization.CultureInfo.CurrentUICulture)))).ApplyBorder(0.2, 0, 1, 0));
			}

			var trFooter = new TableRow();
			trg.Rows.Add(trFooter);
			// The blank cell spans one more than the header cell count so that Total and the
			// weight sit under the last two columns. Without codes the header has 3 cells covering
			// 6 columns, so the blank spans 4, and 4 + 1 + 1 = 6.
			trFooter.Cells.Add(new TableCell( new Paragraph(new Run("")) ) { ColumnSpan = trHeader.Cells.Count+1}.ApplyBorder(0, 1,0,0));
			trFooter.Cells.Add(new TableCell(new Paragraph(new Run("Total") ) { FontWeight = FontWeights.Bold }).ApplyBorder(1, 0.5, 0, 1));
			trFooter.Cells.Add(new TableCell(new Paragraph(new Run(weight.ToWeightString())) { FontWeight = FontWeights.Bold }).ApplyBorder(0.2, 0.5, 1, 1));

		}

		/// <summary>
		/// Same layout for product totals but without a pallet column; when any total has grade 1,
		/// grade 2 or reject quantities, grade 1, grade 2 and reject columns are added beside the
		/// quantity.
		/// </summary>
		private void AddDetails(FlowDocument doc, List<StockTransactionTotalData> details, decimal weight)
		{
			var hasCodes = details.Any(d => !string.IsNullOrWhiteSpace(d.ProductCode));
			var hasGrading = details.Any(d => (d.Grade1Quantity > 0) || (d.Grade2Quantity > 0) || (d.GradeRejectQuantity > 0));
			var table = new Table();
			table.CellSpacing = 0;
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			table.Columns.Add(new TableColumn());
			if (hasGrading)
			{
				table.Columns.Add(new TableColumn());
				table.Columns.Add(new TableColumn());
				table.Columns.Add(new TableColumn());
			}
			doc.Blocks.Add(table);

			var trg = new TableRowGroup();
			table.RowGroups.Add(trg);

			var trHeader = new TableRow();
			trg.Rows.Add(trHeader);

			if (hasCodes)
			{
				var tc = new TableCell(new Paragraph(new Run("Code"))) { FontWeight = FontWeights.Bold };
				if (trHeader.Cells.Count == 0) tc.ApplyBorder(1, 1, 0, 0.5);
				else tc.ApplyBorder(0.2, 1, 0, 0.5);
				trHeader.Cells.Add(tc);
			}
			var tc2 = new TableCell(new Paragraph(new Run("Product"))) { ColumnSpan = 4, FontWeight = FontWeights.Bold };
			if (trHeader.Cells.Count == 0) tc2.ApplyBorder(1, 1, 0, 0.5);
			else tc2.ApplyBorder(0.2, 1, 0, 0.5);
			trHeader.Cells.Add(tc2);
			if (hasGrading)
			{
				trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Quantity"))) { FontWeight = FontWeights.Bold }.ApplyBorder(0.2, 1, 0, 0.5));
				trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Grade 1"))) { FontWeight = FontWeights.Bold }.ApplyBorder(0.2, 1, 0, 0.5));
				trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Grade 2"))) { FontWeight = FontWeights.Bold }.ApplyBorder(0.2, 1, 0, 0.5));
				trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Reject"))) { FontWeight = FontWeights.Bold }.ApplyBorder(0.2, 1, 1, 0.5));
			}
			else
			{
				trHeader.Cells.Add(new TableCell(new Paragraph(new Run("Quantity"))) { FontWeight = FontWeights.Bold }.ApplyBorder(0.2, 1, 1, 0.5));
			}

			var g1Value = 0m;
			var g2Value = 0m;
			var rejValue = 0m;
			foreach (var d in details)
			{
				var tr = new TableRow();
				trg.Rows.Add(tr);
				if (hasCodes)
				{
					var tc = new TableCell(new Paragraph(new Run(d.ProductCode)));
					if(tr.Cells.Count > 0) tc.ApplyBorder(0.2, 0, 0, 0);
					else tc.ApplyBorder(1, 0, 0, 0);
					tr.Cells.Add(tc);
				}
				var tc3 = new TableCell(new Paragraph(new Run(d.ProductName))) { ColumnSpan = 4 };
				if (tr.Cells.Count > 0) tc3.ApplyBorder(0.2, 0, 0, 0);
				else tc3.ApplyBorder(1, 0, 0, 0);
				tr.Cells.Add(tc3);
				if (hasGrading)
				{
					tr.Cells.Add(new TableCell(new Paragraph(new Run((d.CrateQuantity > 0 && d.CrateSize > 0)
						? string.Format("{0}x{1}", d.CrateSize, d.CrateQuantity)
						: d.Quantity.ToString(System.Globalization.CultureInfo.CurrentUICulture)))).ApplyBorder(0.2, 0, 0, 0));
					tr.Cells.Add(new TableCell(new Paragraph(new Run(d.Grade1Quantity.ToString(System.Globalization.CultureInfo.CurrentUICulture)))).ApplyBorder(0.2, 0, 0, 0));
					tr.Cells.Add(new TableCell(new Paragraph(new Run(d.Grade2Quantity.ToString(System.Globalization.CultureInfo.CurrentUICulture)))).ApplyBorder(0.2, 0, 0, 0));
					tr.Cells.Add(new TableCell(new Paragraph(new Run(d.GradeRejectQuantity.ToString(System.Globalization.CultureInfo.CurrentUICulture)))).ApplyBorder(0.2, 0, 1, 0));
					// Grade footers are weights, each quantity times UnitWeight summed over the
					// rows; 10 grade 1 units at 2.5 each add 25 to g1Value.
					g1Value += (d.Grade1Quantity*d.UnitWeight);
					g2Value += (d.Grade2Quantity * d.UnitWeight);
					rejValue += (d.GradeRejectQuantity * d.UnitWeight);
				}
				else
				{
					tr.Cells.Add(new TableCell(new Paragraph(new Run((d.CrateQuantity > 0 && d.CrateSize > 0)
						? string.Format("{0}x{1}", d.CrateSize, d.CrateQuantity)
						: d.Quantity.ToString(System.Globalization.CultureInfo.CurrentUICulture)))).ApplyBorder(0.2, 0, 1, 0));
				}
			}

			var trFooter = new TableRow();
			trg.Rows.Add(trFooter);
			trFooter.Cells.Add(new TableCell(new Paragraph(new Run("")))
			{
				// Sized so the totals line up with the header. Graded without codes, the header
				// has 5 cells covering 8 columns, so the blank spans 3 and is followed by Total
				// and four values (3 + 1 + 4 = 8). Ungraded, it spans one more than the header
				// cell count, as in the detail table.
				ColumnSpan = hasGrading ? trHeader.Cells.Count - 2 : trHeader.Cells.Count + 1
			}.ApplyBorder(0, 1, 0, 0));
			trFooter.Cells.Add(new TableCell(new Paragraph(new Run("Total")) { FontWeight = FontWeights.Bold }).ApplyBorder(1, 0.5, 0, 1));
			if (hasGrading)
			{
				// The quantity column's footer shows the weight passed in, while the three grade
				// columns show the weights summed above.
				trFooter.Cells.Add(new TableCell(new Paragraph(new Run(weight.ToWeightString())) { FontWeight = FontWeights.Bold }).ApplyBorder(0.2, 0.5, 0, 1));
				trFooter.Cells.Add(new TableCell(new Paragraph(new Run(g1Value.ToWeightString())) { FontWeight = FontWeights.Bold }).ApplyBorder(0.2, 0.5, 0, 1));
				trFooter.Cells.Add(new TableCell(new Paragraph(new Run(g2Value.ToWeightString())) { FontWeight = FontWeights.Bold }).ApplyBorder(0.2, 0.5, 0, 1));
				trFooter.Cells.Add(new TableCell(new Paragraph(new Run(rejValue.ToWeightString())) { FontWeight = FontWeights.Bold }).ApplyBorder(0.2, 0.5, 1, 1));
			}
			else trFooter.Cells.Add(new TableCell(new Paragraph(new Run(weight.ToWeightString())) { FontWeight = FontWeights.Bold }).ApplyBorder(0.2, 0.5, 1, 1));

		}
	}
}
