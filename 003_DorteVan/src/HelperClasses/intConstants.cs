/*
 * Named integer codes, kept as constants so callers test error values against one definition.
 * Being const, each value is copied into the code that uses it, so a change takes effect only
 * where that code is rebuilt.
 */
namespace DorteVan.HelperClasses
{
    /// <summary>
    /// HTTP and server error codes the sync engine passes on in HttpErrorCode.
    /// </summary>
    public static class intConstants
    {
        public const int intHttp_Return_Code_BadRequest = 400;
        public const int intHttp_Return_Code_ForbiddenError = 403;
        /// <summary>
        /// 404 is the standard HTTP Not Found status, though it is named in the CSYNC style of the
        /// codes below.
        /// </summary>
        public const int intCSYNC_STATUS_ERROR_404 = 404;
        public const int intHttp_Return_Code_Conflict = 409;
        /// <summary>
        /// From here on every value is above 599, outside the range of HTTP status codes.
        /// </summary>
        public const int intCSYNC_STATUS_ERROR_1051 = 1051;
        public const int intCSYNC_STATUS_ERROR_1063 = 1063;
        public const int intCSYNC_STATUS_ERROR_4001 = 4001;
        public const int intCSYNC_STATUS_ERROR_4002 = 4002;
        public const int intCSYNC_STATUS_ERROR_4034 = 4034;
        public const int intCSYNC_STATUS_ERROR_4035 = 4035;
        public const int intCSYNC_STATUS_ERROR_4036 = 4036;
        public const int intCSYNC_STATUS_ERROR_4037 = 4037;
        public const int intCSYNC_STATUS_ERROR_4038 = 4038;
        public const int intCSYNC_STATUS_ERROR_4039 = 4039;
        public const int intCSYNC_STATUS_ERROR_4093 = 4093;
        public const int intCSYNC_STATUS_ERROR_40020 = 40020;
        public const int intCSYNC_STATUS_ERROR_40113 = 40113;
        public const int intCSYNC_STATUS_ERROR_40310 = 40310;
        public const int intCSYNC_STATUS_ERROR_40321 = 40321;
        public const int intCSYNC_STATUS_ERROR_40322 = 40322;
        public const int intCSYNC_STATUS_ERROR_40323 = 40323;
        public const int intCSYNC_STATUS_ERROR_40911 = 40911;
    }
}
