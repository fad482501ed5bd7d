/*
 * Loads the user's document settings from the publishing config file and writes them back on
 * request. The loaded DocumentsConfig and its first Document live in static fields that every
 * instance shares. InitializeDocUserConfig reads the file. When that read gives null, it builds a
 * DocumentsConfig holding one default Document and saves it at once; otherwise it adopts the
 * loaded config and picks its first Document. SaveUserDocumentConfig needs no instance and
 * serializes whatever config is held at that moment, under a static lock. Errors are logged and
 * turned into false or null rather than thrown.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml.Serialization;


namespace SeldaTra
{
    public class DocUserConfig
    {
        /// <summary>
        /// Holds the whole loaded config. It is static, so it is shared across instances, and it is
        /// the object SaveDocConfig serializes. It stays null until one of the initialize paths
        /// assigns it.
        /// </summary>
        private static DocumentsConfig Documentconfig = null;
        /// <summary>
        /// The single Document other code reads and edits. After initialization it is the same
        /// object that sits in Documentconfig.Documents, so changes made through this field are
        /// what the next save writes.
        /// </summary>
        public static Document document = null;
        /// <summary>
        /// Static lock object, so concurrent calls to SaveDocConfig write the file one after
        /// another.
        /// </summary>
        private static object LOCK = new Object();
        #region Constructor(s) / Destructor
        /// <summary>
        /// Constructor
        /// </summary>

        public DocUserConfig()
        {
            // Constructing an instance clears the shared static state for every caller. document
            // stays null until InitializeDocUserConfig runs again.
            Documentconfig = null;
            document = null;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method will initialize the document config file.
        /// </summary>

        public void InitializeDocUserConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                Helper.WriteToLogFile("InitializeDocUserConfig::pstrDocumentConfigFileName::" + pstrDocumentConfigFileName, LoggingLevel.Errors);

                // The read takes its path from Helper.GetDocumentPublishingConfigFile(), so the
                // parameter here is only logged. An exception during the read also comes back as
                // null and sends control to the default branch.
                DocumentsConfig documentconfig = ReadUserDocumentConfig(pstrDocumentConfigFileName);
                if (documentconfig == null)
                {
                    // Helper.GetDocumentPublishingConfigFile is called once with true. The
                    // defaults are then built and saved to the path returned by the call without
                    // the flag.
                    Helper.GetDocumentPublishingConfigFile(true);
                    InitializeDocUserConfigWithDefaultValues(Helper.GetDocumentPublishingConfigFile());
                }
                else
                {
                    // Adopts the loaded config. If it holds no Document, the shared document field
                    // ends up null.
                    InitializeDocUserConfig(documentconfig);
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("InitializeDocUserConfig " + e.Message, LoggingLevel.Errors);
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// This method will load and initialize the user settings for first time.
        /// </summary>
        /// <returns>true - if it is succesfully initialized</returns>
        /// false - otherwise

        private bool InitializeDocUserConfigWithDefaultValues(string pstrDocumentConfigFileName)
        {
            try
            {
                // Create a new one with default settings.
                Documentconfig = new DocumentsConfig();
                // This instance is both assigned to the shared field and added to the list below,
                // so the field and the saved config refer to one object.
                document     = new Document();


                Documentconfig.Documents.Add(document);

                // Save it.
                bool status = SaveUserDocumentConfig();
                // InitializeDocUserConfig(string) ignores this result, so a failed save leaves the
                // defaults in memory only.
                return status;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("InitializeDocUserConfigWithDefaultValues " + e.Message, LoggingLevel.Errors);
                return false;
            }
        }

        /// <summary>
        /// This method will load and initialize the user settings.
        /// </summary>

        private void InitializeDocUserConfig(DocumentsConfig ConfigFile)
        {
            try
            {
                Documentconfig = ConfigFile;

                // Documentconfig must be assigned first, because GetDocumentDetails reads the
                // static field rather than this method's parameter.
                document = GetDocumentDetails();
                           
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("InitializeDocUserConfig " + e.Message, LoggingLevel.Errors);
            }
        }
        private DocumentsConfig ReadUserDocumentConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                Serializer uConfigSerializer = new Serializer();
                DocumentsConfig config = uConfigSerializer.ReadDocumentsConfig(Helper.GetDocumentPublishingConfigFile());

                return config;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("ReadUserDocumentConfig " + e.Message, LoggingLevel.Errors);
                return null;
            }
        }


        private Document GetDocumentDetails()
        {
            //this will return only the first instance, there will be only one 
            //instance of document settings.
            
            try
            {
                // Returns the first Document in enumeration order. A null config, a null list or
                // an empty list all fall through to return null.
                if (Documentconfig != null && Documentconfig.Documents != null)
                {
                    foreach (Document st in Documentconfig.Documents)
                    {
                        return st;
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("GetDocumentDetails " + e.Message, LoggingLevel.Errors);
            }

            return null;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// This method will save the user settings
        /// </summary>

        public static bool SaveUserDocumentConfig()
        {
            try
            {
                bool status = SaveDocConfig(Helper.GetDocumentPublishingConfigFile());

                return status;
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SaveUserDocumentConfig " + e.Message, LoggingLevel.Errors);
                return false;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// This will save the user config to the user config file
        /// </summary>

        private static bool SaveDocConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                lock (LOCK)
                {
                    // The static reference is copied once inside the lock, so the whole save works
                    // on one object even if Documentconfig is reassigned meanwhile. A null config
                    // returns false without touching the file.
                    DocumentsConfig docconfig = Documentconfig;
                    if (docconfig != null)
                    {
                        System.IO.TextWriter writer = null;
                        try
                        {
                            // The config is encrypted only for the write. Decrypt is called right
                            // after serializing and again in the catch, so on both paths the
                            // in-memory object callers use is turned back into readable values.
                            docconfig.Encrypt();

                            XmlSerializer serializer = new XmlSerializer(typeof(DocumentsConfig));
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                            // FileMode.Create truncates an existing file, and FileShare.Read lets
                            // other readers open it during the write. The writer is flushed and
                            // closed in finally whether the serialize succeeded or threw.
                            writer = new StreamWriter(new FileStream(pstrDocumentConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                            serializer.Serialize(writer, docconfig, ns);
                            docconfig.Decrypt();
                            return true;
                        }
                        catch (Exception e)
                        {
                            docconfig.Decrypt();
                            Helper.WriteToLogFile("SaveDocConfig ex=Lock" + e.Message, LoggingLevel.Errors);
                        }
                        finally
                        {
                            if (writer != null)
                            {
                                writer.Flush();
                                writer.Close();
                            }
                        }
                     }
                   }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("SaveDocConfig ex" + e.Message, LoggingLevel.Errors);
            }

            // Reached when the config is null or an exception was caught; success returns true
            // from inside the lock.
            return false;
        }
        #endregion
    }
}
