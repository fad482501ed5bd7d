namespace SeldaTra
{
    public enum ApplicationState { NotLoggedIn, LoggedIn }

    public enum UserState { None }

    public enum SyncOpenedFilesSettings { UploadOnly }

    public enum SoundNotificationOption { Default }

    public enum Feeds_Tab { All_OF_US }

    public enum ApplicationType { Word, Excel, PowerPoint }

    /// <summary>
    /// How important a log line is. The parts name many levels; every line is written.
    /// </summary>
    public enum LoggingLevel
    {
        Critical, Fatal, Severe, EXCEPTION, Exception, ExceptionInfo, ERROR, ERROR_LOG, Error, Errors, ErrorBubbleUp,
        ErrorLevel, ErrorLogs, Level_Error, LoginError, High, WARN, Warning, ImportantMessages, Production,
        RELASE_BUILD_LOGS, Level1, Level2, Level4, BasicInfo, Simple, Standard, Normal, INFO, Info, Information,
        Informational, Comment, CONTENT, FileAndNotification, Detailed, DEBUG, DEBUG_LOG, Debug, DebugLevel4,
        Level_Debugging, FinerDebugging, Verbose, Trace, COMPLETE, Exhaustive, ALL, TEST_ONLY_EVENTS
    }
}
