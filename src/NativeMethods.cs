using System;
using System.Runtime.InteropServices;

namespace RainbowLibraryCE.Misc
{
    /// <summary>
    /// Keeps the system out of standby by periodically resetting the
    /// system idle timer. It is useful for application that uses a
    /// WebBrowser (IE) because this one doesn't have a standby policy
    /// to prevent Device from hibernating.
    /// </summary>
    public static class PowerManager
    {
        /// <summary>
        /// Disables suspend (i.e. locks system in fully powered on state).
        /// </summary>
        /// Multiple requests can be nested; only the first one starts the thread that
        /// keeps the device awake. A single call to EnableSuspend returns the system
        /// to its normal suspend mode, whatever the number of requests.
        /// 
        /// In general, it is not recommended to call this function in most applications,
        /// as it may effect the battery life of user's device. If you do call this, be sure to
        /// call EnableSuspend when system is allowed to go into suspend mode.
        public static void DisableSuspend()
        {            
            // Only the transition from zero starts a thread, so nested calls never start a second
            // poker while the counter stays positive.
            if (_suspendedRequestNumber++ == 0)
            {
                /// This thread will call the native method repeatedly, so that we can remain on,
                /// even when the next function below returns.
                _refreshThread = new System.Threading.Thread(PokeDeviceToKeepAwake);
                // A background thread cannot keep the process alive when the application exits
                // without calling EnableSuspend.
                _refreshThread.IsBackground = true;
                _refreshThread.Start();
            }
        }

        /// <summary>
        /// Undoes the effect of calling DisableSuspend,
        /// returning system to a normal suspend mode.
        /// 
        /// In general, it is not recommended to call DisableSuspend in most applications.
        /// However, most applications SHOULD call this function to return the device to
        /// its default SuspendedRequestNumber value once their work is complete. This allows
        /// the device to go into sleep states and save battery.
        /// </summary>
        public static void EnableSuspend()
        {
            // Resets the counter outright rather than decrementing, so one call cancels every
            // nested DisableSuspend; the poking thread stops within one sleep interval.
            _suspendedRequestNumber = 0;
        }

        private static int _suspendedRequestNumber = 0;

        // The newest poking thread; an older one that wakes to find itself replaced ends.
        private static System.Threading.Thread _refreshThread;

        public static int SuspendedRequestNumber 
        {
            get { return _suspendedRequestNumber; }
        }

        private static void PokeDeviceToKeepAwake()
        {
            // The loop ends once the counter drops to zero or a later DisableSuspend has started a newer
            // thread, so the thread's lifetime follows the counter instead of being stopped explicitly.
            while (_suspendedRequestNumber > 0 && _refreshThread == System.Threading.Thread.CurrentThread)
            {
                NativeMethods.SystemIdleTimerReset();
                // Resets the idle timer every 10 seconds, which keeps the device awake only while
                // the system idle timeout is longer than this interval.
                System.Threading.Thread.Sleep(10000);
            }
        }
    }

    #region Class NativeMethods
    /// <summary>
    /// DLL wrapper
    /// </summary>
    sealed internal class NativeMethods
    {
        [DllImport("coredll.dll")]
        internal static extern void SystemIdleTimerReset(); 

        [DllImport("CoreDll.DLL", SetLastError=true)]
        internal static extern int CreateProcess (
                                                 string imageName,
                                                 string cmdLine,
                                                 IntPtr lpProcessAttributes,
                                                 IntPtr lpThreadAttributes,
                                                 int boolInheritHandles,
                                                 int dwCreationFlags,
                                                 IntPtr lpEnvironment,
                                                 IntPtr lpszCurrentDir,
                                                 byte[] si,
                                                 ProcessInfo pi);

        [DllImport("CoreDll.dll")]
        internal static extern int GetLastError ();
    }

    /// <summary>
    /// Receives the process and thread handles and ids written by CreateProcess; field order
    /// matches the native layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal class ProcessInfo
    {
        public IntPtr hProcess = IntPtr.Zero;
        public IntPtr hThread = IntPtr.Zero;
        public int ProcessId = 0;
        public int ThreadId = 0;
    }
    #endregion

    public class ProcessHelp
    {
        /// <summary>
        /// Returns true when CreateProcess reports success and false when it returns zero. A null
        /// pi is replaced locally, so the caller never sees the created ProcessInfo.
        /// </summary>
        private static Boolean CreateProc(string ExeName, string CmdLine, ProcessInfo pi)
        {
            if (null == pi)
            {
                pi = new ProcessInfo();
            }

            const int ARRAYTOTALSIZE = 128;
            // A zeroed 128-byte block is passed as the startup info argument.
            byte[] si = new byte[ARRAYTOTALSIZE];
            int result = NativeMethods.CreateProcess( ExeName, CmdLine,
                IntPtr.Zero, IntPtr.Zero, 0, 0, IntPtr.Zero,
                IntPtr.Zero, si, pi);

            if (0 == result)
                return false;
            return true;
        }

        public static void LaunchExec(String strExecPath)
        {
            try
            {
                LaunchExec(strExecPath, "");
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }

        /// <summary>
        /// Throws when the process cannot be created; the message names only the path, not the
        /// native error code.
        /// </summary>
        public static void LaunchExec(string strExecPath, string strParams)
        {
            if (CreateProc(strExecPath, strParams, null) == false)
            {
                throw new Exception("Could not launch " + strExecPath);
            }
        }

        /// <summary>
        /// LaunchIE like any browser
        /// </summary>
        /// <param name="strUrl"></param>
        public static void LaunchIE(String strUrl)
        {
            try
            {
                // The URL is passed as the command line of the browser executable.
                LaunchExec("iexplore.exe", strUrl);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
