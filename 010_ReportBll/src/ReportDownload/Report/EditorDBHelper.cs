/*
 * Fetches a single idea, sublink or group model for an account from the EditorDB business layer.
 * Any exception from a lookup becomes a null return, so callers need to null-check every result.
 */
using Editor.BLL.EditorDB;
using Pro.Common.Helper;
using System;
using System.Runtime.CompilerServices;
namespace Report.Bll.ReportDownload.Report
{
    public class EditorDBHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommonIdeaModel getMIdeaById(long accountID, long cid)
        {
            CommonIdeaModel aModel = new CommonIdeaModel();
            try
            {
                // A thrown lookup is turned into a null result and the exception is discarded, so
                // a null return gives no cause.
                return BIdea.GetListByID(accountID, cid);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommonSublinkModel getMSublinkById(long accountID, long sublinkId)
        {
            CommonSublinkModel aModel = new CommonSublinkModel();
            try
            {
                return BSublink.GetListByID(accountID, sublinkId);
            }
            catch (Exception ex)
            {
                // Same null-on-exception rule as the idea lookup.
                return null;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static CommonGroupModel GetMGroupByID(long aAccountID, long aGroupID)
        {
            CommonGroupModel aModel = new CommonGroupModel();
            try
            {
                // This lookup calls GetModelByID rather than GetListByID, but still returns one
                // model.
                return BGroup.GetModelByID(aAccountID, aGroupID);
            }
            catch (Exception ex)
            {
                return null;
            }
        }


    }
}
