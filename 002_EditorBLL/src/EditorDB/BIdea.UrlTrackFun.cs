/*
 * Rewrites an idea's desktop and mobile visit URLs in place, as directed by the column names in
 * the template's URL model, passing each URL to URLEditHelper.URLEditHttp. It returns whether any
 * URL changed and logs any exception instead of throwing.
 */
using Bootstrap2;
using System;
using System.Collections.Concurrent;
using Editor.BLL.Factory;
using Editor.DalInterface.EditorDB;
using Editor.Domain.EditorDB;
using Pro.Common;
using Editor.Domain;
using Editor.Domain.CommEnum;
using Editor.Domain.Common;
using Editor.Domain.Config;
using Editor.Domain.Error;
using Editor.Domain.SQL.Enum;
using Editor.Domain.SQL.Model;
using Pro.QH360API.Model;
using Editor.BLL.EditorLog;

namespace Editor.BLL.EditorDB
{
    /// <summary>
    /// 创意表的业务逻辑类。
    /// </summary>
    public static partial class BIdea
    {
        /// <summary>
        /// 地址追踪
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool URLTrackFun(MIdea aSource, MConditionTemplate aModel)
        {
            bool Result = false;
            try
            {
                // Names must match exactly and are case-sensitive, and other names are skipped. A
                // repeated name edits the already edited URL again.
                foreach (string column in aModel.URLModel.Coloums)
                {
                    if (column == "VisitUrl")
                    {
                        URLEditResult VisitResult = URLEditHelper.URLEditHttp(aSource.VisitUrl, aModel);
                        if (VisitResult.Result)
                        {
                            // The URL is overwritten only when the helper reports success, so a
                            // failed edit keeps the old value.
                            aSource.VisitUrl = VisitResult.NewValue;
                            Result = true;
                        }
                    }
                    else if (column == "MobileVisitUrl")
                    {
                        URLEditResult MVisitResult = URLEditHelper.URLEditHttp(aSource.MobileVisitUrl, aModel);
                        if (MVisitResult.Result)
                        {
                            aSource.MobileVisitUrl = MVisitResult.NewValue;
                            Result = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Edits made before the exception stay on aSource, and Result keeps whatever it
                // held at that point.
                ServiceLocator.GetLogParent().Print.Error(ex);
            }
            return Result;
        }
    }
}
