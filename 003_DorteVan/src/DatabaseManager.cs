/*
 * Keeps a one-column SQLite table of paths in a database file under the application data folder,
 * and reads, replaces, renames and clears those paths. Most public operations follow the same
 * order: LoadDataBase opens the shared static connection, creates the syncignore table if neither
 * table name exists and picks which name to use, the work runs on that connection, and
 * CloseDataBase closes it. The connection and the chosen table name are static fields shared by
 * all callers. GetDBPaths, RemovePathfromIgnoreTable and ChangeConfigPathIgnoreTable therefore
 * need LoadDataBase to have run first. Most failures are caught and logged or ignored, so callers
 * get empty lists or no change instead of exceptions.
 */
using SeldaTra;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace DorteVan
{
    public static class DatabaseManager
    {
        /// <summary>
        /// SetConnection replaces this with a new connection object each time, and every query in
        /// this class runs on it, so it is only usable between LoadDataBase and CloseDataBase.
        /// </summary>
        static private SQLiteConnection sql_con;

        #region Load Database

        /// <summary>
        /// Opens the database, deletes every row whose path is not the empty string, then closes
        /// the connection. A failed delete is logged inside Execute, so CloseDataBase still runs.
        /// </summary>
        public static void UnLinkDB()
        {
            try
            {
                LoadDataBase();
                UnLinkIgnoreStatus();
                CloseDataBase();
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("DatabaseManager.cs UnLinkDB :: " + e.Message, LoggingLevel.Error, null);
            }
        }

        private static void UnLinkIgnoreStatus()
        {
            // The table name is concatenated because SQL parameters can only stand for values. If
            // LoadDataBase has not set tableName_Ignore, the statement has no table name and
            // Execute logs the resulting error.
            string cmdQuery = "DELETE FROM " + tableName_Ignore + " where path != \"\"";
            Execute(cmdQuery);
        }

        /// <summary>
        /// Method to get Database Paths
        /// </summary>
        /// <param name="rootPath"> current working directory</param>
        /// <param name="dbName">database tablename (select from dbName)</param>
        public static List<string> GetDBPaths(string rootPath, string dbName = "")
        {
            // Runs on the connection that is already open. dbName is written into the SQL as the
            // table name, so the default empty string gives an invalid statement and an empty
            // list.
            List<string> fileNames = new List<string>();
            try
            {
                using (SQLiteCommand command = sql_con.CreateCommand())
                {
                    command.CommandText = @"select path from " + dbName + " where path = @root or path like @path";
                    // Matches rootPath itself and the paths under it. For example, "C:\Sync"
                    // matches "C:\Sync\a.txt" but not "C:\SyncOld\b.txt". An empty rootPath
                    // matches every path.
                    command.Parameters.AddWithValue("@root", rootPath);
                    command.Parameters.AddWithValue("@path", rootPath == "" ? "%" : rootPath.TrimEnd('\\') + "\\%");
                    using (SQLiteDataReader rdr = command.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            fileNames.Add(rdr.GetString(rdr.GetOrdinal("path")));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Any failure, such as a closed connection or a missing table, is swallowed. The
            // caller then receives whatever paths were collected before the error, possibly none.
            return fileNames;
        }

        /// <summary>
        /// Probes for a table with a query that returns no rows because of WHERE 1=2 but still
        /// needs the table to exist. If the adapter throws for any reason, including a closed
        /// connection, the answer is false.
        /// </summary>
        public static bool IsTableExists(string tableName)
        {
            try
            {
                DataSet dsTableSchema = new DataSet();
                SQLiteCommand command = sql_con.CreateCommand();
                string sqlCountRow = "SELECT * FROM " + tableName + " WHERE 1=2";
                SQLiteDataAdapter adptr = new SQLiteDataAdapter(sqlCountRow, sql_con);
                adptr.Fill(dsTableSchema);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Set by LoadDataBase to ignoresync when that table exists and otherwise to syncignore. It
        /// stays empty until LoadDataBase first runs.
        /// </summary>
        private static string tableName_Ignore = "";

        /// <summary>
        /// Must run before any method that uses sql_con or tableName_Ignore. SetConnection has
        /// already created syncignore when neither table existed, so the fallback name refers to a
        /// table that exists unless creating it failed.
        /// </summary>
        public static void LoadDataBase()
        {
            SetConnection();
            if (IsTableExists("ignoresync"))
            {
                tableName_Ignore = "ignoresync";
            }
            else
            {
                tableName_Ignore = "syncignore";
            }
        }
        /// <summary>
        /// Any error is ignored, including sql_con still being null because SetConnection never
        /// assigned it.
        /// </summary>
        public static void CloseDataBase()
        {
            try
            {
                sql_con.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Both branches open the same file; the second adds New=True for the case where the file
        /// does not exist yet. If constructing or opening the connection throws, the error is
        /// logged and CreateTable is not reached.
        /// </summary>
        private static void SetConnection()
        {
            try
            {

                string AppDBfilePath = Constants.FENRODOR_APPDATA_PATH + @"\Office Chat\MangoSync.db";
                if (File.Exists(AppDBfilePath))
                {
                    sql_con = new SQLiteConnection("Data Source=" + AppDBfilePath + ";Version=3;Pooling=True;Max Pool Size=100");
                    sql_con.Open();
                }
                else
                {
                    sql_con = new SQLiteConnection("Data Source=" + AppDBfilePath + ";Version=3;New=True;Pooling=True;Max Pool Size=100");
                    sql_con.Open();
                }
                CreateTable();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DatabaseManager.cs MAngoapppsforwindows SetConnection :: " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Creates syncignore only when neither name exists, so an existing ignoresync table stays
        /// in use. path is the primary key, so each path is stored once, which the insert or ignore
        /// in AddToIgnoreDB relies on.
        /// </summary>
        public static void CreateTable()
        {
            string txtQuery = string.Empty;
            if (!IsTableExists("syncignore") && !IsTableExists("ignoresync"))
            {
                txtQuery = "create table syncignore (path varchar(2000) PRIMARY KEY)";
                Execute(txtQuery);
            }
        }

        /// <summary>
        /// Deletes only the row equal to path, not the rows beneath it, and expects the connection
        /// to be open already. Errors are logged with the path appended.
        /// </summary>
        public static void RemovePathfromIgnoreTable(string path)
        {
            try
            {
                using (SQLiteCommand command = sql_con.CreateCommand())
                {

                    command.CommandText = @"delete from " + tableName_Ignore + " where path = @path";
                    command.Parameters.AddWithValue("@path", path);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DatabaseManager.cs RemovePathfromIgnoreTable :: " + ex.Message + path, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Opens the database, removes the exact FolderPath row, and closes the connection again.
        /// </summary>
        public static void RenameFolderPathProcessForDB(string FolderPath, string OldFilename, string RenameNewFilename)
        {
            try
            {
                LoadDataBase();
                RemovePathfromIgnoreTable(FolderPath);
                CloseDataBase();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("RenameRootFolderHadlerForDBTable " + ex.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Wraps ChangeConfigPathIgnoreTable between LoadDataBase and CloseDataBase so that it can
        /// be called without an open connection.
        /// </summary>
        public static void ChangeConfigPathProcessForDB(string FolderPath, string OldFilename, string RenameNewFilename)
        {
            try
            {
                LoadDataBase();
                ChangeConfigPathIgnoreTable(FolderPath, OldFilename, RenameNewFilename);
                CloseDataBase();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ChangeConfigPathProcessForDB " + ex.Message, LoggingLevel.Error);
            }
        }

        public static void ChangeConfigPathIgnoreTable(string path, string Oldfilename, string Newfilename)
        {
            try
            {
                using (SQLiteCommand command = sql_con.CreateCommand())
                {
                    // Selects the row equal to path and the rows under it. REPLACE substitutes
                    // Oldfilename only within the leading part of each row that matches path.
                    command.CommandText = @"update  " + tableName_Ignore + " set  path = REPLACE(substr(path, 1, length(@root)), @Oldfilename, @Newfilename) || substr(path, length(@root) + 1) where path = @root or path like @path";
                    command.Parameters.AddWithValue("@root", path);
                    command.Parameters.AddWithValue("@path", path.TrimEnd('\\') + "\\%");
                    command.Parameters.AddWithValue("@Oldfilename", Oldfilename);
                    command.Parameters.AddWithValue("@Newfilename", Newfilename);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DatabaseManager.cs ChangeConfigPathIgnoreTable :: " + ex.Message + path, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Reads every path in the chosen table into a list through a DataTable; a NULL path
        /// becomes an empty string through ToString. On failure the error is logged and an empty
        /// list is returned.
        /// </summary>
        private static List<string> GetIgnorePaths()
        {
            List<string> ignorePaths = new List<string>();
            try
            {
                string sqlQuery = "select path from " + tableName_Ignore;
                SQLiteDataAdapter adapter = new SQLiteDataAdapter(sqlQuery, sql_con);
                DataTable dtIgnorePaths = new DataTable();
                adapter.Fill(dtIgnorePaths);
                if (dtIgnorePaths.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtIgnorePaths.Rows)
                    {
                        ignorePaths.Add(dr["path"].ToString());
                    }
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("DatabaseManager.cs GetIgnorePaths :: " + e.Message, LoggingLevel.Error);
            }
            return ignorePaths;
        }

        /// <summary>
        /// Runs a statement that takes no parameters and returns no result. The text is logged at
        /// debug level first, and an execution error is logged instead of thrown, so callers cannot
        /// tell whether the statement succeeded.
        /// </summary>
        private static void Execute(string txtQuery)
        {
            try
            {
                Helper.WriteToLogFile("DatabaseManager.cs Execute value :: " + txtQuery, LoggingLevel.Debug, null, false);
                using (SQLiteCommand command = sql_con.CreateCommand())
                {
                    command.CommandText = txtQuery;
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                Helper.WriteToLogFile("DatabaseManager.cs Execute :: " + e.Message, LoggingLevel.Error);
            }
        }

        /// <summary>
        /// Makes the table hold exactly the given paths and returns those among them that were not
        /// already stored, changing the caller's list in place. Example: the table holds {A, B} and
        /// errorPaths is {B, C}. A's row is deleted, B is dropped from the list, C is inserted, and
        /// {C} is returned while the table ends as {B, C}. A null list throws in the inner try; the
        /// error is logged and null is returned.
        /// </summary>
        public static List<string> AddToIgnoreDB(List<string> errorPaths)
        {
            try
            {
                LoadDataBase();
                try
                {
                    List<string> ignorePaths = GetIgnorePaths();
                    // Both sets are computed before errorPaths is changed. List.Remove drops only
                    // the first occurrence, so a path that is listed twice and already stored
                    // stays once in the returned list.
                    List<string> pathsToRemove = errorPaths.Intersect(ignorePaths).ToList();
                    List<string> pathsToadd = ignorePaths.Except(errorPaths).ToList();
                    foreach (string pathToRemove in pathsToRemove)
                    {
                        errorPaths.Remove(pathToRemove);
                    }
                    foreach (string pathToRemove in pathsToadd)
                    {
                        using (var command = sql_con.CreateCommand())
                        {
                            try
                            {
                                command.CommandText = @"delete from " + tableName_Ignore + " where path = @path";
                                command.Parameters.AddWithValue("@path", pathToRemove);
                                // A failed delete for one path is ignored and the loop goes on
                                // with the next path.
                                command.ExecuteNonQuery();
                            }
                            catch
                            {

                            }
                        }
                    }

                    foreach (string errorPath in errorPaths)
                    {
                        using (var command = sql_con.CreateCommand())
                        {
                            try
                            {
                                // insert or ignore skips a path that is already present as a
                                // primary key instead of failing.
                                command.CommandText = @"insert or ignore into " + tableName_Ignore + " (path) values (@path)";
                                command.Parameters.AddWithValue("@path", errorPath);
                                command.ExecuteNonQuery();
                            }
                            catch
                            {

                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    Helper.WriteToLogFile("DatabaseManager.cs AddToIgnoreDB :: " + e.Message, LoggingLevel.Error);
                }
                // Placed outside the inner try so that the connection is closed even when
                // reconciling the paths fails.
                CloseDataBase();
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DatabaseManager.cs AddToIgnoreDB :: " + ex.Message, LoggingLevel.Error);
            }
            return errorPaths;
        }

        /// <summary>
        /// Deletes every row except one whose path is a single space, then closes the connection.
        /// Any failure, including one in LoadDataBase, is silently ignored.
        /// </summary>
        public static void ClearDataBase()
        {
            try
            {
                LoadDataBase();
                try
                {
                    string samplePath = @" ";
                    string txtQuery = "delete from  " + tableName_Ignore + " where path != '" + samplePath + @"'";
                    Execute(txtQuery);
                }
                catch
                {

                }
                CloseDataBase();
            }
            catch
            {
            }

        }
        #endregion Load Database
    }
}
