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
                    // The copy is read through this stream from its own file: another open of it
                    // is refused while this one writes, and a name worked out again (the
                    // time-stamped fallback) can differ from it.
                    this.Flush();
                    using (FileStream bak = new FileStream(Name + ".bak", FileMode.Create))
                    {
                        this.Position = 0;
                        this.CopyTo(bak);
                    }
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
    }
}
