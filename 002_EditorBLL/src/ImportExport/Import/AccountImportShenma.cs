/*
 * Stores a task command and an import selection from its constructor; Import then returns an
 * ImportResult marked successful.
 */
using Editor.Domain.Common;
using Editor.Domain.Common.Import;
using System.ComponentModel;
using System.Windows;
using Pro.Common;


namespace Editor.BLL.ImportExport.Import
{
	public class AccountImportShenma
	{
		private TaskCommand _comm;

		private ImportSelectResult _infoModel;

		/// <summary>
		/// Both arguments are kept as given, null included.
		/// </summary>
		public AccountImportShenma(TaskCommand aComm, ImportSelectResult aInfoModel)
		{
			_comm = aComm;
			_infoModel = aInfoModel;
		}

		public ImportResult Import()
		{
			return new ImportResult() { Result = true };
		}
	}
}
