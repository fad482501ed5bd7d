/*
 * Loads and stores the program's XML config files through one pair of generic helpers: Read turns
 * a file into an object of the given type and Save writes an object over a file, and each logs and
 * swallows any exception. The typed Read methods decide what a missing file means: a new default
 * object for drafts, recent lists and settings, but null for documents. A caller can get back a
 * loaded object, a default one, or null after a read error, and each Save method returns false
 * when writing failed.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace SeldaTra
{
    /// <summary>
    /// Reads and saves the XML config files.
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// This one lock is static and used by both helpers, so within this process a read and a
        /// save of a config file never overlap.
        /// </summary>
        private static readonly object LOCK = new object();

        /// <summary>Null when the file is missing or can't be read; the values come back decrypted.</summary>
        public DocumentsConfig ReadDocumentsConfig(string pstrFileName)
        {
            // Decrypt runs only on an object that was read; a null from a missing or unreadable
            // file is returned as it is.
            DocumentsConfig config = File.Exists(pstrFileName) ? Read<DocumentsConfig>(pstrFileName) : null;
            if (config != null)
                config.Decrypt();
            return config;
        }

        /// <summary>An empty list when the file is missing, null when it can't be read.</summary>
        public DraftsConfig ReadDraftsConfig(string pstrFileName)
        {
            return File.Exists(pstrFileName) ? Read<DraftsConfig>(pstrFileName) : new DraftsConfig();
        }

        public bool SaveDraftsConfig(DraftsConfig config, string pstrFileName)
        {
            return Save(config, pstrFileName);
        }

        /// <summary>An empty list when the file is missing, null when it can't be read.</summary>
        public RecentListConfig ReadRecentListConfig(string pstrFileName)
        {
            return File.Exists(pstrFileName) ? Read<RecentListConfig>(pstrFileName) : new RecentListConfig();
        }

        public bool SaveRecentListConfig(RecentListConfig config, string pstrFileName)
        {
            return Save(config, pstrFileName);
        }

        internal static T Read<T>(string pstrFileName) where T : class
        {
            lock (LOCK)
            {
                try
                {
                    using (FileStream stream = new FileStream(pstrFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }))
                    {
                        // Under DtdProcessing.Prohibit a file that contains a DTD makes the reader
                        // throw, which ends in the catch below with a null result.
                        return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                    }
                }
                catch (Exception e)
                {
                    Helper.WriteToLogFile("Serializer.Read " + pstrFileName + " " + e.Message, LoggingLevel.Errors);
                    return null;
                }
            }
        }

        internal static bool Save<T>(T config, string pstrFileName)
        {
            lock (LOCK)
            {
                try
                {
                    // FileMode.Create empties an existing file before the new content is written,
                    // and FileShare.Read lets other readers open it meanwhile.
                    using (StreamWriter writer = new StreamWriter(new FileStream(pstrFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read)))
                    {
                        // The empty namespaces object keeps the xsi and xsd declarations off the
                        // root element.
                        new XmlSerializer(typeof(T)).Serialize(writer, config, new XmlSerializerNamespaces());
                    }
                    return true;
                }
                catch (Exception e)
                {
                    Helper.WriteToLogFile("Serializer.Save " + pstrFileName + " " + e.Message, LoggingLevel.Errors);
                    return false;
                }
            }
        }

        /// <summary>Default settings when the file is missing, null when it can't be read.</summary>
        public SettingsConfig ReadSettingsConfig(string pstrFileName)
        {
            return File.Exists(pstrFileName) ? Read<SettingsConfig>(pstrFileName) : new SettingsConfig();
        }

        public bool SaveSettingsConfig(SettingsConfig config, string pstrFileName)
        {
            return Save(config, pstrFileName);
        }
    }
}
