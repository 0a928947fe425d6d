/*
 * Writes log text through BusessTools.SaveLog, passing a fixed kind name for each method. Each
 * entry starts with DateTime.Now in the current culture's format, joined directly to the text. The
 * exception log also adds a line break and the exception's ToString output.
 */
using System;
using CheckUpInterFace;

namespace LogHelper
{
    /// <summary>
    /// 日志: each kind goes to its own file through BusessTools.SaveLog.
    /// </summary>
    public static class LogerHelper
    {
        public static void InfoLog(string text)
        {
            BusessTools.SaveLog(DateTime.Now + text, "InfoLog");
        }

        public static void ErrorLog(string text)
        {
            BusessTools.SaveLog(DateTime.Now + text, "ErrorLog");
        }

        public static void DebugLog(string text)
        {
            BusessTools.SaveLog(DateTime.Now + text, "DebugLog");
        }

        public static void ExcepLog(string text, Exception ex)
        {
            BusessTools.SaveLog(DateTime.Now + text + "\r\n" + ex, "ExcepLog");
        }
    }
}
