/*
 * Stores the task command and import selection passed to its constructor, and Import reports
 * success.
 */
using Editor.Domain.Common;
using Editor.Domain.Common.Import;




namespace Editor.BLL.ImportExport.Import
{
	public class AccountImportSogou
	{
		private TaskCommand _comm;

		private ImportSelectResult _infoModel;

		public AccountImportSogou(TaskCommand aComm, ImportSelectResult aInfoModel)
		{
			_comm = aComm;
			_infoModel = aInfoModel;
		}

		/// <summary>
		/// Every call yields a new ImportResult with Result true.
		/// </summary>
		public ImportResult Import()
		{
			return new ImportResult() { Result = true };
		}
	}
}
