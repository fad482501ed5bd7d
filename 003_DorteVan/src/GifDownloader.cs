/*
 * Downloads GIFs one queued request at a time on background tasks and keeps a DataTable cache of
 * their local paths, which is saved to a file whenever the queue runs empty. DownloadGif enqueues
 * a list, whose first element is the URL, and starts a task running StartDownloader.
 * StartDownloader holds runLock, loads the cache on first use through CheckGifDir and dequeues one
 * item. It hands that item to DownLoadData, raises GifDownloaded with the resulting row, then
 * calls itself again until the queue is empty. DownLoadData reuses an existing cache row for a URL
 * it has seen, so repeated URLs are not downloaded again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using SeldaTra;
namespace DorteVan
{
    public static class GifDownloader
    {
        /// <summary>
        /// Folder that receives the downloaded .gif files and their _img.png copies.
        /// </summary>
        public static string GifTemp = Path.Combine(Helper.GetBelveTecApplicationDataPath(), "GifTemp");
        /// <summary>
        /// Path of the saved cache file: CheckGifDir reads it and StartDownloader writes it once
        /// the queue is empty.
        /// </summary>
        public static string GifCahce=  Path.Combine(Helper.GetBelveTecApplicationDataPath(), "GifTemp", "Cache");
        /// <summary>
        /// Stays null until the first drain; its rows use the string columns created by InitTable.
        /// </summary>
        public static DataTable TableCache = null;
        public delegate void NotifyGifAfterDownload(DataRow row);
        /// <summary>
        /// Set while a drain is under way, and only changed inside runLock or in the catch blocks.
        /// </summary>
        private static bool isRunning = false;
        private static readonly object runLock = new object();
        /// <summary>
        /// Non-generic queue whose items are List&lt;string&gt;; every enqueue and dequeue locks on
        /// the queue itself.
        /// </summary>
        private static Queue DataQueue = new Queue();
        public static event NotifyGifAfterDownload GifDownloaded;
        /// <summary>
        /// Only list[0] is used, as the URL to download, and every call starts a new task even if a
        /// drain is already running.
        /// </summary>
        internal static void DownloadGif(List<string> list)
        {            
            try
            {
                lock (DataQueue)
                {
                    try
                    {
                        DataQueue.Enqueue(list);
                    }
                    catch (Exception)
                    {
                        Helper.WriteToLogFile("GifDownloader.DownloadGif():-Lock ");
                    }
                }
                // The task is not awaited; StartDownloader logs its own exceptions.
                var task=  Task.Run(() =>
            {
                StartDownloader();
            });
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifDownloader  DownloadGif" + ex.Message);
            }
        }

        private static void StartDownloader()
        {
            try
            {

                // Monitor locks are reentrant, so the recursive call below re-enters this lock on
                // the same thread. Tasks started meanwhile wait here and later find the queue
                // empty or keep draining it.
                lock (runLock)
                {
                if (!isRunning)
                {
                    if (DataQueue.Count > 0)
                    {
                        isRunning = true;
                        if (TableCache == null)
                            CheckGifDir();
                        List<string> dataItem;
                        lock (DataQueue)
                            dataItem = DataQueue.Dequeue() as List<string>;
                        var row = DownLoadData(dataItem);
                        if (GifDownloaded != null)
                        {
                            // The event fires only for rows whose table has a gif column, that is,
                            // rows built on the cache schema.
                            if (row.Table.Columns.Contains("gif"))
                                GifDownloaded(row);
                        }
                        isRunning = false;
                        // Each call handles one item, so the recursion depth grows with the queue
                        // length.
                        StartDownloader();
                    }
                    else
                    {
                        // Reached only when the queue is empty, so the cache file is written once
                        // per drain, not once per item.
                        DataTable_ExportImport.GetDataSourceToFile(TableCache, GifCahce);
                        isRunning = false;
                    }
                }
                }
            }
            catch (Exception ex)
            {
                isRunning = false;
                Helper.WriteToLogFile("GifDownloader StartDownloader" + ex.Message);
            }

        }



        /// <summary>
        /// Returns the cached row for a known URL. Otherwise it builds a new row and adds it to the
        /// table only after a non-empty download; in that case thumbnail stays equal to the URL.
        /// </summary>
        private static DataRow DownLoadData(List<string> data)
        {
            var row = DataAlreadyExist(data);
            try
            {
                if (row == null)
                {
                    row = TableCache.NewRow();
                    row["gif"] = data[0];
                    row["thumbnail"] = data[0];
                    // Names the files after the current tick count, for example
                    // 638000000000000000.gif and 638000000000000000_img.png.
                    string strFileName = DateTime.Now.Ticks.ToString();
                    string strFileNameOut = strFileName + "_img.png";
                    string strWithPath = Path.Combine(GifTemp, strFileName + ".gif");
                    string strWithPathOut = Path.Combine(GifTemp, strFileNameOut);


                    // Clears any leftover files with the same names before writing.
                    DeleteFile(strWithPath);
                    DeleteFile(strWithPathOut);

                    WebClient wcDownloader = new WebClient();
                    wcDownloader.Proxy = Helper.CreateProxyFromSettings();
                    wcDownloader.DownloadFile(data[0], strWithPath);

                    FileInfo fi = new FileInfo(strWithPath);

                    if (File.Exists(strWithPath) && fi.Length > 0)
                    {
                        row["giflocal"] = strWithPath;
                        // Decodes the downloaded file and saves a copy to the _img.png path;
                        // thumbnail moves to that copy only if it is non-empty.
                        using (Image imgTemp = Image.FromFile(strWithPath))
                        {
                        if (imgTemp != null)
                        {
                            imgTemp.Save(strWithPathOut);
                            fi = new FileInfo(strWithPathOut);
                            if (File.Exists(strWithPathOut) && fi.Length > 0)
                            {
                                row["thumbnail"] = strWithPathOut;
                            }
                        }
                        }


                        TableCache.Rows.Add(row);
                    }
                }

            }
            catch (Exception ex)
            {
                isRunning = false;
                Helper.WriteToLogFile("GifDownloader StartDownloader" + ex.Message);
            }
            return row;
        }

        private static void DeleteFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifDownloader DeleteFile" + ex.Message);
            }
        }

        private static DataRow DataAlreadyExist(List<string> data)
        {
            try
            {
                if (TableCache != null)
                {
                    if (TableCache.Columns.Contains("gif"))
                    {
                        // Single quotes are doubled to escape them in the Select filter, and a
                        // null URL is matched as an empty string.
                        DataRow[] r = TableCache.Select("gif='" + (data[0] ?? "").Replace("'", "''") + "'");
                        if (r.Count() > 0)
                        {

                            return r[0];
                        }
                    }
                    else
                        InitTable();
                }
                else
                    InitTable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifDownloader DataAlreadyExist" + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// Creates the folder and a fresh table on first run, loads the saved cache if the file
        /// exists, and otherwise starts with an empty table.
        /// </summary>
        private static void CheckGifDir()
        {
            try
            {
                if (!Directory.Exists(GifTemp))
                {
                    Directory.CreateDirectory(GifTemp);
                    InitTable();
                }
                else if (File.Exists(GifCahce))
                {
                    TableCache = new DataTable();
                    TableCache = DataTable_ExportImport.GetDataSourceFromFile(GifCahce);
                }
                else
                    InitTable();

            }
            catch (Exception ex)
            {
                // Any error while loading leaves an empty table with the expected columns.
                InitTable();
                Helper.WriteToLogFile("UC_ChatReceiveMessageControl CheckGifDir" + ex.Message);
            }
        }

        private static void InitTable()
        {
            try
            {
                TableCache = new DataTable();

                AddColumnsToDT("id", TableCache);
                AddColumnsToDT("nanogif", TableCache);
                AddColumnsToDT("tinygif", TableCache);
                AddColumnsToDT("gif", TableCache);
                AddColumnsToDT("giflocal", TableCache);
                AddColumnsToDT("thumbnail", TableCache);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GifHelper.cs InitTable :: " + ex.Message);
            }
        }
        /// <summary>
        /// Adds a string column with the given default value, but only if no column of that name
        /// exists yet, so repeated calls do nothing.
        /// </summary>
        public static void AddColumnsToDT(string clmName, DataTable pdtDatatable, string defaultvalue = "")
        {
            if (!pdtDatatable.Columns.Contains(clmName))
            {
                DataColumn clm = new DataColumn(clmName);
                clm.DataType = typeof(string);
                clm.DefaultValue = defaultvalue;
                pdtDatatable.Columns.Add(clm);
            }
        }
    }
}
