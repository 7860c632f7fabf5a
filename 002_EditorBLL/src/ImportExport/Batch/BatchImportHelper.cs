/*
 * Reads a whole batch text file into a caller-supplied StringBuilder line by line, reporting
 * progress and honouring cancellation through a TaskCommand. Import first runs Check, which
 * confirms that the file exists and can be opened for reading and detects the encoding used for
 * the read. A non-empty message from Check, a cancel request or an exception ends the run with
 * Result false and a message in the ImportResult.
 */
using System;
using System.Text;
using Bootstrap2;
using Pro.Common;
using System.IO;
using Editor.Domain.Common;
using Editor.Domain.Common.Import;

namespace Editor.BLL.ImportExport.Batch
{
    public class BatchImportHelper
    {
        #region methods
        /// <summary>
        /// Set by a successful Check; until then it is Encoding.Default, and a failed Check leaves
        /// the previous value in place.
        /// </summary>
        private Encoding m_encoding;

        public ImportResult Import(TaskCommand aComm, string aPath, ref StringBuilder aSB)
        {
            ImportResult result = new ImportResult();
            int total = 1;
            int lineIndex = 0;
            try
            {
                string strMsg = Check(aPath);
                if (!string.IsNullOrEmpty(strMsg))
                {
                    result.Result = false;
                    result.Message = strMsg;
                    return result;
                }
                if (aComm.IsCancel)
                {

                    result.Result = false;
                    result.Message = "操作被用户取消";
                    return result;
                }
                // The count from GetMaxCount is the progress denominator passed to ReportValue
                // with each line read.
                total = FileHelper.GetMaxCount(aPath, m_encoding);
                foreach (string lineText in File.ReadLines(aPath, m_encoding))
                {
                    // Cancellation is checked before each line is appended, so lines already
                    // appended stay in aSB after a cancel.
                    if (aComm.IsCancel)
                    {
                        result.Result = false;
                        result.Message = "操作被用户取消";
                        return result;
                    }
                    aSB.AppendLine(lineText);
                    MyTools.CountIncrement(ref lineIndex);
                    aComm.ReportValue(lineIndex, total, null);
                }

                if (aComm.IsCancel)
                {
                    result.Result = false;
                    result.Message = "操作被用户取消";
                    return result;
                }

                result.Result = true;
                return result;
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error("Import", ex);
                result.Result = false;
                result.Message = ex.Message;
                return result;
            }
        }

        /// <summary>
        /// An empty return string means success; any other string is the message that Import puts
        /// in its result.
        /// </summary>
        public string Check(string aFilePath)
        {
            try
            {
                if (string.IsNullOrEmpty(aFilePath) || !File.Exists(aFilePath))
                {
                    return "数据文件不存在";
                }
                try
                {
                    // Opened and closed at once only to prove access; with FileAccess.Read the
                    // default sharing is read-only, so a file another process holds open for
                    // writing can fail here.
                    using (FileStream fileStream = new FileStream(aFilePath, FileMode.Open, FileAccess.Read)) { }
                }
                catch (Exception ex1)
                {
                    return @"数据文件无法访问:" + ex1.Message;
                }
                m_encoding = MyTools.GetFileType(aFilePath);
                return "";
            }
            catch (Exception ex)
            {
                ServiceLocator.GetLogParent().Print.Error(ex);
                return ex.Message;
            }
        }

        public BatchImportHelper()
        {
            m_encoding = Encoding.Default;
        }
        #endregion
    }
}
