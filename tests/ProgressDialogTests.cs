/*
 * Drives LoadReportDialog through its IProgressCallback from a worker thread while the test thread
 * shows it modally, then checks the final title, bar value and text after it closes.
 */
using System.Threading;
using System.Windows.Forms;
using ProgressDialog;
using Xunit;

namespace Tests
{
	public class ProgressDialogTests
	{
		[Fact]
		public void WorkerDrivesTheDialogAndEndClosesItEvenTwice()
		{
			LoadReportDialog dialog = new LoadReportDialog(true);
			IProgressCallback progress = dialog;
			progress.Begin(0, 100);
			progress.SetText("before the window");
			Thread worker = new Thread(() =>
			{
				while (!dialog.IsHandleCreated) Thread.Sleep(10);
				progress.setWindowText("Working");
				progress.StepTo(40);
				progress.Increment(20);
				progress.SetText("almost");
				progress.End();
				// The second End comes after the dialog has closed and must not throw.
				progress.End();
			});
			worker.Start();
			dialog.ShowDialog();
			worker.Join();
			Assert.Equal("Working", dialog.Text);
			// StepTo 40 followed by Increment 20 leaves the bar at 60.
			Assert.Equal(60, ((ProgressBar)dialog.Controls[1]).Value);
			Assert.Equal("almost", dialog.Controls[0].Text);
		}
	}
}
