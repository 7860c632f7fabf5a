/*
 * Stores a task command and an import selection when constructed; Import returns a new
 * ImportResult whose Result is true.
 */
using Editor.Domain.Common;
using Editor.Domain.ConstDefine;
using Pro.Common;
using Editor.Domain.SQL.Enum;
using CsvHelper;
using Editor.Domain.Common.Import;

namespace Editor.BLL.ImportExport.Import
{
    public class AccountImportBaidu
    {
        #region 属性
        private TaskCommand myCommand;
        private ImportSelectResult myImportModel;
        #endregion

        public AccountImportBaidu(TaskCommand aComm, ImportSelectResult aInfoModel)
        {
            myCommand = aComm;
            myImportModel = aInfoModel;
        }

        public ImportResult Import()
        {
            return new ImportResult(){
               Result=true
            };
        }
    }
}
