/*
 * Sends one text message per call over a local named pipe to one of three servers. Each method
 * opens an outbound client connection, writes the trimmed text and closes the pipe. The methods
 * differ only in pipe name and logging: the first appends the caller's session id, and the other
 * two use fixed names. Each logs and returns false when the connection times out or any other
 * exception occurs, and returns true otherwise, including for an empty message, where nothing is
 * sent.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Windows.Forms;

namespace SeldaTra
{
    public class PipeClient
    {

        /// <summary>
        /// Returns true without connecting when message is empty. A null message throws on Length,
        /// and the outer catch logs that and turns it into false.
        /// </summary>
        public static bool SendMessageToFenroDor(string message)
        {
            try
            {
                if (message.Length > 0)
                {
                    // Appending the current process's session id makes the pipe name differ per
                    // Windows session, so the message only reaches a server listening under that
                    // session's name.
                    using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(".", Constants.FENRODORSERVERPIPEPLUGIN_FROMPLUGIN + System.Diagnostics.Process.GetCurrentProcess().SessionId, PipeDirection.Out, PipeOptions.Asynchronous))
                    {

                        try
                        {
                            // Waits at most 2000 ms for the server. A timeout or refusal is logged
                            // with the message text and ends the call with false before anything
                            // is written.
                            pipeStream.Connect(2000);
                        }
                        catch
                        {
                            Helper.WriteToLogFile("***Error SendMessageToFenroDor 1 =::" + message, LoggingLevel.ImportantMessages);
                            return false;
                        }

                        // Disposing the writer flushes the text and closes the pipe. The length
                        // check above is on the untrimmed message, so a whitespace-only message
                        // still connects and writes an empty string.
                        using (StreamWriter sw = new StreamWriter(pipeStream))
                        {
                            sw.Write(message.Trim());
                        }

                    }
                }
            }
            catch (Exception exCeption)
            {
                Helper.WriteToLogFile("***SendMessageToFenroDor = " + exCeption.Message, LoggingLevel.Errors);

                return false;
            }

            return true;
        }
        /// <summary>
        /// Same protocol as SendMessageToFenroDor, but the pipe name is fixed with no session
        /// suffix, so it targets one server whatever the session.
        /// </summary>
        public static bool SendMessageToPlugin(string message)
        {
            try
            {
                if (message.Length > 0)
                {
                    using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(".", Constants.FENRODORSERVERPLUGINPIPE, PipeDirection.Out, PipeOptions.Asynchronous))
                    {

                        try
                        {
                            pipeStream.Connect(2000);
                        }
                        catch
                        {
                            Helper.WriteToLogFile("***Error SendMessageToPlugin 1 =::" + message, LoggingLevel.ImportantMessages);
                            return false;
                        }

                        using (StreamWriter sw = new StreamWriter(pipeStream))
                        {
                            sw.Write(message.Trim());
                        }

                    }
                }
            }
            catch (Exception exCeption)
            {
                Helper.WriteToLogFile("***Error SendMessageToPlugin  =::" + exCeption.Message, LoggingLevel.Errors);
                return false;
            }

            return true;
        }

        public static bool SendMessageToSync(string message)
        {
            try
            {
                if (message.Length > 0)
                {
                    // This sender alone logs before connecting and again after the write. The
                    // After entry is made inside the using block, before the writer is disposed
                    // and its text flushed.
                    Helper.WriteToLogFile("SendMessageToSync Before=::" + message, LoggingLevel.ImportantMessages);
                    using (NamedPipeClientStream pipeStream = new NamedPipeClientStream(".", Constants.FENRODORSERVERSYNCPIPE, PipeDirection.Out, PipeOptions.Asynchronous))
                    {

                        try
                        {
                            pipeStream.Connect(2000);
                        }
                        catch
                        {
                            Helper.WriteToLogFile("***Error SendMessageToSync 1 =::" + message, LoggingLevel.ImportantMessages);
                            return false;
                        }

                        using (StreamWriter sw = new StreamWriter(pipeStream))
                        {
                            sw.Write(message.Trim());
                            Helper.WriteToLogFile("SendMessageToSync After=::" + message, LoggingLevel.ImportantMessages);
                        }

                    }
                }
            }
            catch (Exception exCeption)
            {
                Helper.WriteToLogFile("***Error SendMessageToSync  =::" + exCeption.Message, LoggingLevel.Errors);
                return false;
            }

            return true;
        }
    }
}
