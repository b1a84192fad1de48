using IXVEVO.Displays.Log;
using IXVEVO.Displays.Utilities;
using System;
using System.Diagnostics.Tracing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace IXVEVO.Landarex.Host.Scheduler
{
    /// <summary>
    /// Struct COPYDATASTRUCT
    /// Enclosed with DllImport, to communicate to the Existing process for over all IXVEVO Display Manager
    /// Data sent to the display service will be enclosed in the struct
    /// </summary>
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// The dw data
        /// </summary>
        public IntPtr dwData;

        /// <summary>
        /// The cb data
        /// </summary>
        public int cbData;

        /// <summary>
        /// The lp data
        /// </summary>
        [MarshalAs(UnmanagedType.LPStr)]
        public string lpData;
    }

    /// <summary>
    /// Class Program
    /// </summary>
    class Program
    {
        /// <summary>
        /// Local path for Log file within IXVEVO.
        /// </summary>
        private const string LogPath = "\\IXVEVO\\IXVEVO Scheduler";

        /// <summary>
        /// Log File Name
        /// </summary>
        private const string LogFileName = "HPSchedulerLog.log";

        /// <summary>
        /// The local application data
        /// </summary>
        internal const string LocalAppData = "LocalAppData";

        /// <summary>
        /// The logger
        /// </summary>
        private static ILogger logger;

        /// <summary>
        /// Name of the receiver window.
        /// </summary>
        private const string ReceiverWindowName = "IXVEVO Display Service";

        /// <summary>
        /// The log reg path
        /// </summary>
        private const string logRegPath = @"SOFTWARE\IXVEVO";

        /// <summary>
        /// The displays
        /// </summary>
        private const string displays = "DisplayService";

        /// <summary>
        /// The log level
        /// </summary>
        private const string logLevel = "LogLevel";

        /// <summary>
        /// The wm copydata
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// To send Data to the existing process.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="Msg">The MSG.</param>
        /// <param name="wParam">The w parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <returns>System int</returns>
        [DllImport("User32.dll")]
        public static extern int SendMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// To Post Data to Existing porcess.
        /// </summary>
        /// <param name="hWnd">The h WND.</param>
        /// <param name="Msg">The MSG.</param>
        /// <param name="wParam">The w parameter.</param>
        /// <param name="lParam">The l parameter.</param>
        /// <returns>System int</returns>
        [DllImport("User32.dll")]
        public static extern int PostMessage(int hWnd, int Msg, int wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// Finds the window ex.
        /// </summary>
        /// <param name="hwndParent">The parent window handle.</param>
        /// <param name="hwndChildAfter">The child window to start after.</param>
        /// <param name="lpszClass">Name of the class.</param>
        /// <param name="lpszWindow">Name of the window.</param>
        /// <returns>System.IntPtr.</returns>
        [DllImport("user32.dll", EntryPoint = "FindWindowEx")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// Finds the specified window.
        /// </summary>
        /// <param name="strClassName">Class name of the running process.</param>
        /// <param name="strWindowName">Name of the window.</param>
        /// <returns>System int</returns>
        [DllImport("User32.dll")]
        public static extern int FindWindow(string strClassName, string strWindowName);
  
        /// <summary>
        /// Main of the Class
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static void Main(string[] args)
        {
            CreateLogger();
            try
            {
                // Only the first argument is sent and any others are ignored.
                if (args != null && args.Count() > 0)
                {
                    //get the window handle of the receiver window
                    int windowHandle = FindWindow(null, ReceiverWindowName);
                    //Trim the first argument to get the data to send.
                    string BufferString = args[0].Trim();
                    logger?.WriteLog(EventLevel.Informational, "Scheduler::Main - Message to be send : " + BufferString);
                    //Check the length of the string, to copy it
                    int BufferCount = Encoding.Default.GetBytes(BufferString).Length;
                    //Assign the data and length of the parameter
                    COPYDATASTRUCT cpydata;
                    cpydata.dwData = (IntPtr)100;
                    // The receiver gets a marshaled copy of this string, valid only while it
                    // handles the message.
                    cpydata.lpData = BufferString;
                    // cbData counts the terminating null that LPStr marshaling appends, so "abc"
                    // (3 bytes under Encoding.Default) is sent with cbData 4.
                    cpydata.cbData = BufferCount + 1;
                    //Send the message to the window
                    int result = SendMessage(windowHandle, WM_COPYDATA, 0, ref cpydata);
                    logger?.WriteLog(EventLevel.Informational, $"Scheduler::Main - Successfully send the message to window : {ReceiverWindowName}, Return val : {result}");
                    // SendMessage returns only after the receiver has handled WM_COPYDATA, so this
                    // wait just delays process exit by five seconds.
                    Thread.Sleep(5000);
                }
                else
                {
                    logger?.WriteLog(EventLevel.Warning, $"Scheduler::Main - Argument is null");
                    Thread.Sleep(5000);
                }
            }
            catch (Exception exception)
            {
                // If CreateLogger failed, the exception is dropped without any record.
                logger?.LogException(exception);
            }
        }

        /// <summary>
        /// Method to Create log file to track errors.
        /// </summary>
        private static void CreateLogger()
        {
            // Any failure is swallowed and leaves logger null, which is why every log call uses
            // "?.".
            try
            {
                // This stays LogAlways when the key is missing, and a failed TryParse also yields
                // LogAlways, because that is EventLevel's zero value.
                EventLevel logVerbosity = EventLevel.LogAlways;
                bool clearLog = false;
                if (RegistryHandler.CheckKeyNameExistance(displays, logLevel, logRegPath))
                {
                    clearLog = true;
                    string readKey = RegistryHandler.ReadBaseKey(logLevel, @"SOFTWARE\IXVEVO\DisplayService");
                    if (!string.IsNullOrEmpty(readKey))
                    {
                        // TryParse accepts an enum name or a number, and is case-sensitive here.
                        Enum.TryParse<EventLevel>(readKey, out logVerbosity);
                    }
                }
                // LogPath begins with a backslash because it is joined by plain concatenation
                // rather than Path.Combine.
                string logPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + LogPath;
                clearLog = true;
                logger = new FileLogger(logPath, LogFileName, logVerbosity, clearLog);
            }
            catch
            {
            }
        }
    }
}
