using System;
using System.Data;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Stores one notification-list reply on UC_NotificationFeedsList: the feed rows, the special
    /// dates and the unread counters. UpdateNotificationUI then builds the controls from them.
    /// </summary>
    public class NotificationHelper
    {
        private UC_NotificationFeedsList feedsList;

        public NotificationHelper(UC_NotificationFeedsList feedsList)
        {
            this.feedsList = feedsList;
        }

        /// <summary>
        /// A first page (no table yet) starts the table; a later page is appended, and only its
        /// rows count as new. A reply without "notifications" adds nothing.
        /// </summary>
        public void SetNotifications(DataSet ldsNotificationDataSet, bool pblnupdateUI)
        {
            DataTable notifications = ldsNotificationDataSet == null ? null : ldsNotificationDataSet.Tables["notifications"];
            if (notifications == null)
                return;
            lock (this)
            {
                if (feedsList.dtNotificationFeeds == null)
                {
                    feedsList.lintFinalRowCount = 0;
                    feedsList.dtNotificationFeeds = notifications.Copy();
                }
                else
                {
                    feedsList.lintFinalRowCount = feedsList.dtNotificationFeeds.Rows.Count;
                    feedsList.dtNotificationFeeds.Merge(notifications, false, MissingSchemaAction.Add);
                }
                feedsList.MyFeedsCount += notifications.Rows.Count;
                feedsList.CurrentPage++;
                if (notifications.Columns.Contains("updated_at") && notifications.Rows.Count > 0)
                {
                    DataRow[] oldest = notifications.Select("", "updated_at ASC");
                    feedsList.lastFeed_updated_at = oldest[0]["updated_at"].ToString();
                }
            }
            Helper.WriteToLogFile("NotificationHelper SetNotifications rows=" + notifications.Rows.Count + " updateUI=" + pblnupdateUI, LoggingLevel.Info);
        }

        /// <summary>
        /// Keeps the reply's special dates (id, type, image_url, notification_text, title) for
        /// the next UI pass; a reply without them clears the last ones.
        /// </summary>
        public void SetSpecialNotification(DataSet ldsNotificationDataSet)
        {
            DataTable specialDates = ldsNotificationDataSet == null ? null : ldsNotificationDataSet.Tables["special_dates"];
            feedsList.dtSpecialDates = specialDates == null ? null : specialDates.Copy();
        }

        public void SetAllFeedFilterUnreadCounterValues(DataSet dtNotificationFeedscount)
        {
            if (dtNotificationFeedscount != null && dtNotificationFeedscount.Tables["unread_counts"] != null)
                SetAllFeedFilterUnreadCounterValues(dtNotificationFeedscount.Tables["unread_counts"]);
        }

        /// <summary>
        /// Copies the counters present in the first row; absent ones keep their value.
        /// </summary>
        public void SetAllFeedFilterUnreadCounterValues(DataTable dtNotificationFeedscount)
        {
            if (dtNotificationFeedscount == null || dtNotificationFeedscount.Rows.Count == 0)
                return;
            DataRow counts = dtNotificationFeedscount.Rows[0];
            feedsList.UnreadNotificationcount = Count(counts, "notifications_count", feedsList.UnreadNotificationcount);
            feedsList.UnreadAllNotificationcount = Count(counts, "all_count", feedsList.UnreadAllNotificationcount);
            feedsList.UnreadPrimaryNotificationcount = Count(counts, "primary_count", feedsList.UnreadPrimaryNotificationcount);
            feedsList.UnreadSecondaryNotificationcount = Count(counts, "secondary_count", feedsList.UnreadSecondaryNotificationcount);
            feedsList.UnreadMentionsNotificationcount = Count(counts, "mentions_count", feedsList.UnreadMentionsNotificationcount);
            feedsList.UnreadDirectMessageNotificationcount = Count(counts, "direct_messages_count", feedsList.UnreadDirectMessageNotificationcount);
        }

        private static string Count(DataRow counts, string column, string current)
        {
            return counts.Table.Columns.Contains(column) ? Convert.ToString(counts[column]) : current;
        }
    }
}
