namespace SeldaTra
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Manages Load/Save and access UserSetting
    /// </summary>
    public class OutlookDocumentConfiguration
    {
        /// <summary>
        /// Holds the deserialized config in its decrypted form; it is only encrypted for the
        /// duration of a save.
        /// </summary>
        private OutlookDocumentConfig mOutlookDocumentConfig;
        /// <summary>
        /// Returns null until a read or a default initialization has set the config.
        /// </summary>
        public OutlookDocuments OutlookConfigDocuments
        {
            get
            {
                if (mOutlookDocumentConfig != null)
                {
                    return mOutlookDocumentConfig.OutlookDocuments;
                }
                return null;
            }

        }   
        
        public OutlookDocumentConfiguration()
        { }
        /// <summary>
        /// The file name argument is ignored; the path always comes from
        /// Helper.GetOutlookDocumentConfigFile. A file that is missing, unreadable or has no
        /// document entries is replaced by a fresh default file.
        /// </summary>
        public void InitializeOutlookDocUserConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                var objOutlookDocument = ReadOutlookDocumentConfiguration();
                if (objOutlookDocument == null)
                {
                    // Called with true before the defaults are written; the meaning of that flag
                    // is not visible here.
                    Helper.GetOutlookDocumentConfigFile(true);
                    InitializeOutlookDocUserConfig_WithDefaultValues();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InitializeDocUserConfig " + ex.Message, LoggingLevel.Errors);
            }
        }

        /// <summary>
        /// Replaces any loaded config with one holding a single empty OutlookDocument and writes it
        /// to disk. Returns false if the save fails or throws.
        /// </summary>
        public bool InitializeOutlookDocUserConfig_WithDefaultValues()
        {
            try
            {
                mOutlookDocumentConfig = new OutlookDocumentConfig();
                OutlookDocument objFile = new OutlookDocument();
                // At least one entry is added so that a later read through
                // GetOutlookDocumentDetails returns a non-null document and does not trigger
                // another reset.
                mOutlookDocumentConfig.OutlookDocuments.Add(objFile);
                bool isSaved = SaveOutlookDocConfig(Helper.GetOutlookDocumentConfigFile(false));
                return isSaved;
            }
            catch (Exception exCeption)
            {
                Helper.WriteToLogFile("InitializeOutlookDocUserConfig_WithDefaultValues " + exCeption.Message, LoggingLevel.Errors);
                return false;
            }
        }


        /// <summary>
        /// Overwrites mOutlookDocumentConfig with whatever the read returns, including null on
        /// failure, and hands back only the first document.
        /// </summary>
        public OutlookDocument ReadOutlookDocumentConfiguration()
        {
            try
            {
                mOutlookDocumentConfig = ReadOutlookDocumentsConfig(Helper.GetOutlookDocumentConfigFile(false));
                return GetOutlookDocumentDetails();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReadOutlookDocumentConfiguration" + ex.Message, LoggingLevel.Errors);
            }
            return null;
        }


        /// <summary>
        /// Returns null when the file does not exist or cannot be parsed or decrypted; all
        /// exceptions are swallowed here and never reach the caller.
        /// </summary>
        private OutlookDocumentConfig ReadOutlookDocumentsConfig(string pstrDocumentsConfigFileName)
        {
            lock (LOCK)
            {
                FileStream myFile = null;
                try
                {
                    try
                    {
                        XmlSerializer mySerializer = new System.Xml.Serialization.XmlSerializer(typeof(OutlookDocumentConfig));
                        System.Xml.Serialization.XmlSerializerNamespaces nameSpace = new System.Xml.Serialization.XmlSerializerNamespaces();
                        if (File.Exists(pstrDocumentsConfigFileName))
                        {

                            try
                            {
                                // FileShare.ReadWrite lets the read go ahead while another handle,
                                // such as a save in progress, has the file open.
                                myFile = new FileStream(pstrDocumentsConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(myFile);
                                // Prohibiting DTDs makes the reader throw on any document type
                                // declaration, so such a file reads as null.
                                reader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;

                                OutlookDocumentConfig docUserConfig = (OutlookDocumentConfig)mySerializer.Deserialize(reader);
                                // Values are stored encrypted and decrypted in place right after
                                // deserialization, so callers always see plain values.
                                docUserConfig.Decrypt();

                                return docUserConfig;

                            }
                            catch (Exception ex)
                            {
                                if (myFile != null)
                                {
                                    myFile.Close();
                                }
                            }
                        }
                    }
                    catch (Exception exCeption)
                    {

                    }
                    finally
                    {
                    }
                }
                catch
                {

                }
                finally
                {
                    // Closing here covers the success path; the early return from inside the try
                    // still runs this finally block.
                    if (myFile != null)
                    {
                        myFile.Close();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Serializes under the same lock as the read, so a read and a save from this class never
        /// overlap. Returns true only when a config is loaded and the write finished without an
        /// exception.
        /// </summary>
        public bool SaveOutlookDocConfig(string pstrDocumentConfigFileName)
        {
            lock (LOCK)
            {
                try
                {
                    if (mOutlookDocumentConfig != null)
                    {
                        TextWriter writer = null;
                        try
                        {
                            // Encrypt mutates the in-memory object; the Decrypt below restores it.
                            // If serialization throws between the two, the object stays encrypted
                            // in memory.
                            mOutlookDocumentConfig.Encrypt(); // save encrypted config files
                            XmlSerializer mySerializer = new XmlSerializer(typeof(OutlookDocumentConfig));
                            System.Xml.Serialization.XmlSerializerNamespaces nameSpace = new System.Xml.Serialization.XmlSerializerNamespaces();

                            // FileMode.Create truncates an existing file, so a failure partway
                            // through leaves a partial or empty file, which the next read turns
                            // into a reset to defaults.
                            writer = new StreamWriter(new FileStream(pstrDocumentConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                            mySerializer.Serialize(writer, mOutlookDocumentConfig, nameSpace);


                            // Runs before the finally block flushes and closes the writer, which
                            // is fine because the serialized text is already in the writer's
                            // buffer.
                            mOutlookDocumentConfig.Decrypt();

                            return true;
                        }
                        catch (Exception ex)
                        {
                            Helper.WriteToLogFile("SaveOutlookDocConfig ex=Lock" + ex.Message, LoggingLevel.Errors);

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
                catch (Exception exCeption)
                {
                    Helper.WriteToLogFile("SaveOutlookDocConfig ex" + exCeption.Message, LoggingLevel.Errors);

                }
            }
            return false;

        }
        /// <summary>
        /// Returns the first document, or null when the list is empty or no config has been loaded.
        /// </summary>
        private OutlookDocument GetOutlookDocumentDetails()// Get Only the File Objects
        {

            try
            {
                if (mOutlookDocumentConfig != null && mOutlookDocumentConfig.OutlookDocuments != null)
                {
                    foreach (OutlookDocument objFile in mOutlookDocumentConfig.OutlookDocuments)
                    {
                        return objFile;
                    }
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;

        }
        /// <summary>
        /// Static, so the lock is shared by every instance in the process, not per file.
        /// </summary>
        private static object LOCK = new object();
    }
}
