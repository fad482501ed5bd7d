using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using SeldaTra;

namespace OfficeConnectUI
{
    /// <summary>
    /// The add-in's calls to the site (file details, download, lock) through SoldaFenWrapper, with
    /// the session cookie the caller passes. Replies are JSON; each object in them becomes a table.
    /// </summary>
    public class Connector
    {
        public static bool mblnIsNetWorkConnected;
        private readonly string mstrServerURL;

        public Connector(string pstrServerURL)
        {
            mstrServerURL = pstrServerURL;
        }

        private SoldaFenWrapper CreateRequest(string pstrURL, string pstrCookies)
        {
            return new SoldaFenWrapper(false, mstrServerURL, pstrURL.StartsWith("http") ? pstrURL : mstrServerURL + pstrURL) { mstrCookie = pstrCookies };
        }

        /// <summary>The reply, or the server's error reply when the request failed.</summary>
        private string Request(string pstrMethod, string pstrURL, string pstrCookies)
        {
            string lstrError;
            string lstrResponse = CreateRequest(pstrURL, pstrCookies).GetResponse(pstrMethod, string.Empty, out lstrError);
            return lstrResponse != string.Empty ? lstrResponse : lstrError;
        }

        /// <summary>The details of the synced file at the path relative to the sync folder (already escaped).</summary>
        public string getMLink(string pstrRelativePath, string pstrCookies)
        {
            return Request("GET", "/api/files/mlink.json?path=" + pstrRelativePath, pstrCookies);
        }

        public DataSet GetFileDetails(string pstrFileID, string pstrCookies)
        {
            return GetDataSetFromJSON(Request("GET", "/api/files/" + Uri.EscapeDataString(pstrFileID) + ".json", pstrCookies));
        }

        /// <summary>Locks (or unlocks) the server file for the signed-in user; true when the server agreed.</summary>
        public bool LockFile(string pstrFileID, bool pblnLock, string pstrCookies)
        {
            string lstrError;
            string lstrResponse = CreateRequest("/api/files/" + Uri.EscapeDataString(pstrFileID) + (pblnLock ? "/lock.json" : "/unlock.json"), pstrCookies).GetResponse("POST", string.Empty, out lstrError);
            return lstrResponse != string.Empty && GetDataSetFromJSON(lstrResponse).Tables["error"] == null;
        }

        /// <summary>
        /// Saves the file at the URL to the local path, reporting {total, received} bytes to the worker,
        /// and gives the server's version of it.
        /// </summary>
        public void DownloadFile(string pstrFileURL, string pstrLocalPath, string pstrCookies, out int pintVersionNo, ref BackgroundWorker pobjBackgroundWorker)
        {
            int lintStatus;
            long llngSize;
            string lstrResponse = string.Empty;
            using (Stream lobjStream = CreateRequest(pstrFileURL, pstrCookies).GetResponseStream("GET", string.Empty, out lintStatus, out pintVersionNo, ref lstrResponse, out llngSize))
            {
                if (lobjStream == null || lintStatus != 0)
                    throw new IOException("Download failed: " + lstrResponse);
                using (FileStream lobjFile = new FileStream(pstrLocalPath, FileMode.Create, FileAccess.Write))
                {
                    byte[] larrBuffer = new byte[65536];
                    long llngReceived = 0;
                    int lintRead;
                    while ((lintRead = lobjStream.Read(larrBuffer, 0, larrBuffer.Length)) > 0)
                    {
                        lobjFile.Write(larrBuffer, 0, lintRead);
                        llngReceived += lintRead;
                        if (pobjBackgroundWorker != null && llngSize > 0)
                            pobjBackgroundWorker.ReportProgress((int)(100 * llngReceived / llngSize), new long[] { llngSize, llngReceived });
                    }
                }
            }
        }

        public DataSet GetDataSetFromJSON(string pstrJSON)
        {
            DataSet lobjDataSet = new DataSet();
            try
            {
                AddTables(lobjDataSet, "response", JToken.Parse(pstrJSON));
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Connector.cs - GetDataSetFromJSON " + ex.Message, LoggingLevel.Error);
            }
            return lobjDataSet;
        }

        public static DataTable GetDataFromJSON(string pstrJSON, string pstrTableName)
        {
            return new Connector(string.Empty).GetDataSetFromJSON(pstrJSON).Tables[pstrTableName];
        }

        /// <summary>An object becomes a row of the table named after its key; objects inside it get tables of their own.</summary>
        private static void AddTables(DataSet pobjDataSet, string pstrName, JToken pobjToken)
        {
            foreach (JObject lobjObject in pobjToken is JArray ? pobjToken.Children<JObject>() : Enumerable.Repeat(pobjToken as JObject, pobjToken is JObject ? 1 : 0))
            {
                DataTable lobjTable = pobjDataSet.Tables[pstrName] ?? pobjDataSet.Tables.Add(pstrName);
                List<JProperty> lobjValues = new List<JProperty>();
                foreach (JProperty lobjProperty in lobjObject.Properties())
                {
                    if (lobjProperty.Value is JObject || lobjProperty.Value is JArray)
                        AddTables(pobjDataSet, lobjProperty.Name, lobjProperty.Value);
                    else
                        lobjValues.Add(lobjProperty);
                }
                foreach (JProperty lobjProperty in lobjValues.Where(p => !lobjTable.Columns.Contains(p.Name)))
                    lobjTable.Columns.Add(lobjProperty.Name);
                DataRow lobjRow = lobjTable.NewRow();
                foreach (JProperty lobjProperty in lobjValues)
                    lobjRow[lobjProperty.Name] = lobjProperty.Value.ToString();
                lobjTable.Rows.Add(lobjRow);
            }
        }
    }
}
