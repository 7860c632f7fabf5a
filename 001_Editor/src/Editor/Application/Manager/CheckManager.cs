using Privonex.MainSDK;
using Privonex.MainSDK.Api;
using Privonex.MainSDK.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Editor.Application.Manager
{
    /// <summary>
    /// 功能权限检查：按登录用户的编辑器权限回答
    /// </summary>
    public static class CheckManager
    {
        /// <summary>
        /// 设置追踪URL的权限
        /// </summary>
        public static bool Permission_SetUrlTrack(object aOwner, bool aShowTip)
        {
            return HasEditorPermission();
        }

        /// <summary>
        /// 删除重复关键词的权限
        /// </summary>
        public static bool Permission_RepeatKeyword(object aOwner, bool aShowTip)
        {
            return HasEditorPermission();
        }

        /// <summary>
        /// 用户有未到期的编辑器权限
        /// </summary>
        private static bool HasEditorPermission()
        {
            try
            {
                Result<List<ResPermissions>> _result = new UserService().GetPermissions(new EProduct[] { EProduct.Editor });
                return _result != null && _result.Status == EResutStatus.Success && _result.Body != null
                    && _result.Body.Any(p => p != null && p.EDate >= DateTime.Now);
            }
            catch (Exception ex)
            {
                Logging.EditorLogger.Logger.Print.Error(ex);
                return false;
            }
        }
    }
}
