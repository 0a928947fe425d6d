/*
 * Appends text lines to log files in a log folder beside the executable, with one subfolder per
 * day. SaveLog makes sure the log folder and the day's folder exist, then hands the full path to
 * WriteFile, which adds the text plus a newline to the file as UTF-8.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace CheckUpInterFace
{
    /// <summary>
    /// 函数类
    /// </summary>
    public class BusessTools
    {
      /// <summary>
      /// 记录功能日志
      /// </summary>
      /// <param name="text">打印日志的内容</param>
      /// <param name="fileName">日志文件名</param>
        public static void SaveLog(string text, string fileName)
        {
            try
            {
                string dir = Application.StartupPath + "\\log";
                if (Directory.Exists(dir))
                { //发送日志
                    // The day folder is named by DateTime.Now.ToLongDateString(), so its name
                    // follows the current culture's long date format.
                    if (Directory.Exists(dir + "\\" + "\\" + DateTime.Now.ToLongDateString()))
                    {
                    }
                    else
                    {
                        Directory.CreateDirectory(dir + "\\" + "\\" + DateTime.Now.ToLongDateString());
                    }
                    string fullFileName = dir + "\\" + "\\" + DateTime.Now.ToLongDateString() + "\\" + "\\" + fileName;
                    WriteFile(text, fullFileName);
                }
                else
                {
                    // If the log folder does not exist yet, it is created and the text is then
                    // written into it.
                    Directory.CreateDirectory(dir);
                    // Recurses once: the folder now exists, so the next call takes the branch that
                    // writes the file.
                    SaveLog(text, fileName);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        //将指定的字符串写入到当前文件
        public static void WriteFile(string value, string p_fileName)
        {
            string fileName = p_fileName;
            FileStream fs;

            // Append adds to the end of an existing file; Create starts a new one.
            if (File.Exists(fileName))
                fs = new FileStream(fileName, FileMode.Append);
            else
                fs = new FileStream(fileName, FileMode.Create);

            // new UTF8Encoding() writes no byte order mark, and the appended newline makes each
            // call add one line.
            Byte[] buferScreen = new UTF8Encoding().GetBytes(value + Environment.NewLine);
            fs.Write(buferScreen, 0, buferScreen.Length);
            fs.Flush();
            fs.Close();
        }

    }
}
