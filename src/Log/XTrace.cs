using System;

namespace JALDERO.Log
{
    /// <summary>
    /// 日志
    /// </summary>
    public static class XTrace
    {
        /// <summary>
        /// Writes the line, with the time, to standard output.
        /// </summary>
        public static void WriteLine(string msg)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + msg);
        }
    }
}
