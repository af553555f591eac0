/*
 * Serializes every request for a sequence number or a formatted number by taking one lock on the
 * InternalIDMaker type object and then forwarding to InternalIDMaker. The lock is held across the
 * whole forwarded call because InternalIDMaker's formatting reads static fields that its own
 * GetSequenceNum has just set, so two calls made through this class cannot interleave between
 * setting and reading those fields.
 */
using System;

namespace JALDERO.Bussiness
{
    /// <summary>
    /// 单号生产器
    /// </summary>
    public class IDMaker
    {
        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="curSequenceName">序列名称</param>
        /// <returns></returns>
        public static Int64 GetSequenceNum(string curSequenceName)
        {
            lock (typeof(InternalIDMaker))
            {
                // Passing empty prefix and suffix makes InternalIDMaker keep the prefix and suffix
                // stored on the sequence row.
                return InternalIDMaker.GetSequenceNum(curSequenceName, "normal","","");
            }
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="curSequenceName">序列名称</param>
        /// <param name="type">单号类型（"normal":一般序号,"date":每天序号从1开始）</param>
        /// <returns></returns>
        public static Int64 GetSequenceNum(string curSequenceName, string type)
        {
            lock (typeof(InternalIDMaker))
            {
                return InternalIDMaker.GetSequenceNum(curSequenceName, type,"","");
            }
        }

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="curSequenceName">序列名称</param>
        /// <param name="type">单号类型（"normal":一般序号,"date":每天序号从1开始）</param>
        /// <returns></returns>
        public static Int64 GetSequenceNum(string curSequenceName, string type,string pre_postion,string post_postion)
        {
            lock (typeof(InternalIDMaker))
            {
                return InternalIDMaker.GetSequenceNum(curSequenceName, type, pre_postion, post_postion);
            }
        }

        /// <summary>
        /// 生成单号
        /// </summary>
        /// <param name="preposition">前缀</param>
        /// <param name="sequenceName">序列号名称</param>
        /// <param name="postposition">后缀</param>
        /// <returns></returns>
        public static string GetFormatSequence(string sequenceName, string preposition, string postposition)
        {
            lock (typeof(InternalIDMaker))
            {
                return InternalIDMaker.GetFormatSequence(sequenceName, preposition, postposition);
            }
        }

        /// <summary>
        /// 获取格式化序列
        /// </summary>
        /// <param name="sequenceName">序列名称</param>
        /// <param name="type">单号类型（"normal":一般序号,"date":每天序号从1开始）</param>
        /// <param name="preposition">前缀</param>
        /// <param name="postposition">后缀</param>
        /// <returns></returns>
        public static string GetSequenceStr(string sequenceName, string type = "", string preposition = "",string postposition="")
        {
            lock (typeof(InternalIDMaker))
            {
                // Only the exact string "date" takes the day-based path, which restarts numbering
                // each day and puts yyyyMMdd before the padded number. Any other type, including
                // the default empty string, goes to the three-argument overload, which always
                // counts as "normal".
                if (type == "date")
                {
                    return InternalIDMaker.GetFormatSequence(sequenceName, type, preposition, postposition);
                }
                return InternalIDMaker.GetFormatSequence(sequenceName, preposition, postposition);
            }
        }
    }
}
