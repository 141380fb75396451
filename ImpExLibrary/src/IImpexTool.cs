/*
 * Exposed to COM as an IDispatch interface with a fixed GUID, it offers process setup, start, and
 * the current error code with its extended text.
 */
using System;
using System.Runtime.InteropServices;

namespace ImpExLibrary
{

    [Guid("4CA194FB-13F1-4975-9AB7-4DA8E8D6E490")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IImpexTool
    {
        int SetProcess(bool bIsConsole, int iAction, string sFilePath, int iProcessItems, string sReportPackIds);

        void StartProcess();

        int getCurrentErrorCode();

        string getErrorExtInfo();
    }
}
