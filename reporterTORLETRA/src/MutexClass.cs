using System;
using System.Threading;

namespace reporterTORLETRA
{
	/// <summary>
	/// The global lock around the shared settings files. A named semaphore of one slot, so the
	/// thread that releases it need not be the one that took it.
	/// </summary>
	public class MutexClass
	{
		private Semaphore m_semaphore;

		/// <summary>Returns 1 when the lock is open for use.</summary>
		public int createMutex(bool bInitiallyOwned, string sName)
		{
			try
			{
				m_semaphore = new Semaphore(bInitiallyOwned ? 0 : 1, 1, sName);
				return 1;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		public bool waitMutex(int iMilliseconds, bool bExitContext)
		{
			return m_semaphore.WaitOne(iMilliseconds, bExitContext);
		}

		public void releaseMutex()
		{
			m_semaphore.Release();
		}
	}
}
