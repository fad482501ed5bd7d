using System;
using System.Data.SQLite;

namespace SeldaTra
{
    /// <summary>
    /// Reads the sync engine's journal (.csync_journal.db), where each synced file's row holds the
    /// server's etag of the copy on disk.
    /// </summary>
    public class DatabaseManager
    {
        /// <summary>The etag of the file at the path relative to the synced folder; empty when unknown.</summary>
        public static string GetETag(string pstrJournalFile, string pstrRelativePath)
        {
            try
            {
                using (SQLiteConnection lobjConnection = new SQLiteConnection("Data Source=" + pstrJournalFile + ";Read Only=True"))
                using (SQLiteCommand lobjCommand = new SQLiteCommand("SELECT md5 FROM metadata WHERE path = @path", lobjConnection))
                {
                    lobjCommand.Parameters.AddWithValue("@path", pstrRelativePath.Replace('\\', '/'));
                    lobjConnection.Open();
                    return Convert.ToString(lobjCommand.ExecuteScalar());
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DatabaseManager.GetETag " + ex.Message, LoggingLevel.Error);
                return string.Empty;
            }
        }
    }
}
