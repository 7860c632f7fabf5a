/*
 * Rejects a plan start date earlier than today with code 30604, ignoring the time of day on both
 * sides.
 */
using Editor.Domain.Config;
using Editor.Domain.Error;
using Pro.Common;
using System;

namespace Editor.BLL.Validate
{
   /// <summary>
   /// 推广计划 投放开始时间
    /// </summary>
    public class PlanStartDateValidate
    {

        /// <summary>
        /// 验证
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Domain.Error.ValidResult Validate(DateTime aStartValue)
        {
            try
            {
                if (EditorConfig.IgnoreValidate == 1) return ErrorManager.GetValidationResult();

                //获取当前日期
                DateTime curDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));

                //日期比较
                int result = DateTime.Compare(curDate, aStartValue.Date);
                // curDate is today at midnight, obtained by formatting the date and parsing it
                // back, and it is compared with the start's date part. A start of today gives 0
                // and passes; a start of yesterday gives a positive result and fails.
                if (result > 0)     //如果开始日期早于当前日期
                    return ErrorManager.GetValidationResult(30604);
            }
            catch (Exception ex)
            {
                // A failed parse is logged and falls through to the no-argument result.
                Bootstrap2.ServiceLocator.GetLogParent().Print.Error(ex);
            }

            return ErrorManager.GetValidationResult();
        } //end So
    }
}
