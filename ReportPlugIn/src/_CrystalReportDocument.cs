/*
 * Extends the Crystal ReportDocument so that disposal, whether explicit or from the finalizer,
 * detaches from the current AppDomain's DomainUnload and ProcessExit events every handler whose
 * target is this instance. Those static events hold references to their targets, so removing them
 * lets the instance be collected. Explicit Dispose also closes the report and suppresses
 * finalization.
 */
using System;
using CrystalDecisions.CrystalReports.Engine;


namespace ReportPlugIn
{
    /* Disposable Crystal ReportDocument to kill crystal report process in task manager*/
    public sealed class _CrystalReportDocument : ReportDocument,IDisposable
    {
        public new void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void CleanGlobalEvents()
        {
            Delegate d;
            Object[] invocationList;

            // The private backing delegate is read by reflection because the event exposes no
            // invocation list; a null delegate means there are no subscribers and gives an empty
            // list.
            d  =  (Delegate) typeof(AppDomain).GetField("DomainUnload", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            invocationList = d == null ? new Object[0] : d.GetInvocationList();
            for (short index = 0; index < invocationList.Length; index++)
            {
                d = (Delegate)(invocationList[index]);
                if (d.Target != null && d.Target.Equals(this))
                    AppDomain.CurrentDomain.DomainUnload -= (EventHandler)d;
            }


            d = (Delegate)typeof(AppDomain).GetField("ProcessExit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            invocationList = d == null ? new Object[0] : d.GetInvocationList();
            for (short index = 0; index < invocationList.Length; index++)
            {
                d = (Delegate)(invocationList[index]);
                if (d.Target != null && d.Target.Equals(this))
                    AppDomain.CurrentDomain.ProcessExit -= (EventHandler)d;
            }

        }
        /// <summary>
        /// Close runs only when disposing is true, so the finalizer path skips it, while handler
        /// removal and base disposal run on both paths.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
            CleanGlobalEvents();
            base.Dispose(disposing);
        }

        ~_CrystalReportDocument()
        {
            Dispose(false);
        }
    }
}
