namespace SeldaTra
{
    /// <summary>
    /// Stand-in for the analytics service: it takes the events, screens and errors the program
    /// reports and sends or keeps none of them.
    /// </summary>
    public static class GoogleAnalyticsLogger
    {
        public static void LogEvent(string pstrCategory, string pstrAction, string pstrLabel = null, int? pintValue = null, bool pblnNonInteraction = false)
        {
        }

        public static void LogScreen(string pstrScreenName)
        {
        }

        public static void LogException(string pstrDescription, bool pblnIsFatal)
        {
        }

        public static void SetCustomDimension(int pintIndex, string pstrValue)
        {
        }
    }
}
