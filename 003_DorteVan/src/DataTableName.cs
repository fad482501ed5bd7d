namespace DorteVan
{
    /// <summary>
    /// Table names of the login reply as GetDataSetFromJSON builds them.
    /// </summary>
    public static class DataTableName
    {
        public const string CONFIGURATIONS = "configurations";
        public const string MS_ERRORS = "ms_errors";
        public const string ERROR = "error";
        public const string ACCESS = "access";

        /// <summary>
        /// Columns of the login reply's user table.
        /// </summary>
        public static class USERDetails
        {
            public const string IS_FIRST_LOGIN = "is_first_login";
            public const string USER_ALREADY_LOGGED_IN = "user_already_logged_in";
            public const string ENABLE_SYNC = "enable_sync";
            public const string HAS_PREMIUM_ACCOUNT = "has_premium_account";
            public const string HAS_DEFAULT_PHOTO = "has_default_photo";
            public const string IMAGE_URL = "image_url";
            public const string PUSH_SECONDARY_URL = "push_secondary_url";
        }
    }

    /// <summary>
    /// Field names of the login request and of the domain configuration.
    /// </summary>
    public static class MangoAppsJSONFields
    {
        public static class DomainFields
        {
            public const string MIN_PASSWORD_LENGTH = "min_password_length";
            public const string PASSWORD_COMPLEXITY = "password_complexity";
            public const string MSG_SETTINGS = "msg_settings";
            public const string DomainPlan = "domain_plan";
            public const string TwoFactorAuth = "two_factor_auth";
            public const string AuthStillValid = "auth_still_valid";
            public const string AuthUrl = "auth_url";
        }

        public static class LoginFields
        {
            public const string LOGIN_METHOD_NORMALLOGIN = "NormalLogin";
        }
    }

    /// <summary>
    /// Paths of the server API, appended to the domain URL.
    /// </summary>
    public static class ServiceAPIs
    {
        public static class LoginAPI
        {
            public const string URL = "/api/login.json";
        }
    }
}
