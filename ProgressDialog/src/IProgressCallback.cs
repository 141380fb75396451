namespace ProgressDialog
{
	/// <summary>
	/// Progress reporting from a worker thread to the dialog that shows it.
	/// </summary>
	public interface IProgressCallback
	{
		/// <summary>Starts the progress with its range.</summary>
		void Begin(int minimum, int maximum);
		void setWindowText(string text);
		void SetText(string text);
		void StepTo(int value);
		void Increment(int value);
		/// <summary>Ends the progress and closes the dialog; a second call does nothing.</summary>
		void End();
	}
}
