/*
 * Appends one line per call to log.txt in the program's base directory, stamped with the local
 * time. The background download uses it to record a file-read exception.
 */
using System;
using System.IO;

namespace RenvaZo
{
    #region LOG Class
    /// <summary>
    /// 日志：追加写入程序目录下的 log.txt
    /// </summary>
    public static class LOG
    {
        public static void Write(string msg)
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + "log.txt";

            File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
        }
    }
    #endregion
}
