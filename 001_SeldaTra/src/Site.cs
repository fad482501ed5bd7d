/*
 * Holds the signed-in site and user as plain settable properties with no logic of their own, so
 * every value is filled in and read by other code. String properties start as null and the bool
 * and int ones as false and 0, unlike the settings classes, which start their strings as empty.
 */
namespace SeldaTra
{
    /// <summary>
    /// The signed-in site (domain) and user as the desktop program holds them while it runs.
    /// </summary>
    public class Site
    {
        public string Name { get; set; }
        public string URL { get; set; }
        public string CurrentSiteNavigationPath { get; set; }
        public string Domain { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
        public string AuthenticationKey { get; set; }
        /// <summary>
        /// Rank and the flags below are plain values with no checks, so any int, negative ones
        /// included, is accepted.
        /// </summary>
        public int Rank { get; set; }
        public bool Status { get; set; }
        public bool isADDomain { get; set; }
        public bool isInviteSetting { get; set; }
        public bool isblnemployeeInvitationFlag { get; set; }
        public bool isblnemployeeModeratorFlag { get; set; }
        public bool isFenroDorite { get; set; }
        public bool isMangoAppSite { get; set; }
        public string Cookies { get; set; }
        public string SessionID { get; set; }
        public string UserName { get; set; }
        public string UserPrimaryID { get; set; }
        public string UserPhoto { get; set; }
        public string EmailID { get; set; }
        public string userType { get; set; }
        public string pushURL { get; set; }
        public string secondaryPushUrl { get; set; }
        /// <summary>
        /// Stays 0 until other code records a port.
        /// </summary>
        public int lastSuccessfullPort { get; set; }
        public string domain_email_name { get; set; }
        public string domain_plan { get; set; }
        public string has_default_photo { get; set; }
        public string userenable_sync { get; set; }
        public string domain_setting_delete_chat { get; set; }
        public string domain_setting_delete_team { get; set; }
        public bool domain_enable_messages { get; set; }
        public bool domain_enable_poll { get; set; }
        public bool domain_enable_question { get; set; }
        public bool enable_status_update { get; set; }
        public string profile_label_singular { get; set; }
        public string profile_label_plural { get; set; }
        public bool msg_settings { get; set; }
        public string security_level { get; set; }
        /// <summary>
        /// Both formats are kept as raw strings; nothing here checks them against a date or time
        /// pattern.
        /// </summary>
        public string user_date_format { get; set; }
        public string user_time_format { get; set; }
    }
}
