/*
 * Gathers static helpers for the desktop program and the add-in: a lock-guarded daily log under
 * the download location, paths of config files and folders inside one application-data folder, and
 * formatting of text, times, sizes, MIME types and icons. Every config path goes through
 * GetConfigFile, which builds on GetFenroDorDataPath and can delete the file first, so passing
 * true resets that store; subfolders come from GetDataFolder the same way. Most failing operations
 * log through WriteToLogFile and return a neutral value (false, 0 or empty) instead of throwing.
 * The four-argument StartProcess and DirectoryCopy let exceptions reach the caller. The rest wraps
 * the shell, registry, task scheduler, WMI and WPF controls, the last laying out message text with
 * clickable links and sizing the box to fit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security;

namespace SeldaTra
{
    /// <summary>
    /// Logging, the paths of the config files and the settings keys shared by the parts.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Serializes log writes from all threads of this process, so appends from concurrent
        /// callers don't fail on a file another thread holds open.
        /// </summary>
        private static readonly object LOGLOCK = new object();

        /// <summary>
        /// Appends the line to the day's log under the download location's LOGS folder; a crash
        /// line also goes to crash.log. A log that can't be written is skipped.
        /// </summary>
        public static void WriteToLogFile(string message, LoggingLevel level = LoggingLevel.Errors, object source = null, bool isProduction = false, bool writeCrashLog = false, bool useLogFileCache = false, bool lineNumberregex = true)
        {
            // Any failure, such as a locked or read-only log folder, is swallowed by the empty
            // catch, so logging never throws into its caller.
            try
            {
                // Logs live in a LOGS subfolder of the download location; DeleteDownloadFolder
                // spares a folder of that name and createLogFolderAsZIP zips this one.
                string folder = Path.Combine(Constants.STR_DEFAULT_DOWNLOAD_LOCATION, "LOGS");
                // Each line carries a millisecond timestamp and the level name in brackets, e.g.
                // "[Errors] message", and ends with the platform newline so each append stays one
                // line.
                string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message + Environment.NewLine;
                lock (LOGLOCK)
                {
                    Directory.CreateDirectory(folder);
                    // The file name carries the year, month and day digits, so each calendar day
                    // starts a new file.
                    File.AppendAllText(Path.Combine(folder, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), line);
                    // A crash line is written twice: into the day's log and, with the same text,
                    // into crash.log, whose name doesn't change by day.
                    if (writeCrashLog)
                        File.AppendAllText(Path.Combine(folder, "crash.log"), line);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lets callers pass the crash flag as the second argument; it forwards to the main
        /// overload, whose remaining parameters keep their defaults.
        /// </summary>
        public static void WriteToLogFile(string message, bool writeCrashLog, LoggingLevel level = LoggingLevel.Errors, object source = null, bool isProduction = false)
        {
            WriteToLogFile(message, level, source, isProduction, writeCrashLog);
        }

        /// <summary>
        /// The program's folder in the user's application data, created when missing.
        /// </summary>
        public static string GetFenroDorDataPath()
        {
            // The folder sits in the current user's roaming application data; CreateDirectory does
            // nothing when it already exists, so callers can rely on the folder existing after any
            // call.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Office Chat");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The path of a config file in the data folder; pblnDelete removes the file first.
        /// </summary>
        private static string GetConfigFile(string pstrName, bool pblnDelete)
        {
            // Names are joined directly under the data folder, which this call also creates when
            // missing.
            string path = Path.Combine(GetFenroDorDataPath(), pstrName);
            // Deleting before returning lets a caller reset a store with one call, as the
            // sync-data clear method does; a missing file is not an error.
            if (pblnDelete && File.Exists(path))
                File.Delete(path);
            return path;
        }

        public static string GetDocumentPublishingConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("DocumentPublishing.config", pblnDelete);
        }

        public static string GetOutlookDocumentConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("OutlookDocument.config", pblnDelete);
        }

        public static string GetDraftsConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("Drafts.config", pblnDelete);
        }

        public static string GetRecentListConfigFile(string pstrFileType, bool pblnDelete = false)
        {
            // The type is a prefix of the file name, e.g. "Report" gives ReportRecentList.config,
            // so each type keeps its own list.
            return GetConfigFile(pstrFileType + "RecentList.config", pblnDelete);
        }

        /// <summary>
        /// Key and IV of the older TripleDES settings format.
        /// </summary>
        public static byte[] GetCryptoKey()
        {
            // A new array is built on each call, here and in GetCryptoIV, so a caller that changes
            // or clears the returned bytes doesn't affect the next caller.
            return new byte[] { 21, 93, 7, 140, 66, 201, 18, 47, 250, 9, 133, 74, 190, 12, 58, 229, 101, 36, 177, 84, 3, 162, 119, 45 };
        }

        public static byte[] GetCryptoIV()
        {
            return new byte[] { 88, 14, 203, 61, 149, 27, 240, 5 };
        }

        public static SecureString convertToSecureString(string pstrText)
        {
            SecureString secure = new SecureString();
            // Characters are appended one by one; a null text throws at the foreach.
            foreach (char c in pstrText)
                secure.AppendChar(c);
            // Made read-only so no later holder can append to or change the secret.
            secure.MakeReadOnly();
            return secure;
        }
            #region Members the desktop program calls

        /// <summary>Placeholder colours, indexed by getSumOfDigits (0-9).</summary>
        public static string[] ProfilePlaceHolderGridColor = { "#FF5C6BC0", "#FF26A69A", "#FFEF6C00", "#FF8E24AA", "#FF43A047", "#FFD81B60", "#FF1E88E5", "#FF6D4C41", "#FF00ACC1", "#FF7CB342" };

        /// <summary>
        /// These three names return the same data folder, so code using any of them shares one
        /// location.
        /// </summary>
        public static string GetBelveTecApplicationDataPath() { return GetFenroDorDataPath(); }
        public static string GetRalvoLiasDataPath() { return GetFenroDorDataPath(); }
        public static string GetMangoAppsDataPath() { return GetFenroDorDataPath(); }
        /// <summary>
        /// Temp and upgrade are subfolders of the data folder, created on demand and returned as
        /// full paths.
        /// </summary>
        public static string GetTempPath() { return GetDataFolder("Temp"); }
        public static string GetUpgradePath() { return GetDataFolder("upgrade"); }

        /// <summary>A folder under the data folder, created when missing.</summary>
        private static string GetDataFolder(params string[] parrNames)
        {
            // Path.Combine over the params array nests the names in order, e.g. ("OfficePlugin",
            // site, id) gives OfficePlugin\site\id under the data folder; CreateDirectory builds
            // each missing level and FullName gives the absolute path.
            return Directory.CreateDirectory(Path.Combine(GetFenroDorDataPath(), Path.Combine(parrNames))).FullName;
        }

        public static string GetAccountPublishingConfigFile(bool pblnDelete = false) { return GetConfigFile("AccountPublishing.config", pblnDelete); }
        public static string GetChatHistoryConfigFile(bool pblnDelete = false) { return GetConfigFile("ChatHistory.config", pblnDelete); }
        public static string GetConversationChatUniqueConfigFile(bool pblnDelete = false) { return GetConfigFile("ConversationChatUnique.config", pblnDelete); }
        public static string GetDictionaryChatShareImageConfigFile(bool pblnDelete = false) { return GetConfigFile("ChatShareImageDictionary.config", pblnDelete); }
        public static string GetSitesDictionaryImageConfigFile(bool pblnDelete = false) { return GetConfigFile("SitesImageDictionary.config", pblnDelete); }
        public static string GetSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("SitesDictionary.config", pblnDelete); }
        public static string GetWordSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("WordSitesDictionary.config", pblnDelete); }
        public static string GetExcelSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("ExcelSitesDictionary.config", pblnDelete); }
        public static string GetPowerPointSitesDictionaryConfigFile(bool pblnDelete = false) { return GetConfigFile("PowerPointSitesDictionary.config", pblnDelete); }
        public static string GetSitesConfigFile(bool pblnDelete = false) { return GetConfigFile("Sites.config", pblnDelete); }
        public static string GetOutlookTreeViewCacheFile(bool pblnDelete = false) { return GetConfigFile("OutlookTreeViewCache.config", pblnDelete); }
        public static string GetSpeicalEventDateFile(bool pblnDelete = false) { return GetConfigFile("SpecialEventDate.config", pblnDelete); }
        public static string GetFenroDorCustomStatusList(bool pblnDelete = false) { return GetConfigFile("FenroDorCustomStatusList.config", pblnDelete); }
        public static string GetMangoAppsCustomStatusList(bool pblnDelete = false) { return GetConfigFile("MangoAppsCustomStatusList.config", pblnDelete); }
        public static string GetFenroDorSyncFolderListFile(bool pblnDelete = false) { return GetConfigFile("FenroDorSyncFolderDictionary.xml", pblnDelete); }
        public static string GetFenroDorSyncFolderIDListFile(bool pblnDelete = false) { return GetConfigFile("FenroDorSyncFolderIDDictionary.xml", pblnDelete); }
        public static string GetFenroDorParentFolderIDListFile(bool pblnDelete = false) { return GetConfigFile("FenroDorParentFolderIDDictionary.xml", pblnDelete); }
        public static string GetFenroDorIconFolderListFile(bool pblnDelete = false) { return GetConfigFile("FenroDorIconFolderDictionary.xml", pblnDelete); }
        public static string GetMangoSyncSummaryPath(bool pblnDelete = false) { return GetConfigFile("SyncSummary.xml", pblnDelete); }

        /// <summary>Colour from a "#AARRGGBB" (or named) string.</summary>
        public static System.Windows.Media.Color returnBrushColor(string pstrColor)
        {
            // ColorConverter accepts "#AARRGGBB", "#RRGGBB" or a named colour; text it doesn't
            // recognise throws, which AddedURLS catches and logs.
            return (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(pstrColor);
        }

        public static System.Windows.Media.Imaging.BitmapImage GetBitmapImage(string pstrPath, UriKind pobjKind = UriKind.RelativeOrAbsolute)
        {
            return GetBitmapImageUsingUri(new Uri(pstrPath, pobjKind));
        }

        /// <summary>Loads the image at once, so a local file is not kept open.</summary>
        public static System.Windows.Media.Imaging.BitmapImage GetBitmapImageUsingUri(Uri pobjUri)
        {
            var image = new System.Windows.Media.Imaging.BitmapImage();
            // Properties must be set between BeginInit and EndInit; with OnLoad the image is
            // decoded during EndInit and the source file is released, so it can be replaced or
            // deleted afterwards.
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.UriSource = pobjUri;
            image.EndInit();
            return image;
        }

        /// <summary>Repeated digit sum (0-9) of the digits in the value; picks a placeholder colour.</summary>
        public static int getSumOfDigits(string pstrValue)
        {
            // Only digit characters count, so "-12" or "id 7a5" use just their digits; null or
            // text without digits gives 0.
            int sum = 0;
            foreach (char c in pstrValue ?? string.Empty)
                if (char.IsDigit(c))
                    sum += c - '0';
            // Recursion repeats the sum until one digit is left: "987" sums to 24, then 2+4 gives
            // 6, so the result stays within ProfilePlaceHolderGridColor's ten entries.
            return sum > 9 ? getSumOfDigits(sum.ToString()) : sum;
        }

        public static int getSumOfDigits(long plngValue)
        {
            // The string overload skips a minus sign, so -42 and 42 both give 6.
            return getSumOfDigits(plngValue.ToString());
        }

        /// <summary>Initials for a profile placeholder: first and last word of a person, first letter of a group.</summary>
        public static string GetUserNameForPlaceHolder(string pstrName, string pstrType)
        {
            // Empty entries are dropped, so leading, trailing and doubled spaces don't produce
            // empty words; only spaces separate words, so a tab stays inside one.
            string[] words = (pstrName ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return string.Empty;
            string initials = words[0].Substring(0, 1);
            // Only the type "chat" adds the last word's initial: "red blue green" gives "RG" for a
            // chat and "R" for any other type; a one-word name gives one letter either way.
            if (pstrType == "chat" && words.Length > 1)
                initials += words[words.Length - 1].Substring(0, 1);
            return initials.ToUpper();
        }

        /// <summary>Text from the server (HTML entities) to display text.</summary>
        public static string GetSpecialCharactersFromString(string pstrText)
        {
            // Decodes HTML entities, e.g. "a &lt; b" becomes "a < b"; null gives an empty string.
            return System.Net.WebUtility.HtmlDecode(pstrText ?? string.Empty);
        }

        /// <summary>Display text to text safe inside the XML and HTML sent to the server.</summary>
        public static string SetSpecialCharactersFromString(string pstrText)
        {
            // SecurityElement.Escape replaces &, <, >, " and ' with their XML entities, e.g. "a<b"
            // becomes "a&lt;b"; null gives an empty string.
            return System.Security.SecurityElement.Escape(pstrText ?? string.Empty);
        }

        /// <summary>Escapes each segment of a "/"-separated path for a WebDAV URL.</summary>
        public static string GetEncodedSpecialCharactersString(string pstrPath)
        {
            // Splitting on "/" and escaping each piece keeps the separators: "My Docs/a b.txt"
            // becomes "My%20Docs/a%20b.txt".
            return string.Join("/", Array.ConvertAll((pstrPath ?? string.Empty).Split('/'), Uri.EscapeDataString));
        }

        public static string UrlEncode(string pstrText)
        {
            return Uri.EscapeDataString(pstrText ?? string.Empty);
        }

        /// <summary>Path as the sync engine's config file writes it: "/" separators, spaces and quotes escaped.</summary>
        public static string UrlEncodeOpenSyncCFGTargetandLocalPath(string pstrPath)
        {
            // "%" is replaced first so the "%" of later escapes isn't escaped again: "50% off.doc"
            // becomes "50%25%20off.doc"; backslashes turn into "/".
            return (pstrPath ?? string.Empty).Replace("\\", "/").Replace("%", "%25").Replace(" ", "%20").Replace("\"", "%22");
        }

        public static string GetRelativePath(string pstrPath)
        {
            // Backslashes become "/" and leading slashes go before EscapeUriString, so "\Team
            // Files\a.txt" becomes "Team%20Files/a.txt".
            return Uri.EscapeUriString((pstrPath ?? string.Empty).Replace("\\", "/").TrimStart('/'));
        }

        /// <summary>Local time of a Unix time in seconds.</summary>
        public static DateTime GetDateTime(long plngUnixSeconds)
        {
            // Seconds are added to the Unix epoch in UTC and only then converted, so the result
            // follows the machine's time zone rules for that instant.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(plngUnixSeconds).ToLocalTime();
        }

        /// <summary>"just now", "5 min ago", "3 hours ago" or the date of a Unix time (seconds or milliseconds) given as text.</summary>
        public static string formatMessegeTime(string pstrUnixTime)
        {
            long value;
            // Unparsable, zero or negative input falls back to "just now" rather than failing.
            if (!long.TryParse(pstrUnixTime, out value) || value <= 0)
                return "just now";
            // Values above 100000000000 are taken as milliseconds and cut to seconds; as seconds,
            // such a value would lie thousands of years after 1970.
            if (value > 100000000000)
                value /= 1000;
            // A time in the future gives a negative span, which the first test turns into "just
            // now".
            TimeSpan span = DateTime.Now - GetDateTime(value);
            if (span.TotalMinutes < 1)
                return "just now";
            if (span.TotalHours < 1)
                return (int)span.TotalMinutes + " min ago";
            // Whole units are truncated, so 90 minutes gives "1 hour ago" and 23 hours 59 minutes
            // gives "23 hours ago"; from one day on the date is shown instead.
            if (span.TotalDays < 1)
                return (int)span.TotalHours + ((int)span.TotalHours == 1 ? " hour ago" : " hours ago");
            // Older times show the month abbreviation, two-digit day and year, with month names
            // from the current culture.
            return GetDateTime(value).ToString("MMM dd, yyyy");
        }

        /// <summary>Size as "12.3 KB" and the like.</summary>
        public static string GetFileSize(double pdblBytes)
        {
            string[] units = { "Bytes", "KB", "MB", "GB", "TB" };
            int unit = 0;
            // Divides by 1024 until below 1024 or at TB, the last unit: 1536 gives 1.5 KB, while
            // 2048 TB stays "2048 TB".
            while (pdblBytes >= 1024 && unit < units.Length - 1)
            {
                pdblBytes /= 1024;
                unit++;
            }
            // Bytes round to whole numbers and larger units to two places, so 500 gives "500
            // Bytes" and 1300 gives "1.27 KB"; the decimal separator follows the current culture.
            return Math.Round(pdblBytes, unit == 0 ? 0 : 2) + " " + units[unit];
        }

        public static double GetFileSizeInGB(long plngBytes)
        {
            // Divides by 1024³ in floating point and rounds to two places, e.g. 1610612736 bytes
            // give 1.5.
            return Math.Round(plngBytes / (1024.0 * 1024 * 1024), 2);
        }

        /// <summary>Seconds left from {total, done} and the start time, at the rate so far.</summary>
        public static double CalculateTotalFileDownloadTime(double[] pdblProgress, DateTime pdtStart)
        {
            double elapsed = (DateTime.Now - pdtStart).TotalSeconds;
            // With nothing done yet, or no time passed, there is no rate and 0 is returned; the
            // array must hold at least two items, total then done.
            if (pdblProgress[1] <= 0 || elapsed <= 0)
                return 0;
            // Remaining work times the seconds spent per unit so far: total 100, done 25 after 10
            // s gives 75 × 10 / 25 = 30 s.
            return (pdblProgress[0] - pdblProgress[1]) * elapsed / pdblProgress[1];
        }

        public static string GetTotalTimeleftString(double pdblSeconds)
        {
            // Negative estimates are clamped to zero, giving "0 sec left".
            TimeSpan span = TimeSpan.FromSeconds(Math.Max(0, pdblSeconds));
            // From one hour up, whole hours and the minute part show, e.g. 3725 s gives "1 hr 2
            // min left"; below that 90 s gives "1 min 30 sec left".
            if (span.TotalHours >= 1)
                return string.Format("{0} hr {1} min left", (int)span.TotalHours, span.Minutes);
            if (span.TotalMinutes >= 1)
                return string.Format("{0} min {1} sec left", span.Minutes, span.Seconds);
            return string.Format("{0} sec left", span.Seconds);
        }

        /// <summary>MIME type of a file extension (with or without the dot).</summary>
        public static string GetContentType(string pstrExtension)
        {
            // Leading dots are trimmed and case is lowered, so ".PNG" and "png" both give
            // "image/png"; null or an unknown extension gives application/octet-stream.
            string ext = (pstrExtension ?? string.Empty).TrimStart('.').ToLower();
            switch (ext)
            {
                case "png": case "gif": case "bmp": return "image/" + ext;
                case "jpg": case "jpeg": return "image/jpeg";
                case "mp4": case "webm": return "video/" + ext;
                case "mov": return "video/quicktime";
                case "avi": return "video/x-msvideo";
                case "wmv": return "video/x-ms-wmv";
                case "mp3": return "audio/mpeg";
                case "wav": return "audio/wav";
                case "pdf": return "application/pdf";
                case "txt": return "text/plain";
                case "zip": return "application/zip";
                case "doc": return "application/msword";
                case "docx": return "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                case "xls": return "application/vnd.ms-excel";
                case "xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case "ppt": return "application/vnd.ms-powerpoint";
                case "pptx": return "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                default: return "application/octet-stream";
            }
        }

        public static bool GetOfficeSupportExtention(string pstrExtension)
        {
            // The macro-enabled variants count as supported too; leading dots and case don't
            // matter.
            switch ((pstrExtension ?? string.Empty).TrimStart('.').ToLower())
            {
                case "doc": case "docx": case "docm": case "xls": case "xlsx": case "xlsm": case "ppt": case "pptx": case "pptm":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Icon file name (under Resources) for a file extension.</summary>
        public static string GetChatMediaFileIconFromExtension(string pstrExtension, bool pblnLarge)
        {
            return GetFileIconFromExtension_Downloadfiles(pstrExtension, pblnLarge);
        }

        public static string GetFileIconFromExtension_Downloadfiles(string pstrExtension, bool pblnLarge)
        {
            // The text isn't trimmed of a dot here, so the word, excel, powerpoint, pdf and zip
            // tests match only an extension given without its dot; the media tests go through
            // GetContentType, which trims it.
            string ext = (pstrExtension ?? string.Empty).ToLower();
            string name;
            // Prefix tests take in the x and m variants, e.g. "xlsm" gives excel.
            if (ext.StartsWith("doc")) name = "word";
            else if (ext.StartsWith("xls")) name = "excel";
            else if (ext.StartsWith("ppt")) name = "powerpoint";
            else if (ext == "pdf") name = "pdf";
            else if (ext == "zip" || ext == "rar" || ext == "7z") name = "zip";
            else if (GetContentType(ext).StartsWith("image")) name = "image";
            else if (GetContentType(ext).StartsWith("video")) name = "video";
            else if (GetContentType(ext).StartsWith("audio")) name = "audio";
            else name = "file";
            // "mp4" with pblnLarge gives "video_large.png"; anything unmatched, null included,
            // gives "file.png" or "file_large.png".
            return name + (pblnLarge ? "_large" : string.Empty) + ".png";
        }

        public static bool IsEmailaddressValid(string pstrEmail)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(pstrEmail ?? string.Empty, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        /// <summary>Compares dotted versions; true when the first (none counts as lowest) is lower than the second.</summary>
        public static bool GetCompareVerionNumber(string pstrCurrent, string pstrOther)
        {
            Version current, other;
            // An unparsable or null second version never counts as newer, so false is returned.
            if (!Version.TryParse(pstrOther, out other))
                return false;
            // An unparsable or null first version counts as lowest; Version compares each part
            // numerically, so "1.2" is lower than "1.10".
            return !Version.TryParse(pstrCurrent, out current) || current < other;
        }

        /// <summary>Major file version of a program, 0 when it can't be read.</summary>
        public static int GetMajorVersion(string pstrPath)
        {
            try
            {
                // FileMajorPart is the first number of the file's version resource; a missing file
                // throws, which is logged and gives 0.
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(pstrPath).FileMajorPart;
            }
            catch (Exception ex)
            {
                WriteToLogFile("GetMajorVersion " + ex.Message, LoggingLevel.Errors);
                return 0;
            }
        }

        /// <summary>Path of an installed program from the registry's App Paths, empty when not installed.</summary>
        public static string GetComponentPath(string pstrExe)
        {
            try
            {
                // Looks under App Paths in the machine hive by executable name, e.g. "tool.exe";
                // the key's default value holds the program's path, and a missing key gives an
                // empty string.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + pstrExe))
                    return key == null ? string.Empty : Convert.ToString(key.GetValue(string.Empty));
            }
            catch (Exception ex)
            {
                WriteToLogFile("GetComponentPath " + ex.Message, LoggingLevel.Errors);
                return string.Empty;
            }
        }

        /// <summary>True when the file's CRC-32 (hex) equals the given one.</summary>
        public static bool CheckCRC(string pstrPath, string pstrCRC)
        {
            try
            {
                if (!File.Exists(pstrPath) || string.IsNullOrEmpty(pstrCRC))
                    return false;
                // Standard reflected CRC-32: start at all ones, fold each byte in bit by bit with
                // polynomial 0xEDB88320, and invert at the end; the whole file is read into memory
                // first.
                uint crc = 0xFFFFFFFF;
                foreach (byte b in File.ReadAllBytes(pstrPath))
                {
                    crc ^= b;
                    for (int k = 0; k < 8; k++)
                        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
                // The result is printed as eight upper-case hex digits with leading zeros; the
                // comparison ignores case and whitespace around the given value.
                return string.Equals((~crc).ToString("X8"), pstrCRC.Trim(), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                WriteToLogFile("CheckCRC " + ex.Message, LoggingLevel.Errors);
                return false;
            }
        }

        public static bool CheckConnection(string pstrURL)
        {
            try
            {
                var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(pstrURL);
                // HEAD asks only for headers and the 10-second timeout bounds the wait; the
                // request goes through the system proxy with the user's default credentials.
                request.Method = "HEAD";
                request.Timeout = 10000;
                request.Proxy = CreateProxyFromSettings();
                using (request.GetResponse())
                    return true;
            }
            catch (System.Net.WebException ex)
            {
                // A WebException carrying a response means the server answered, even with an error
                // status such as 404, so the address counts as reachable; failures without a
                // response, such as a timeout, give false.
                return ex.Response != null;
            }
            catch (Exception ex)
            {
                WriteToLogFile("CheckConnection " + ex.Message, LoggingLevel.Errors);
                return false;
            }
        }

        /// <summary>The system proxy with the user's credentials.</summary>
        public static System.Net.IWebProxy CreateProxyFromSettings()
        {
            // A new proxy object is built on each call, so setting its credentials here doesn't
            // touch proxies other callers hold.
            System.Net.IWebProxy proxy = System.Net.WebRequest.GetSystemWebProxy();
            proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
            return proxy;
        }

        public static void resetProxySetting()
        {
            // Replaces the process-wide default, so later WebRequest objects without their own
            // proxy use the system proxy with the user's credentials.
            System.Net.WebRequest.DefaultWebProxy = CreateProxyFromSettings();
        }

        /// <summary>Plans without the paid features are the free ones.</summary>
        public static bool CheckFeatureIsSupportedByDomainPlan(string pstrPlan, string pstrFeature)
        {
            // Any non-empty plan whose name lacks "free" in any case passes: "Business" gives
            // true, "Free Trial" false and null false.
            return !string.IsNullOrEmpty(pstrPlan) && pstrPlan.IndexOf("free", StringComparison.OrdinalIgnoreCase) < 0;
        }

        public static bool IsEnterpriseAccount(string pstrPlan)
        {
            // Case-insensitive substring test; null counts as empty and gives false.
            return (pstrPlan ?? string.Empty).IndexOf("enterprise", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static void LaunchURLInDefaultBrowser(string pstrURL)
        {
            // Works because StartProcess goes through the shell, which hands a URL to the
            // registered default browser.
            StartProcess(pstrURL);
        }

        public static void StartProcess(string pstrPath, string pstrArguments = "", bool pblnWaitForExit = false)
        {
            try
            {
                // Errors from the shell start are logged here instead of thrown, unlike the
                // four-argument overload, which lets them reach its caller.
                StartProcess(pstrPath, pstrArguments ?? string.Empty, pblnWaitForExit, false);
            }
            catch (Exception ex)
            {
                WriteToLogFile("StartProcess " + pstrPath + " " + ex.Message, LoggingLevel.Errors);
            }
        }

        public static void startProcessUsingExplorer(string pstrPath)
        {
            // The path is quoted so Explorer reads a path with spaces as one argument.
            StartProcess("explorer.exe", "\"" + pstrPath + "\"");
        }

        /// <summary>Starts the sync engine with the site and session it signs in with.</summary>
        public static void StartFenroDorSync(string pstrURL, string pstrSessionID, int pintLogLevel)
        {
            // Starts the engine only when no process of that name runs; the URL and session are
            // quoted as separate arguments and the log level follows unquoted.
            if (!IsFenroDorSyncRunning())
                StartProcess(Constants.STR_FENRODORSYNC_APPLICATION_PATH, string.Format("\"{0}\" \"{1}\" {2}", pstrURL, pstrSessionID, pintLogLevel));
        }

        public static bool IsFenroDorSyncRunning()
        {
            // Matching is by process name, the file name without its extension, so another program
            // with the same name also counts as running.
            return System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Constants.STR_FENRODORSYNC_APPLICATION_PATH)).Length > 0;
        }

        public static void launchFenroDorClientApplication()
        {
            StartProcess(Constants.STR_LAUNCH_APPLICATION_PATH);
        }

        /// <summary>Runs the program at sign-in of the user, or stops doing so.</summary>
        public static void Startup(bool pblnStart)
        {
            try
            {
                // The current user's Run key is opened writable; a value in it runs the program at
                // that user's sign-in.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                {
                    // Starting writes the quoted program path; stopping deletes the value only
                    // when present, since DeleteValue throws for a missing name.
                    if (pblnStart)
                        key.SetValue("Office Chat", "\"" + Constants.STR_LAUNCH_APPLICATION_PATH + "\"");
                    else if (key.GetValue("Office Chat") != null)
                        key.DeleteValue("Office Chat");
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Startup " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>True when the program runs from the user's own profile rather than Program Files.</summary>
        public static bool isPerUserInstallation()
        {
            // A plain prefix test on the base directory, case ignored; a program anywhere under
            // the user profile folder counts as per user.
            return AppDomain.CurrentDomain.BaseDirectory.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Schedules the program as a task at the user's next sign-in, which finishes an upgrade.</summary>
        public static void RegisterTaskForUpgrade(string pstrLaunchPath)
        {
            try
            {
                using (var service = new Microsoft.Win32.TaskScheduler.TaskService())
                    service.AddTask("Office Chat Upgrade", new Microsoft.Win32.TaskScheduler.LogonTrigger { UserId = Environment.UserDomainName + "\\" + Environment.UserName }, new Microsoft.Win32.TaskScheduler.ExecAction(pstrLaunchPath));
            }
            catch (Exception ex)
            {
                WriteToLogFile("RegisterTaskForUpgrade " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>Registers the program's URL protocol for the current user when the version changed.</summary>
        public static void CheckAllRegisteryHandlers(string pstrVersion)
        {
            try
            {
                // CreateSubKey opens or creates the key under the current user's classes, so no
                // machine-wide write is needed.
                using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Classes\officechat"))
                {
                    // The stored Version value marks the last registration; a match returns early
                    // and leaves the registry unchanged.
                    if (Convert.ToString(key.GetValue("Version")) == pstrVersion)
                        return;
                    key.SetValue(string.Empty, "URL:Office Chat");
                    key.SetValue("URL Protocol", string.Empty);
                    key.SetValue("Version", pstrVersion ?? string.Empty);
                    // The shell passes the launched URL as %1, quoted, to the program.
                    using (Microsoft.Win32.RegistryKey command = key.CreateSubKey(@"shell\open\command"))
                        command.SetValue(string.Empty, "\"" + Constants.STR_LAUNCH_APPLICATION_PATH + "\" \"%1\"");
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("CheckAllRegisteryHandlers " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>Copies files shipped beside the program into the data folder when missing there.</summary>
        public static void CheckCopyFiles()
        {
            try
            {
                // Each listed file is copied only when it exists beside the program and not yet in
                // the data folder, so an existing copy there is never overwritten.
                foreach (string name in new[] { "ignorefilelist.txt" })
                {
                    string source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                    string target = Path.Combine(GetFenroDorDataPath(), name);
                    if (File.Exists(source) && !File.Exists(target))
                        File.Copy(source, target);
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("CheckCopyFiles " + ex.Message, LoggingLevel.Errors);
            }
        }

        public static void createDefaultDownloadFolder()
        {
            Directory.CreateDirectory(Constants.STR_DEFAULT_DOWNLOAD_LOCATION);
        }

        /// <summary>Empties the download folder, keeping its logs.</summary>
        public static void DeleteDownloadFolder(string pstrPath)
        {
            try
            {
                // A missing folder is left alone; otherwise the top-level files go, then each
                // subfolder with its contents except one named LOGS in any case, so the logs
                // survive.
                if (!Directory.Exists(pstrPath))
                    return;
                foreach (string file in Directory.GetFiles(pstrPath))
                    File.Delete(file);
                foreach (string dir in Directory.GetDirectories(pstrPath))
                    if (!string.Equals(Path.GetFileName(dir), "LOGS", StringComparison.OrdinalIgnoreCase))
                        Directory.Delete(dir, true);
            }
            catch (Exception ex)
            {
                WriteToLogFile("DeleteDownloadFolder " + ex.Message, LoggingLevel.Errors);
            }
        }

        public static void DirectoryCopy(string pstrSource, string pstrTarget, bool pblnSubDirs)
        {
            Directory.CreateDirectory(pstrTarget);
            // Existing target files are overwritten; nothing is caught, so a locked file stops the
            // copy part way and the exception reaches the caller.
            foreach (string file in Directory.GetFiles(pstrSource))
                File.Copy(file, Path.Combine(pstrTarget, Path.GetFileName(file)), true);
            // Recursion passes true, so once subfolders are asked for, every level below is
            // copied.
            if (pblnSubDirs)
                foreach (string dir in Directory.GetDirectories(pstrSource))
                    DirectoryCopy(dir, Path.Combine(pstrTarget, Path.GetFileName(dir)), true);
        }

        public static void MoveToRecycleBin(string pstrPath)
        {
            try
            {
                // A folder is tested first and a path that is neither is left untouched;
                // OnlyErrorDialogs shows no progress but can show an error dialog.
                if (Directory.Exists(pstrPath))
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(pstrPath, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
                else if (File.Exists(pstrPath))
                    Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(pstrPath, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin);
            }
            catch (Exception ex)
            {
                WriteToLogFile("MoveToRecycleBin " + pstrPath + " " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>A folder can go when no file in it is open by another program.</summary>
        public static bool IsFolderDeleteable(string pstrPath)
        {
            try
            {
                // Each file is opened for read and write with no sharing, which fails while
                // another handle holds it; an empty folder gives true.
                foreach (string file in Directory.GetFiles(pstrPath, "*", SearchOption.AllDirectories))
                    using (File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                return true;
            }
            catch
            {
                // Any failure, including a missing folder or denied access, counts as not
                // deletable.
                return false;
            }
        }

        /// <summary>Closes the Explorer windows showing the folder (given with "/" separators).</summary>
        public static void closerExplorerWindows(string pstrFolder)
        {
            try
            {
                // The shell's COM object is created late-bound; when its type isn't registered the
                // method does nothing.
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                if (shellType == null)
                    return;
                dynamic shell = Activator.CreateInstance(shellType);
                foreach (dynamic window in shell.Windows())
                {
                    // LocationURL is a file URL with "/" separators and escapes, so it is
                    // unescaped before comparing, and the folder must be given with "/" separators
                    // too.
                    string location = Uri.UnescapeDataString(Convert.ToString(window.LocationURL));
                    // Any window whose location ends with the given text, case ignored, is closed.
                    if (location.EndsWith(pstrFolder, StringComparison.OrdinalIgnoreCase))
                        window.Quit();
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("closerExplorerWindows " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>A shortcut (.url) named pstrName in pstrFolder that opens pstrTarget with the icon.</summary>
        public static void CreateShortcut(string pstrName, string pstrFolder, string pstrTarget, string pstrIcon)
        {
            try
            {
                Directory.CreateDirectory(pstrFolder);
                File.WriteAllText(Path.Combine(pstrFolder, pstrName + ".url"), "[InternetShortcut]\r\nURL=file:///" + pstrTarget.Replace('\\', '/') + "\r\nIconIndex=0\r\nIconFile=" + pstrIcon + "\r\n");
            }
            catch (Exception ex)
            {
                WriteToLogFile("CreateShortcut " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>Removes the sync engine's configuration and caches.</summary>
        public static void MangoAppsSyncData_Clear()
        {
            try
            {
                // The engine's config folder goes with its contents, then each folder dictionary
                // file is deleted through its path getter, whose returned path is ignored.
                if (Directory.Exists(Constants.MANGOAPPSSYNC_CONFIG_FOLDER_PATH))
                    Directory.Delete(Constants.MANGOAPPSSYNC_CONFIG_FOLDER_PATH, true);
                GetFenroDorSyncFolderListFile(true);
                GetFenroDorSyncFolderIDListFile(true);
                GetFenroDorParentFolderIDListFile(true);
                GetFenroDorIconFolderListFile(true);
            }
            catch (Exception ex)
            {
                WriteToLogFile("MangoAppsSyncData_Clear " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>The cached picture of a user in the temp folder (its newest copy), empty when none.</summary>
        public static string GetImagePath_FromTemp(string pstrID)
        {
            string path = Path.Combine(GetTempPath(), pstrID + ".png");
            // Numbered copies are looked for only when the plain id.png exists.
            if (!File.Exists(path))
                return string.Empty;
            return GetMaxImagePathID(path);
        }

        /// <summary>Of "name.png", "name (1).png", "name (2).png"... the one with the highest number.</summary>
        public static string GetMaxImagePathID(string pstrPath)
        {
            string dir = Path.GetDirectoryName(pstrPath), name = Path.GetFileNameWithoutExtension(pstrPath), ext = Path.GetExtension(pstrPath);
            string result = pstrPath;
            // Counting stops at the first missing number: with "a.png", "a (1).png" and "a
            // (3).png" the result is "a (1).png"; with no numbered copy the given path returns.
            for (int i = 1; File.Exists(Path.Combine(dir, name + " (" + i + ")" + ext)); i++)
                result = Path.Combine(dir, name + " (" + i + ")" + ext);
            return result;
        }

        /// <summary>Zips the log folder with a note and returns the zip's path.</summary>
        public static string createLogFolderAsZIP(string pstrNote)
        {
            string folder = Path.Combine(Constants.STR_DEFAULT_DOWNLOAD_LOCATION, "LOGS");
            Directory.CreateDirectory(folder);
            // The note overwrites info.txt in LOGS each time and stays there, so it is packed into
            // this zip and later ones.
            File.WriteAllText(Path.Combine(folder, "info.txt"), pstrNote ?? string.Empty);
            // The zip goes to the temp folder, outside LOGS, so it doesn't pack itself; its name
            // carries the time to the second.
            string zip = Path.Combine(GetTempPath(), "Logs_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip");
            // CreateFromDirectory throws when the zip path already exists, and nothing here
            // catches, so a second call within the same second fails to the caller.
            System.IO.Compression.ZipFile.CreateFromDirectory(folder, zip);
            return zip;
        }

        /// <summary>Log lines are written at once, so there is no cache for a timer or exit to flush.</summary>
        public static void setwriteToLogFileJobTimer(int pintSeconds)
        {
        }

        public static void saveWriteToLogFileOnExit()
        {
        }

        public static string getComputerName()
        {
            return Environment.MachineName;
        }

        public static string getComputerProcessorID()
        {
            // Gives the first processor's id, or empty when the query fails or finds none.
            return QueryWmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");
        }

        public static string getComputerHardDiskID()
        {
            return QueryWmi("SELECT SerialNumber FROM Win32_PhysicalMedia", "SerialNumber");
        }

        private static string QueryWmi(string pstrQuery, string pstrProperty)
        {
            try
            {
                // Returns the first object's non-null property value, trimmed; a failed query is
                // logged, and it or no match gives empty.
                using (var searcher = new System.Management.ManagementObjectSearcher(pstrQuery))
                    foreach (System.Management.ManagementObject item in searcher.Get())
                        if (item[pstrProperty] != null)
                            return item[pstrProperty].ToString().Trim();
            }
            catch (Exception ex)
            {
                WriteToLogFile("QueryWmi " + ex.Message, LoggingLevel.Errors);
            }
            return string.Empty;
        }

        public static bool isOSTypeServer()
        {
            // Compares the first ProductType read with "3"; the empty result of a failed query
            // gives false.
            return QueryWmi("SELECT ProductType FROM Win32_OperatingSystem", "ProductType") == "3";
        }

        public static string determineOS_CS()
        {
            // The version string plus whether the operating system, not the process, is 64-bit.
            return Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " 64-bit" : " 32-bit");
        }

        /// <summary>The LinkedIn sign-in's redirect page on the domain, with and without the session cookie.</summary>
        public static string GetLinedinRedirectURI(string pstrDomain)
        {
            // The session cookie text follows the callback path as the query string.
            return GetLinedinRedirectURI_WithoutCookie(pstrDomain) + "?" + Constants.COOKIE;
        }

        public static string GetLinedinRedirectURI_WithoutCookie(string pstrDomain)
        {
            // Trailing slashes are trimmed so a domain given with or without one yields a single
            // "/" before the callback; a null domain throws.
            return pstrDomain.TrimEnd('/') + "/linkedin/callback";
        }

        public static string StringFromRichTextBox(System.Windows.Controls.RichTextBox prtb)
        {
            return new System.Windows.Documents.TextRange(prtb.Document.ContentStart, prtb.Document.ContentEnd).Text;
        }

        public static System.Windows.Documents.Run CreateTextComponent(string pstrText)
        {
            return new System.Windows.Documents.Run(pstrText);
        }

        /// <summary>Width the text takes in the box's font at the size.</summary>
        public static double MeasureString(string pstrText, System.Windows.Controls.RichTextBox prtb, double pdblFontSize)
        {
            // The box's font family, style, weight and stretch are used; only the size comes from
            // the argument.
            var typeface = new System.Windows.Media.Typeface(prtb.FontFamily, prtb.FontStyle, prtb.FontWeight, prtb.FontStretch);
            double width = 0;
            // Carriage returns are dropped so CRLF and LF both split lines; the widest line,
            // trailing spaces included, is the result.
            foreach (string line in (pstrText ?? string.Empty).Replace("\r", string.Empty).Split('\n'))
                width = Math.Max(width, new System.Windows.Media.FormattedText(line, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, typeface, pdblFontSize, System.Windows.Media.Brushes.Black).WidthIncludingTrailingWhitespace);
            return width;
        }

        /// <summary>Fits the message box to its text, at most 70% of the screen width, leaving room for the read status.</summary>
        public static void ChangeRichtextboxWidth(string pstrText, System.Windows.Controls.RichTextBox prtb, double pdblWidth, System.Windows.Controls.TextBlock ptxtAckStatus, string pstrIsAckRequired, double pdblFontSize)
        {
            // The cap is 70% of the given width but never under 100, e.g. 1000 gives 700 and 120
            // gives 100.
            double max = Math.Max(100, pdblWidth * 0.7);
            // 20 units of padding are added to the text width, e.g. 300 becomes 320, which stays
            // under a 700 cap.
            double width = MeasureString(pstrText, prtb, pdblFontSize) + 20;
            // When a read status is asked for, the box is at least as wide as that block plus the
            // same padding.
            if (string.Equals(pstrIsAckRequired, "True", StringComparison.OrdinalIgnoreCase) && ptxtAckStatus != null)
                width = Math.Max(width, ptxtAckStatus.ActualWidth + 20);
            // The cap wins over any wider text, so long messages wrap within it.
            prtb.Document.PageWidth = Math.Min(width, max);
        }

        /// <summary>Puts the message into the box with its links clickable, in the bubble's colours and font size.</summary>
        public static void AddedURLS(System.Windows.Controls.RichTextBox prtb, string pstrBody, double pdblWidth, bool pblnIsSent, System.Windows.Controls.TextBlock ptxtAckStatus, string pstrIsAckRequired, double pdblFontSize, string pstrBubbleColor, string pstrForegroundColor, System.Windows.Controls.Border pbrdMessage, System.Windows.Controls.Border pbrdFile, System.Windows.Controls.Border pbrdHuddle, System.Windows.Controls.Border pbrdShare)
        {
            try
            {
                // Null becomes empty so the link search and substring steps work on any input.
                pstrBody = pstrBody ?? string.Empty;
                var foreground = new System.Windows.Media.SolidColorBrush(returnBrushColor(pstrForegroundColor));
                var background = new System.Windows.Media.SolidColorBrush(returnBrushColor(pstrBubbleColor));
                var paragraph = new System.Windows.Documents.Paragraph();
                // index marks the end of the body text already added to the paragraph.
                int index = 0;
                foreach (LinkItem item in LinkFinder.Find(pstrBody))
                {
                    // Each link's text is searched from index on, so a link text appearing twice
                    // maps to its next unused place.
                    int start = pstrBody.IndexOf(item.Value, index, StringComparison.Ordinal);
                    // Link text not found after index is skipped and stays in the plain text added
                    // later.
                    if (start < 0)
                        continue;
                    // Text between the previous link and this one goes in as a plain run.
                    if (start > index)
                        paragraph.Inlines.Add(CreateTextComponent(pstrBody.Substring(index, start - index)));
                    // Tags are stripped from the shown text only; the link takes the message's
                    // foreground colour.
                    var link = new System.Windows.Documents.Hyperlink(new System.Windows.Documents.Run(System.Text.RegularExpressions.Regex.Replace(item.Value, "<[^>]+>", string.Empty))) { Foreground = foreground };
                    // Copied into a local so each click handler keeps its own link's address.
                    string href = item.Href;
                    link.Click += (s, e) => LaunchURLInDefaultBrowser(href);
                    paragraph.Inlines.Add(link);
                    // Moving index past the link leaves the text after it for the next pass or the
                    // tail.
                    index = start + item.Value.Length;
                }
                if (index < pstrBody.Length)
                    paragraph.Inlines.Add(CreateTextComponent(pstrBody.Substring(index)));
                // Old blocks are cleared so a reused box shows only this message.
                prtb.Document.Blocks.Clear();
                prtb.Document.Blocks.Add(paragraph);
                prtb.FontSize = pdblFontSize;
                prtb.Foreground = foreground;
                foreach (var border in new[] { pbrdMessage, pbrdFile, pbrdHuddle, pbrdShare })
                    if (border != null)
                        border.Background = background;
                // Width is measured on the raw body, tags included, after the content and font
                // size are set.
                ChangeRichtextboxWidth(pstrBody, prtb, pdblWidth, ptxtAckStatus, pstrIsAckRequired, pdblFontSize);
            }
            catch (Exception ex)
            {
                WriteToLogFile("AddedURLS " + ex.Message, LoggingLevel.Errors);
            }
        }

        #endregion
    
        /// <summary>Set while the ribbon's "overwrite local version" runs.</summary>
        public static bool mblnIsOverwriteLocalVersionRibbonClick = false;

        /// <summary>
        /// Settings.config in the data folder; true deletes it first.
        /// </summary>
        public static string GetSettingsConfigFile(bool pblnDelete = false)
        {
            return GetConfigFile("Settings.config", pblnDelete);
        }

        /// <summary>
        /// The local folder of a site's folder (or file) id in the data folder, created when missing.
        /// </summary>
        public static string GetDirectoryPath(string pstrSiteName, string pstrFolderID)
        {
            // Site name then folder id nest as site\id under the data folder.
            return GetDataFolder(pstrSiteName, pstrFolderID);
        }

        /// <summary>
        /// The folder where the desktop program puts a file it hands to the Office add-in.
        /// </summary>
        public static string GetOfficePluginDirectoryPath(string pstrSiteName, string pstrFileID)
        {
            // Nested under an OfficePlugin folder, then site name and file id.
            return GetDataFolder("OfficePlugin", pstrSiteName, pstrFileID);
        }

        /// <summary>
        /// Opens a file, folder or program through the shell.
        /// </summary>
        public static void StartProcess(string pstrFileName, string pstrArguments, bool pblnWaitForExit, bool pblnHidden)
        {
            // UseShellExecute lets the shell open documents, folders and URLs by their registered
            // handler, not only executables.
            ProcessStartInfo lobjInfo = new ProcessStartInfo(pstrFileName, pstrArguments) { UseShellExecute = true };
            if (pblnHidden)
                lobjInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Process.Start can return null when the shell hands the file to an existing process,
            // so waiting is skipped then; any handle is disposed either way.
            using (Process lobjProcess = Process.Start(lobjInfo))
            {
                if (pblnWaitForExit && lobjProcess != null)
                    lobjProcess.WaitForExit();
            }
        }

        /// <summary>
        /// Starts the desktop program when it is not running.
        /// </summary>
        public static void ShowFenroDorfromOffice()
        {
            // Both tests must pass: no process of the program's name runs and its file exists, so
            // a missing install does nothing.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Constants.STR_LAUNCH_APPLICATION_PATH)).Length == 0 && File.Exists(Constants.STR_LAUNCH_APPLICATION_PATH))
                StartProcess(Constants.STR_LAUNCH_APPLICATION_PATH, string.Empty, false, false);
        }

        /// <summary>
        /// Readies a window to be shown as a dialog centred on the program's visible main window,
        /// or on the screen when there is none. It does not show the window.
        /// </summary>
        public static void CreateModalDialog(System.Windows.Window pobjWindow)
        {
            try
            {
                // The null-conditional covers a process with no WPF Application object, where the
                // dialog just centres on the screen.
                System.Windows.Window owner = System.Windows.Application.Current?.MainWindow;
                // The main window owns the dialog only when it is another window, visible and not
                // minimized; a window can't own itself.
                if (owner != null && owner != pobjWindow && owner.IsVisible && owner.WindowState != System.Windows.WindowState.Minimized)
                {
                    pobjWindow.Owner = owner;
                    pobjWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                }
                else
                {
                    // Without a usable owner the dialog centres on the screen and keeps no owner.
                    pobjWindow.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                }
            }
            catch (Exception ex)
            {
                WriteToLogFile("Helper CreateModalDialog Ex_" + ex.Message, LoggingLevel.Error);
            }
        }

        // Added for 003 sync summary (area D).
        public static string GetFileIconFromExtension(string pstrExtension, bool pblnLarge)
        {
            // Same result as GetFileIconFromExtension_Downloadfiles, e.g. "pdf" gives "pdf.png".
            return GetFileIconFromExtension_Downloadfiles(pstrExtension, pblnLarge);
        }
    }
}
