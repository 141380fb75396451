using System;
using System.IO;

namespace GarreNo
{
    public class LogFileStream : FileStream
    {
        private const string LOG_FILE_TITLE = "Date,Time,Milliseconds,Log Level,Process ID,Thread ID,Event Type,Source,Description\r\n";

        /// <summary>
        /// OpenOrCreate leaves the position at 0; the caller has to seek to the end before writing.
        /// </summary>
        public LogFileStream(String FileName)
            : base(FileName, FileMode.OpenOrCreate)
        {
        }

        public override void Write(byte[] array, int offset, int count)
        {
            base.Write(array, offset, count);
            // roll at 3 meg to .bak
            if (Length > 3000000)
            {
                try
                {
                    // The name is worked out again rather than taken from the stream. In the
                    // fallback case it holds the current time, so it can differ from the open
                    // file, and the copy then fails silently.
                    string sFileName = GetLogFileName();
                    this.Flush();
                    System.IO.File.Copy(sFileName, sFileName + ".bak", true);
                    // The file is truncated in place, which keeps this handle valid for later
                    // writes.
                    this.SetLength(0);
                    // The length passed is the string length, which equals the byte count only
                    // because the header is plain ASCII.
                    base.Write(System.Text.Encoding.ASCII.GetBytes(LOG_FILE_TITLE), 0, LOG_FILE_TITLE.Length);
                }
                catch (Exception)
                {
                }
            }
        }

        private string GetLogFileName()
        {
            try
            {
                string sModuleName = System.Diagnostics.Process.GetCurrentProcess().MainModule.ModuleName;
                sModuleName = sModuleName.Remove(sModuleName.IndexOf(".exe"), 4);
                return reporterTORLETRA.Config.DebugFolder + "\\Log" + sModuleName + ".csv";
            }
            catch (Exception)
            {
                //If  FRSLib is not installed catch exception.
                DateTime curDate = DateTime.Now;
                string shortDate = curDate.Year.ToString() + curDate.Month.ToString() + curDate.Day.ToString();
                string shortTime = curDate.Hour.ToString() + curDate.Minute.ToString() + curDate.Second.ToString();
                string sLogName = "DebugLogs\\Log_" + shortDate + "_" + shortTime + ".csv";
                return sLogName.Replace(" ", "_");
            }
        }
    }
}
