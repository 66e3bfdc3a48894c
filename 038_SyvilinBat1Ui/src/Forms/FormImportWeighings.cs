/*
 * Shows a list of weighings in a grid, lets the user edit offline ones, and lets the user pick
 * which ones to keep. Rows are added in list order, and the grid is read-only and unsortable, so a
 * row's Index is used directly as its position in weighingList. Either save button fills
 * SelectedWeighingList and closes the dialog with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Syvilin.Bat1.Library.Device.Models;
using Syvilin.Bat1.Library.Device.Models.Weighing;

namespace Syvilin.Bat1.Ui.Forms {

	/// <summary>windows form import weighings, View part</summary>
	public partial class FormImportWeighings : Form {

		private List<Weighing> weighingList;

		/// <summary>selected Weighings</summary>
		public List<Weighing> SelectedWeighingList;

		/// <summary>constructor</summary>
		/// <param name="weighingList">weighing list</param>
		public FormImportWeighings(List<Weighing> weighingList) {
			InitializeComponent(); //required
			this.weighingList = weighingList;
			ShowWeighings();
		}

		/// <summary>
		/// Rebuilds all rows. The date shows when an online weighing started; otherwise it shows
		/// the earliest sample time, in the current culture's general format.
		/// </summary>
		private void ShowWeighings() {
			dataGridViewWeighings.Rows.Clear();
			foreach (Weighing weighing in weighingList) {
				string dateTimeString;
				if (weighing.WeighingData.ResultType == ResultType.OnlineWeighing) {
					DateTime weighingStarted = weighing.WeighingResults.GetResult(new Library.Device.Models.Flag.FlagItem(Models.Statistics.FilterFlag.OnlineWeighingStarted)).WeighingStarted;
					dateTimeString = weighingStarted.ToString("G");
				} else
					dateTimeString = weighing.WeighingData.SampleList.MinDateTime.ToString("G");
				dataGridViewWeighings.Rows.Add(
					dateTimeString,
					((NameNote)weighing.WeighingData.File).Name,
					weighing.WeighingData.ScaleConfig.ScaleName
				);
			}
		}

		private void Edit() {
			if (dataGridViewWeighings.SelectedRows.Count == 0)
				return;
			// Only the first selected row is edited. Online weighings are skipped.
			Weighing weighing = weighingList[dataGridViewWeighings.SelectedRows[0].Index];
			if (weighing.WeighingData.ResultType == ResultType.OnlineWeighing)
				return;
			Cursor.Current = Cursors.WaitCursor;
			FormEditWeighing formEditWeighing;
			try {
				NameNoteUniqueCollection fileNameNoteList = new NameNoteUniqueCollection();
				foreach (NameNote f in Program.Database.LoadFileNameNoteList())
					fileNameNoteList.Add(f);
				formEditWeighing = new FormEditWeighing(weighing.WeighingData, fileNameNoteList, weighing.WeighingData.ScaleConfig, false, true);
			} finally {
				// This runs in finally so that a failing database load does not leave the wait
				// cursor on.
				Cursor.Current = Cursors.Default;
			}
			if (formEditWeighing.ShowDialog() != DialogResult.OK)
				return;
			// After OK, the rows are rebuilt from weighingList.
			ShowWeighings();
		}

		#region events same order as in designer

		private void FormImportWeighings_Shown(object sender, EventArgs e) {
			dataGridViewWeighings.Focus();
		}

		private void buttonSaveSelected_Click(object sender, EventArgs e) {
			// With no rows selected, this still closes with OK and an empty list.
			SelectedWeighingList = new List<Weighing>();
			foreach (DataGridViewRow row in dataGridViewWeighings.SelectedRows)
				SelectedWeighingList.Add(weighingList[row.Index]);
			DialogResult = DialogResult.OK;
		}

		private void buttonEdit_Click(object sender, EventArgs e) {
			Edit();
		}

		private void dataGridViewWeighings_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
			// A negative row index means a header cell was double-clicked.
			if (e.RowIndex < 0)
				return;
			Edit();
		}

		private void buttonSaveAll_Click(object sender, EventArgs e) {
			// This is a new list, so the caller can change it without altering weighingList.
			SelectedWeighingList = new List<Weighing>(weighingList);
			DialogResult = DialogResult.OK;
		}

		#endregion
	}
}
