/*
 * Decodes a reminder payload from a synced DataSet and turns it into a Reminder object kept in a
 * shared list. ShowReminder base64-decodes, unescapes and parses the body as JSON, then routes it
 * by actual_source to one of two Reminder constructors. Each Reminder gets this helper and the
 * list itself, and list indexes are passed to reminders as their positions. Each method logs its
 * exceptions instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using FenroDorCommons;
using SeldaTra;

namespace DorteVan
{
    public class ReminderHelper
    {

        public MainFrame mainFrame = null;
        /// <summary>
        /// Shared with every Reminder created here; an entry's index is what ResetPosition passes
        /// to RetPostion.
        /// </summary>
        public List<Reminder> list = new List<Reminder>();
        public ReminderHelper(MainFrame mainFrame)
        {
            this.mainFrame = mainFrame;
        }

        internal void ShowReminder(DataSet ds)
        {
            try
            {
                // Only row 0 of the "reminder" table is read, and an empty body is skipped without
                // logging.
                string reminder_body = ds.Tables["reminder"].Rows[0]["body"].ToString();
                if (reminder_body != string.Empty)
                {
                    // The body is base64 of UTF-8 text, so it is decoded before being
                    // URL-unescaped and passed through GetSpecialCharactersFromString for JSON
                    // parsing.
                    reminder_body = Encoding.UTF8.GetString(Convert.FromBase64String(reminder_body));
                    reminder_body = Helper.GetSpecialCharactersFromString(Uri.UnescapeDataString(Convert.ToString(reminder_body)));
                    DataTable reminder = FenroDorJsonConnector.GetDataFromJSON(reminder_body, "reminder");
                    // A payload without an actual_source column is dropped silently.
                    if (reminder.Columns.Contains("actual_source"))
                    {
                        string actual_source = reminder.Rows[0]["actual_source"].ToString();
                        // ToUpper makes the check case-insensitive, so "global" or "Global" also
                        // take the self-reminder path.
                        if (actual_source.ToUpper() == "GLOBAL")
                        {
                            ShowSelfReminder(reminder);
                        }
                        else
                        {
                            Show_Event_Feed_Task_Reminder(reminder);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // A missing table or row and invalid base64 all end up here.
                Helper.WriteToLogFile("FenroDorSyncHandler.Reminder():- " + ex.Message.ToString(), LoggingLevel.Standard);
            }
        }

        /// <summary>
        /// Builds the fuller reminder with source text and link, and also passes the whole parsed
        /// table to the constructor.
        /// </summary>
        private void Show_Event_Feed_Task_Reminder(DataTable reminder)
        {
            try
            {
                string actual_source = reminder.Rows[0]["actual_source"].ToString();
                string source_text = reminder.Rows[0]["source_text"].ToString();
                string short_note = reminder.Rows[0]["short_note"].ToString();
                string color = reminder.Rows[0]["color"].ToString();
                string link = reminder.Rows[0]["link"].ToString();
                string reminderid = reminder.Rows[0]["reminder_id"].ToString();
                Reminder objReminder = new Reminder(this, list, source_text, short_note, color, link, actual_source, reminderid, reminder);
                list.Add(objReminder);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.Show_Event_Feed_Task_Reminder():- " + ex.Message.ToString(), LoggingLevel.Standard);
            }
        }

        /// <summary>
        /// Self reminders carry only the note, color and id.
        /// </summary>
        private void ShowSelfReminder(DataTable reminder)
        {
            try
            {
                string short_note = reminder.Rows[0]["short_note"].ToString();
                string color = reminder.Rows[0]["color"].ToString();
                string reminderid = reminder.Rows[0]["reminder_id"].ToString();
                Reminder objReminder = new Reminder(this, list, short_note, color, reminderid);
                list.Add(objReminder);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.ShowSelfReminder():- " + ex.Message.ToString(), LoggingLevel.Standard);
            }
        }


        internal void ResetPosition(int Position)
        {
            try
            {
                // RemoveAt shifts later entries down one, so the loop gives each of them its new
                // index; removing index 1 from four entries sends the former entries 2 and 3
                // indexes 1 and 2. An out-of-range Position throws and is logged.
                list.RemoveAt(Position);
                for (int i = Position; i < list.Count; i++)
                {
                    Reminder objReminder = list[i];
                    objReminder.RetPostion(objReminder, i);
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("FenroDorSyncHandler.ResetPosition():- " + ex.Message.ToString(), LoggingLevel.Standard);

            }

        }

        internal void CloseAllReminder()
        {
            try
            {
                if (list != null && list.Count > 0)
                {
                    // list.Count is re-read on every pass rather than cached.
                    for (int i = 0; i < list.Count; i++)
                    {
                        Reminder objReminder = list[i];
                        objReminder.ClosingWindow(0);

                    }

                }
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("FenroDorSyncHandler.CloseAllReminder():- " + ex.Message.ToString(), LoggingLevel.Standard);

            }

        }

        internal void SendDismissReuest(string id, string source, string source_id)
        {
            try
            {
                // The dismiss request runs on its own thread so the caller does not wait for it;
                // the catch below covers only creating and starting that thread, not the request
                // itself.
                Thread newThread = new Thread(new ThreadStart(() =>
               {
                   FenroDorJsonConnector objConnector = new FenroDorJsonConnector(Constants.CURRENT_URL);
                   objConnector.SetReminderDismiss(id, source, source_id);
               }));
                newThread.SetApartmentState(ApartmentState.STA);
                newThread.Start();
            }
            catch (Exception ex)
            {

                Helper.WriteToLogFile("FenroDorSyncHandler.SendDismissReuest():- " + ex.Message.ToString(), LoggingLevel.Standard);

            }

        }
    }
}
