using System;
using System.Data;
using SeldaTra;

namespace DorteVan.HelperClasses
{
    /// <summary>
    /// Contact card data for a user, read from the colleague list's master table. Empty values
    /// (or null) when the user is not in it, so callers fetch the profile from the server.
    /// </summary>
    public static class ContactCardHelper
    {
        private static DataRow GetColleagueRow(string userId, MainFrame mainFrame)
        {
            try
            {
                if (mainFrame != null && mainFrame.chatColleaguesListControl != null && mainFrame.chatColleaguesListControl.chatColleagueMasterList != null)
                {
                    DataRow[] rows = mainFrame.chatColleaguesListControl.chatColleagueMasterList.Select("chatColleagueID='" + userId + "' and chatconversation_type='chat'");
                    if (rows.Length > 0)
                        return rows[0];
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ContactCardHelper GetColleagueRow = " + ex.Message, LoggingLevel.Error, null, true);
            }
            return null;
        }

        private static string GetValue(string userId, MainFrame mainFrame, string column)
        {
            DataRow row = GetColleagueRow(userId, mainFrame);
            return row != null && row.Table.Columns.Contains(column) ? Convert.ToString(row[column]) : string.Empty;
        }

        /// <summary>The custom status text, which falls back to the presence text.</summary>
        public static string GetPresenceStatus(string userId, MainFrame mainFrame)
        {
            return GetValue(userId, mainFrame, "customStatusText");
        }

        public static bool GetFollow(string userId, MainFrame mainFrame)
        {
            string followed = GetValue(userId, mainFrame, "followed").ToLower();
            return followed == "1" || followed == "true";
        }

        /// <summary>The image path of the user's presence.</summary>
        public static string GetCustomStatus(string userId, MainFrame mainFrame)
        {
            return GetValue(userId, mainFrame, "chatPresenceImage");
        }

        /// <summary>The row holding current_level and current_level_img.</summary>
        public static DataRow GetLevelAndBadge(string userId, MainFrame mainFrame)
        {
            return GetColleagueRow(userId, mainFrame);
        }
    }
}
