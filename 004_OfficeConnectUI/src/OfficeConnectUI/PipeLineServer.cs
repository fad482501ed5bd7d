/*
 * Listens on a per-session named pipe for short text messages and raises a static event with each
 * one. createPipeServer blocks in an endless loop, so it has to run on its own thread. It accepts
 * one client at a time, reads until that client closes, decodes the bytes with the system default
 * encoding and hands the text to Invoke. Invoke keeps the part before the first invalid path
 * character and fires the event. isPipeServerConnected reports whether a client is connected at
 * that moment.
 */
using System;
using System.Linq;
using System.Text;
using System.IO.Pipes;
using SeldaTra;
using System.IO;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows;

namespace OfficeConnectUI
{
    public class PipeLineServer
    {
        /// <summary>
        /// Read chunk size in bytes; a longer message spans several reads.
        /// </summary>
        static readonly int BufferSize = 256;

        static NamedPipeServerStream pipeServer;
        public delegate void NotifyPipeLineDataReceivedEvent(string data);

        /// <summary>
        /// Raised on the pipe thread rather than the UI thread, so handlers that touch UI need to
        /// marshal that work themselves.
        /// </summary>
        public static event NotifyPipeLineDataReceivedEvent _pipeLineDataReceivedEvent;

        public static void createPipeServer()
        {
            Decoder decoder = Encoding.Default.GetDecoder();
            byte[] buffer = new byte[BufferSize];
            char[] chars = new char[BufferSize];
            int bytesRead = 0;
            StringBuilder messageBuilder = new StringBuilder();

            try
            {
                // Appending the session ID gives one pipe per Windows session; the pipe is inbound
                // only and allows one instance at a time.
                pipeServer = new NamedPipeServerStream(Constants.FENRODORSERVERPLUGINPIPE + Process.GetCurrentProcess().SessionId, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

                while (true)
                {
                    try
                    {
                    pipeServer.WaitForConnection();

                    do
                    {
                        messageBuilder.Length = 0;
                        do
                        {
                            // Read returns 0 only when the client closes its end, so a message is
                            // complete only after disconnect; the outer loop therefore runs once
                            // per connection.
                            bytesRead = pipeServer.Read(buffer, 0, BufferSize);
                            if (bytesRead > 0)
                            {
                                int count = decoder.GetCharCount(buffer, 0, bytesRead);
                                // The decoder keeps partial multi-byte sequences between reads, so
                                // a character split across two 256-byte chunks is decoded whole;
                                // Reset clears that state before the next message.
                                decoder.GetChars(buffer, 0, bytesRead, chars, 0, false);
                                messageBuilder.Append(chars, 0, count);
                            }
                        } while (bytesRead > 0);
                        decoder.Reset();
                        if (messageBuilder.Length > 0)
                            Invoke(messageBuilder.ToString());
                    } while (bytesRead != 0);
                    // Disconnecting frees the single instance for the next client.
                    pipeServer.Disconnect();
                    }
                    catch (IOException ex)
                    {
                        // A broken connection disposes and recreates the pipe, then goes back to
                        // waiting; any other exception ends the loop and the method returns.
                        Helper.WriteToLogFile("createPipeServer = " + ex.Message, LoggingLevel.Error);
                        decoder.Reset();
                        pipeServer.Dispose();
                        pipeServer = new NamedPipeServerStream(Constants.FENRODORSERVERPLUGINPIPE + Process.GetCurrentProcess().SessionId, PipeDirection.In, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("createPipeServer = " + ex.Message, LoggingLevel.Error);
            }
        }

        public static void Invoke(String sArg)
        {
            try
            {
                if (sArg.Length > 0)
                {
                    // Example: "C:\a.docx\r\n" splits at the control characters, and only
                    // "C:\a.docx" is passed on; a leading invalid character yields an empty
                    // string, which is still raised.
                    var invalidChar = Path.GetInvalidPathChars();
                    string[] sFileArgs = sArg.Split(invalidChar);
                    sArg = sFileArgs[0];
                    if (_pipeLineDataReceivedEvent != null)
                    {
                        _pipeLineDataReceivedEvent(sArg);
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Invoke = " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// method to check whether pipe server connected or not
        /// </summary>
        /// <returns></returns>
        public static bool isPipeServerConnected()
        {
            try
            {
                // False before the server has been created, or if the check throws.
                if (pipeServer != null)
                {
                    return pipeServer.IsConnected;

                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("isPipeServerConnected = " + ex.Message, LoggingLevel.Error);
            }
            return false;

        }





    }
}
