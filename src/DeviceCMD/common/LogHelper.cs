/*
 * Writes one timestamped line for each error to a log file named after logName. The exception
 * overload logs ex.ToString(), which carries the type, the message and the stack trace.
 */
namespace DeviceCMD.common
{
    /// <summary>
    /// Appends errors to log/&lt;logName&gt;.log beside the program.
    /// </summary>
    public class LogHelper
    {
        public static void Error(Exception ex, string logName)
        {
            Error(ex.ToString(), logName);
        }

        public static void Error(string msg, string logName)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            // CreateDirectory does nothing when the folder already exists, so each call can make
            // it safely.
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, logName + ".log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + msg + Environment.NewLine);
        }
    }
}
