/*
 * A result header whose constructor presets Status to success and stamps the creation time.
 * Callers overwrite Status and fill the counters and the Falures array. The other properties keep
 * their defaults: zero for the ints and null for Desc and Falures.
 */
using System;
using Privonex.Startup.MyEnum;

namespace Privonex.Startup.Model
{
    /// <summary>
    /// 结果执行头
    /// </summary>
    public class ResutHeader
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ResutHeader()
        {
            //默认成功
            Status = EResultStatus.Success;
            // Measures from 1970-01-01 08:00 to the local clock reading. For example, a local time
            // of 1970-01-01 08:00:01.5 gives 15,000,000 ticks, which becomes a Timestamp of 1500
            // ms.
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - (new DateTime(1970, 1, 1, 8, 0, 0)).Ticks);
            Timestamp = (long)ts.TotalMilliseconds;
        }

        /// <summary>
        /// 操作的最终结果，也是最重要的结果字段：如果该字段是success，则说明操作成功，其他情况则都是有错误发生。
        /// </summary>
        public EResultStatus Status
        {
            get;
            set;
        }

        /// <summary>
        /// 当前unix时间戳(1970年到此刻的毫秒数)
        /// </summary>
        public long Timestamp
        {
            get;
            set;
        }

        /// <summary>
        /// 操作序列号字段
        /// </summary>
        public int Oprs
        {
            get;
            set;
        }

        /// <summary>
        /// 本次操作总时长
        /// </summary>
        public int Oprtime
        {
            get;
            set;
        }

        /// <summary>
        /// 本次操作子任务成功数
        /// </summary>
        public int Succ
        {
            get;
            set;
        }

        /// <summary>
        /// 本次操作简介
        /// </summary>
        public string Desc
        {
            get;
            set;
        }

        /// <summary>
        /// result里的信息为子任务执行的错误码等信息
        /// </summary>
        public ResutFalure[] Falures
        {
            get;
            set;
        }
    }
}
