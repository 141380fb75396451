using System;
using System.Windows.Forms;
namespace ScheduleReport
{
    // Structure to receive information about the
    // system's copy of the header's contents
    internal struct HDITEM
    {
        /// <summary>
        /// The fields are laid out in the order of the native header item record, so the order must
        /// not change.
        /// </summary>
        public uint mask;
        public int cxy;
        public IntPtr pszText;
        public IntPtr hbm;
        public int cchTextMax;
        public int fmt;
        public IntPtr lParam;
        public int iImage;
        public int iOrder;
        public uint type;
        public IntPtr pvFilter;
    }
}
