using System;
using System.Reflection;
using System.Text;

namespace SeldaTra
{
    /// <summary>
    /// Text about this machine, the program and an exception, for problem reports.
    /// </summary>
    public static class EnvironmentInfo
    {
        public static string EnvironmentToString()
        {
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            StringBuilder text = new StringBuilder();
            text.Append("Application Version: ").Append(program.GetName().Version).Append("\r\n");
            text.Append("Operating System: ").Append(Environment.OSVersion).Append(Environment.Is64BitOperatingSystem ? " (64-bit)" : " (32-bit)").Append("\r\n");
            text.Append(".NET Runtime: ").Append(Environment.Version).Append("\r\n");
            text.Append("Machine Name: ").Append(Environment.MachineName).Append("\r\n");
            text.Append("Time: ").Append(DateTime.Now).Append("\r\n");
            return text.ToString();
        }

        /// <summary>
        /// The exception and each inner one: type, message and stack trace.
        /// </summary>
        public static string ExceptionToString(Exception exception)
        {
            StringBuilder text = new StringBuilder();
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                text.Append(current.GetType().FullName).Append(": ").Append(current.Message).Append("\r\n");
                text.Append(current.StackTrace).Append("\r\n");
            }
            return text.ToString();
        }
    }
}
