/*
 * Hands out numbers from named rows of t_sys_sequence through BaseBussnies. Each call reads the
 * row by name, advances cur_num by step, wraps it to start_num past max_num, and writes it back; a
 * name with no row gets a new row whose first number is 1. The formatting methods first call a
 * GetSequenceNum overload and then read the static fields it set (number length, prefix, suffix),
 * so those fields carry state from one call to the next step. Results are zero-padded to
 * num_length, and the date variant puts the current yyyyMMdd in front of the padding.
 */
using JALDERO.DBModule.Sys;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JALDERO.Bussiness
{
    /// <summary>
    /// 单号生产器
    /// </summary>
    public static class InternalIDMaker
    {
        /// <summary>
        /// These are shared by every caller and hold only the settings of the most recent
        /// GetSequenceNum call, starting at length 9 with empty prefix and suffix.
        /// </summary>
        private static int curNumLength = 9;
        private static string curPreposition = "";
        private static string curPostposition = "";

        /// <summary>
        /// 获取序列号
        /// </summary>
        /// <param name="curSequenceName">序列名称</param>
        /// <returns></returns>
        public static Int64 GetSequenceNum(string curSequenceName, string type="normal",string pre_postion="",string post_postion="")
        {
            BaseBussnies dal = new BaseBussnies(new t_sys_sequence());
            // A null name is treated as empty, and single quotes are doubled so the name can sit
            // inside the quoted filter text.
            IList<t_sys_sequence> listseq = dal.GetEntitys<t_sys_sequence>("name='" + (curSequenceName ?? "").Replace("'", "''") + "'");
            int rst = 0;
            int curseq = 0;
            int step = 0;
            // If several rows share the name, only the first one returned is read and updated.
            int count = listseq == null ? 0 : listseq.Count();
            if (count > 0)
            {
                t_sys_sequence entity= listseq.First();
                //当前
                curseq = entity.cur_num;
                step = entity.step;

                // For example, cur_num 41 with step 1 gives 42, which is returned and stored
                // unless the day reset or the max_num wrap below replaces it.
                rst = curseq + step;

                if (type == "date")
                {
                    // Calendar days are compared as yyyyMMdd text. On a new day the row takes
                    // today's date, start_num 0 and cur_num 1, and this call returns 1, provided
                    // max_num is at least 1.
                    if (entity.current_date.ToString("yyyyMMdd") != DateTime.Now.ToString("yyyyMMdd"))
                    {
                        entity.current_date = DateTime.Now;
                        entity.start_num = 0;
                        rst = 1;
                        entity.cur_num = 1;
                    }
                }

                // Past max_num the sequence restarts: this call hands out start_num and stores it.
                if (rst > entity.max_num)
                    entity.cur_num = rst = entity.start_num;
                else
                    entity.cur_num = rst;

                // Later padding by the formatting methods uses the row's num_length.
                curNumLength = entity.num_length;
                curPostposition = pre_postion != "" ? pre_postion : entity.post_postion;
                curPreposition = post_postion != "" ? post_postion : entity.pre_position;
                dal.entity = entity;
                dal.Update();
            }
            else
            { 
                // A new row starts at 1 with step 1 and max_num 999999999, padded to 4 digits for
                // "date" and 9 otherwise. This call returns 1 and stores cur_num 1, so with step 1
                // the next call returns 2.
                t_sys_sequence seq=new t_sys_sequence();
                seq.name=curSequenceName;
                seq.code=curSequenceName;
                seq.type=type;
                seq.start_num=1;
                seq.step=1;
                seq.max_num=999999999;
                seq.cur_num=1;
                seq.pre_position=pre_postion;
                seq.post_postion=post_postion;
                seq.current_date=DateTime.Now;
                seq.num_length= type == "date" ? 4 : 9;
                if (seq.cur_num != 0) rst = seq.cur_num;
                if (seq.num_length != 0) curNumLength = seq.num_length;
                curPostposition = seq.post_postion;
                curPreposition = seq.pre_position;
                dal.entity = seq;
                dal.Insert();
            }
             
            return  rst ;
        }

        /// <summary>
        /// Works like the overload above, except that the caller supplies the rows already looked
        /// up. The prefix and suffix placed in the static fields come from the row, and a new row
        /// also records add_time.
        /// </summary>
        public static Int64 GetSequenceNum(string curSequenceName, IList<t_sys_sequence> seqlist, string type = "normal", string pre_postion = "", string post_postion = "")
        {
            int rst = 0;
            int curseq = 0;
            int step = 0;
            BaseBussnies dal = new BaseBussnies(new t_sys_sequence());
            int count = seqlist == null ? 0 : seqlist.Count();
            if (count > 0)
            {
                t_sys_sequence entity = seqlist.First();
                curseq = entity.cur_num;
                step = entity.step;

                rst = curseq + step;

                // The first call of a new day hands out 1, as the other overload does.
                if (type == "date")
                {
                    if (entity.current_date.ToString("yyyyMMdd") != DateTime.Now.ToString("yyyyMMdd"))
                    {
                        entity.current_date = DateTime.Now;
                        // Here the reset sets start_num to 1; cur_num becomes 1 through the wrap
                        // rule that follows.
                        entity.start_num = 1;
                        rst = 1;
                    }
                }

                // Wrap rule as above.
                if (rst > entity.max_num)
                    entity.cur_num = rst = entity.start_num;
                else
                    entity.cur_num = rst;

                curNumLength = entity.num_length;
                curPostposition = entity.post_postion;
                curPreposition = entity.pre_position;
                dal.entity = entity;
                dal.Update();
            }
            else
            {
                t_sys_sequence seq = new t_sys_sequence();
                seq.name = curSequenceName;
                seq.code = curSequenceName;
                seq.type = type;
                seq.start_num = 1;
                seq.step = 1;
                seq.max_num = 999999999;
                seq.cur_num = 1;
                seq.pre_position = "";
                seq.current_date = DateTime.Now;
                seq.num_length = type == "date" ? 4 : 9;
                seq.add_time = DateTime.Now;
                if (seq.cur_num != 0) rst = seq.cur_num;
                if (seq.num_length != 0) curNumLength = seq.num_length;
                curPostposition = seq.post_postion;
                curPreposition = seq.pre_position;
                dal.entity = seq;
                dal.Insert();
            }

            return rst;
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
            long curSequenceNum = 0;
            string prevZero = "";
            BaseBussnies dal = new BaseBussnies(new t_sys_sequence());
            IList<t_sys_sequence> seqlist = dal.GetEntitys<t_sys_sequence>("name='" + (sequenceName ?? "").Replace("'", "''") + "'");
            // The type is fixed to "normal", so the daily reset never happens on this path.
            curSequenceNum = GetSequenceNum(sequenceName, seqlist, "normal",preposition,postposition);

            // The loop pads to curNumLength, the value just set by GetSequenceNum. For example,
            // length 9 and number 42 give seven zeros and "000000042". A number longer than the
            // length gets no zeros and is not cut.
            for (int i = 0; i < curNumLength - curSequenceNum.ToString().Length; i++)
            {
                prevZero += "0";
            }
            return preposition + prevZero + curSequenceNum.ToString() + postposition;
        }

        /// <summary>
        /// 生成单号
        /// </summary>
        /// <param name="preposition">前缀</param>
        /// <param name="type">类型：单号类型（"normal":一般序号,"date":每天序号从1开始）</param>
        /// <param name="postposition">后缀</param>
        /// <returns></returns>
        public static string GetFormatSequence(string sequenceName, string type, string preposition = "", string postposition = "")
        {
            long curSequenceNum = 0;
            string prevZero = "";
            curSequenceNum = GetSequenceNum(sequenceName, type, preposition, postposition);

            for (int i = 0; i < curNumLength - curSequenceNum.ToString().Length; i++)
            {
                prevZero += "0";
            }

            if (type == "date")
            {
                // The date is placed between the prefix and the zeros. With length 4 and number 7,
                // the result is preposition + yyyyMMdd + "0007" + postposition.
                prevZero = DateTime.Now.ToString("yyyyMMdd") + prevZero;
            }

            return preposition + prevZero + curSequenceNum.ToString() + postposition; 
        }

        /// <summary>
        /// 获取序列编号
        /// </summary>
        /// <param name="sequenceName"></param>
        /// <returns></returns>
        public static string GetSequenceStr(string sequenceName)
        {
            long curSequenceNum = 0;
            string prevZero = "";
            curSequenceNum = GetSequenceNum(sequenceName, "normal");

            for (int i = 0; i < curNumLength - curSequenceNum.ToString().Length; i++)
            {
                prevZero += "0";
            }
            // No prefix or suffix is passed in, so the values left in the static fields by
            // GetSequenceNum are used.
            return curPreposition + prevZero + curSequenceNum.ToString() + curPostposition;
        }
    }
}
