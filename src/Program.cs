/*
 * Allows only one running instance by taking a named system mutex without waiting. A second
 * instance shows an error and exits. The first shows a form for three seconds, then runs the main
 * form until it closes, and afterwards releases the mutex.
 */
namespace DRANERIO
{
    using System;
    using System.Windows.Forms;

    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            System.Threading.Mutex mutex = null;

            string mutexName = "DRANERIO";

            bool hasHandle = false;
            try
            {
                mutex = new System.Threading.Mutex(false, mutexName);

                try
                {
                    // A zero timeout returns at once, giving false when another process owns the
                    // mutex.
                    hasHandle = mutex.WaitOne(0, false);
                }
                catch (System.Threading.AbandonedMutexException)
                {
                    // An abandoned mutex is still acquired by this call, so ownership counts as
                    // held.
                    hasHandle = true;
                }

                if (hasHandle == false)
                {
                    DRANERIO.Module.ComFunc.ErrorMessage(DRANERIO.Module.ComMessage.CNST_MSG_E0001);
                    return;
                }
                else
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    DRANERIO.TOLSMH000 splashForm = new DRANERIO.TOLSMH000();
                    splashForm.Show();
                    // Refresh paints the form now, since the following Sleep blocks message
                    // processing.
                    splashForm.Refresh();

                    System.Threading.Thread.Sleep(3000);
                    splashForm.Close();

                    Application.Run(new DRANERIO.TOLSMH001());
                }
            }
            finally
            {
                // ReleaseMutex throws unless this thread owns the mutex.
                if (hasHandle)
                {
                    mutex.ReleaseMutex();
                }
                // The mutex stays null if its constructor threw.
                if (mutex != null)
                {
                    mutex.Close();
                }
            }
        }
    }
}
