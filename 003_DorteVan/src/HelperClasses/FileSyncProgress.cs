namespace DorteVan.HelperClasses
{
    /// <summary>
    /// What the sync engine did or wants to do with an item; the numbers are the engine's own.
    /// </summary>
    public enum csync_instructions_e
    {
        CSYNC_INSTRUCTION_NONE = 0x00000000,
        CSYNC_INSTRUCTION_EVAL = 0x00000001,
        CSYNC_INSTRUCTION_REMOVE = 0x00000002,
        CSYNC_INSTRUCTION_RENAME = 0x00000004,
        CSYNC_INSTRUCTION_NEW = 0x00000008,
        CSYNC_INSTRUCTION_CONFLICT = 0x00000010,
        CSYNC_INSTRUCTION_IGNORE = 0x00000020,
        CSYNC_INSTRUCTION_SYNC = 0x00000040,
        CSYNC_INSTRUCTION_STAT_ERROR = 0x00000080,
        CSYNC_INSTRUCTION_ERROR = 0x00000100,
        CSYNC_INSTRUCTION_EVAL_RENAME = 0x00000800
    }

    /// <summary>
    /// Outcome of one item as the sync engine reports it.
    /// </summary>
    public enum Status
    {
        NoStatus,
        FatalError,
        NormalError,
        SoftError,
        Success,
        Conflict,
        FileIgnored,
        Restoration
    }

    /// <summary>
    /// Whether an item went from the computer to the cloud (Up) or back (Down).
    /// </summary>
    public enum Direction
    {
        None,
        Up,
        Down
    }

    /// <summary>
    /// One JSON message of the sync engine ("fenrodorsync=" + JSON on the sync pipe): the message
    /// tag in fenrodorsync, then the item and the run's progress.
    /// </summary>
    public class FileSyncProgress
    {
        public string fenrodorsync = string.Empty;
        public string Folder_ID = string.Empty;
        public string OriginalFileName = string.Empty;
        public string RenameTarget = string.Empty;
        public string ErrorString = string.Empty;
        public bool IsDirectory;
        public csync_instructions_e CSYNC_INSTRUCTION;
        public Status FileStatus;
        public Direction FileDirection;
        public int HttpErrorCode;
        public long CompletedFileCount;
        public long TotalFileCount;
        public long CompletedSize;
        public long TotalSize;
        public string TotalTimeEstimate = string.Empty;
    }
}
