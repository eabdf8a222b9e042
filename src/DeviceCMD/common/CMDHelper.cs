using System.Diagnostics;

namespace DeviceCMD.common
{
    /// <summary>
    /// Runs a command line through the system's shell and returns what it printed.
    /// </summary>
    public class CMDHelper
    {
        /// <summary>
        /// Windows: the command is typed into cmd.exe, started in the program's folder.
        /// </summary>
        public static void RunCmd(string cmd, out string output)
        {
            output = Run("cmd.exe", cmd);
        }

        /// <summary>
        /// Linux: the command is typed into bash.
        /// </summary>
        public static void RunCmdLinux(string cmd, out string output)
        {
            output = Run("bash", cmd);
        }

        private static string Run(string shell, string cmd)
        {
            using (Process p = new Process())
            {
                p.StartInfo.FileName = shell;
                p.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;

                p.Start();
                p.StandardInput.WriteLine(cmd);
                // Closing standard input ends the shell once the command is done.
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
