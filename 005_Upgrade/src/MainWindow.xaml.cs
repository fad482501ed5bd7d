/*
 * Upgrades a locally installed client application from a package left in an upgrade folder under
 * roaming AppData. The constructor reads mode flags from the command line, kills the running
 * client, then picks the newest package. An .exe or .msi is launched and the process exits. A .zip
 * is extracted, the install files it will overwrite are backed up, and the extracted files are
 * copied over the install folder under LocalAppData, with retries and a restore from the backup.
 * The static error flag and the errorCount and killerror counters carry failures between steps,
 * and most paths end in StartClientApplication, which ends the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Path = System.IO.Path;
using System.Diagnostics;
using System.Threading;

namespace Upgrade
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Ticks make each run write its own log file in the temp folder. Lines logged before the
        /// FenroDor switch in the constructor go to this first name.
        /// </summary>
        string logfileName = "Silent_OfficeChatInstaller_Installer" + DateTime.Now.Ticks + ".txt";
        /// <summary>
        /// Set by any failing step, including inside DirectoryCopy, which catches its own
        /// exceptions; ReplaceFile reads it after each copy to decide whether to retry.
        /// </summary>
        static bool error = false;
        /// <summary>
        /// Held in a static field so the mutex created with initial ownership stays referenced for
        /// the life of the process.
        /// </summary>
        static Mutex _m = null;

        /// <summary>
        /// Overwritten from args[0]; CheckZipFile uses it only to choose which RunFile call
        /// launches an installer.
        /// </summary>
        static bool Silent = true;
        /// <summary>
        /// Overwritten from args[1]; when true it switches the log name, AppData folder, process
        /// name, install folder and launched executable.
        /// </summary>
        static bool FenroDor = false;
        /// <summary>
        /// Passed to Process.GetProcessesByName, so it is a process name without the .exe
        /// extension.
        /// </summary>
        public string ApplicationName = "Office Chat";
        public string ApplicationName_FenroDorSync = "FenroDorSync";
        /// <summary>
        /// Folder under roaming AppData whose upgrade subfolder holds the package, extract and temp
        /// folders.
        /// </summary>
        public string APPDATAFOLDER = "Office Chat";
        [STAThread]
        static public void Main(string[] args)
        {
            StartApplication(args);
        }

        static void StartApplication(string[] args)
        {
            try
            {
                // False when another upgrader already holds the named mutex, in which case this
                // process does nothing and returns.
                bool result = IsSingleInstance();
                if (result)
                {
                    // All upgrade work happens inside the constructor; the window is never shown,
                    // and most paths end the process there through Environment.Exit.
                    var va = new MainWindow(args);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// OpenExisting succeeds only when another process created the mutex, giving false. When it
        /// throws, this process creates and owns the mutex and returns true.
        /// </summary>
        static bool IsSingleInstance()
        {
            try
            {
                Mutex.OpenExisting("officechatupgrade");
            }
            catch
            {
                _m = new Mutex(true, "officechatupgrade");
                return true;
            }
            return false;
        }

        public MainWindow(string[] args)
        {
            // Declared outside the try so the catch block can build the same upgrade path.
            string upgradepath = null;
            try
            {
                InitializeComponent();
                Log("MainWindow");
                // Both flags are parsed with Convert.ToBoolean, so strings such as "true" and
                // "False" work. Any other text throws and ends up in the catch below.
                if (args.Length > 0)
                {
                    Silent = Convert.ToBoolean(args[0]);
                    FenroDor = Convert.ToBoolean(args[1]);
                    Log("MainWindow Silent = " + Silent);
                    Log("MainWindow FenroDor = " + FenroDor);
                }

                // Must run before KillApplication and CheckZipFile, which read ApplicationName and
                // APPDATAFOLDER.
                if (FenroDor)
                {
                    logfileName = "Silent_FenroDorInstaller_Installer" + DateTime.Now.Ticks + ".txt";
                    APPDATAFOLDER = "FenroDor for Windows";
                    ApplicationName = "DorteVan";
                }
                // Stopping the client first keeps its files from being locked while an installer
                // or the file copy runs.
                KillApplication();
                CheckZipFile();
                // The installer and zip paths end this process once they start the client, so
                // this is reached only when nothing was installed.
                StartClientApplication();
            }
            catch
            {
                StartClientApplication();
                 upgradepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + APPDATAFOLDER + @"\upgrade";
                if (Directory.Exists(upgradepath))
                {
                    Directory.Delete(upgradepath, true);
                }
            }
        }

        private void CheckZipFile()
        {
            try
            {
                Log("CheckZipFile");
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + APPDATAFOLDER + @"\upgrade";
                if (Directory.Exists(path))
                {
                    // GetFiles lists top-level files only, so the extract and temp subfolders are
                    // not picked as packages. If the folder is empty, files[0] throws and the
                    // catch restarts the client.
                    string[] files = Directory.GetFiles(path);
                    FileInfo info = new FileInfo(files[0]);

                    // With several packages, the one with the latest write time wins.
                    if (files.Count() > 1)
                    {
                        info = GetLatestFile(files, path);
                    }

                    Log("CheckZipFile File Extention= " + info.Extension.ToLower());
                    // Extensions are lowercased before matching, so Setup.MSI counts as an
                    // installer. Any other extension runs nothing, and control returns to the
                    // constructor, which starts the client.
                    if (info.Extension.ToLower().Contains(".exe") || info.Extension.ToLower().Contains(".msi"))
                    {
                        Log("CheckZipFile File Extention= " + info.Extension.ToLower());
                        if (Silent)
                        {
                            Log("CheckZipFile Setup silent run");
                            RunFile(info.FullName, true);
                        }
                        else
                        {
                            Log("CheckZipFile Setup notsilent run");
                            RunFile(info.FullName, false);
                        }
                    }
                    else if (info.Extension.ToLower().Contains(".zip"))
                    {
                        UnzipFile(info.FullName);
                    }

                }
            }
            catch (Exception)
            {
                StartClientApplication();
                error = true;
            }


        }

        /// <summary>
        /// Lists the folder again through DirectoryInfo and takes the file with the newest
        /// LastWriteTime; the files argument supplies only the fallback first entry if that listing
        /// throws. With a.zip written earlier and b.exe later, b.exe is returned.
        /// </summary>
        private FileInfo GetLatestFile(string[] files, string dir)
        {
            FileInfo info = new FileInfo(files[0]);
            try
            {

                DirectoryInfo d = new DirectoryInfo(dir);
                info = d.GetFiles().OrderByDescending(f => f.LastWriteTime).First();

                if (File.Exists(info.FullName))
                {
                    return info;
                }
            }
            catch (Exception)
            { }
            return info;
        }

        private void UnzipFile(string path)
        {
            try
            {
                Log("UnzipFile path = " + path);
                string zipPath = path;
                // Extract and temp both live inside the upgrade folder, so deleting that folder at
                // the end of ReplaceFile removes them too.
                string extractPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + APPDATAFOLDER + @"\upgrade\extract";
                string tempPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + APPDATAFOLDER + @"\upgrade\temp";

                // Leftovers from an earlier run are removed because ExtractToDirectory throws when
                // a target file already exists.
                if (Directory.Exists(extractPath))
                {
                    try
                    {
                        Directory.Delete(extractPath, true);
                    }
                    catch (Exception ex)
                    {
                        Log("UnzipFile error = " + ex.Message);
                        error = true;
                    }
                }
                Log("UnzipFile ExtractToDirectory");
                System.IO.Compression.ZipFile.ExtractToDirectory(zipPath, extractPath);

                Log("UnzipFile KillOfficeChat");
                // Both counters are reset so the backup loop and KillApplication get their full
                // retry budgets for this package.
                killerror = 0;
                errorCount = 0;
                KillApplication();
                bool backupcreated = CreateBackUpForPreviousFiles(tempPath, extractPath);

                // Install files are overwritten only after a backup exists, because ReplaceFile
                // restores from tempPath after repeated failures. Without a backup, nothing is
                // touched and the client is restarted.
                if (backupcreated)
                {
                    // Clears failures from earlier steps, such as deleting the old extract folder,
                    // so ReplaceFile treats the error flag as a copy failure only.
                    errorCount = 0;
                    error = false;
                    ReplaceFile(extractPath, tempPath);
                }
                else
                {
                    StartClientApplication();
                }
            }
            catch (Exception)
            {
                StartClientApplication();
                error = true;
            }
        }

        /// <summary>
        /// Retries CreateBackUp, killing the client between attempts. Failed attempts raise
        /// errorCount from 0 to 3, and the fourth failure breaks with the count at 3, so there are
        /// at most four attempts.
        /// </summary>
        private bool CreateBackUpForPreviousFiles(string tempPath, string extractPath)
        {
            Log("CreateBackUpForPreviousFiles ");
            bool backupcreated = false;
            try
            {
                while (true)
                {
                    backupcreated = CreateBackUp(tempPath, extractPath);
                    if (backupcreated || errorCount >= 3)
                        break;
                    Log("CreateBackUp Errro count = " + errorCount);
                    errorCount++;

                    KillApplication();
                }
                Log("CreateBackUp Errro count = " + errorCount);
            }
            catch (Exception)
            {
                error = true;
            }
            return backupcreated;
        }

        /// <summary>
        /// Backs up only the install entries whose names appear at the top level of the extracted
        /// package, which is what the copy will overwrite. A matching directory is copied whole,
        /// including its subfolders.
        /// </summary>
        private bool CreateBackUp(string tempPath, string extractPath)
        {
            try
            {
                Log("CreateBackUp");
                // The temp folder is emptied first so a backup from an earlier run cannot mix with
                // this one.
                if (Directory.Exists(tempPath))
                {
                    Directory.Delete(tempPath, true);
                }
                Directory.CreateDirectory(tempPath);

                // Same install root as ReplaceFile and StartClientApplication, chosen by the
                // FenroDor flag.
                string fenrodorpath = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "FenroDor", "OfficeChat");
                if (FenroDor)
                {
                    fenrodorpath = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "FenroDor", "FenroDor For Windows");
                }
                DirectoryInfo d = new DirectoryInfo(extractPath);

                DirectoryInfo[] dirs = d.GetDirectories();
                foreach (DirectoryInfo directory in dirs)
                {
                    var fenrodordirpath = Path.Combine(fenrodorpath, directory.Name);
                    if (Directory.Exists(fenrodordirpath))
                    {
                        Log("CreateBackUp DirectoryCopy path = " + fenrodordirpath + "tempPath = " + tempPath);
                        DirectoryCopy(fenrodordirpath, Path.Combine(tempPath, directory.Name), true);
                    }
                }

                FileInfo[] files = d.GetFiles();
                foreach (FileInfo file in files)
                {
                    var filepath = Path.Combine(fenrodorpath, file.Name);
                    if (File.Exists(filepath))
                    {
                        File.Copy(filepath, Path.Combine(tempPath, file.Name), true);
                        Log("CreateBackUp FileCopy = " + filepath);
                    }

                }
                return true;
            }
            catch (Exception)
            {
                error = true;
            }
            return false;
        }

        /// <summary>
        /// Copies the extracted tree over the install folder. After each failed copy it kills the
        /// client, increments errorCount and copies again, recursing if the retry also fails.
        /// Starting from 0: fail, retry at 1, fail, recurse, retry at 2, fail, recurse, retry at 3,
        /// fail, recurse. That last call finds errorCount at 3 and copies the backup back instead,
        /// so there are at most seven copies of the new files.
        /// </summary>
        private void ReplaceFile(string extractPath, string tempPath)
        {
            try
            {
                Log("ReplaceFile extractPath =" + extractPath + " tempPath = " + tempPath);
                string path = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "FenroDor", "OfficeChat");
                if (FenroDor)
                {
                    path = Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "FenroDor", "FenroDor For Windows");
                }
                Log("ReplaceFile Mainpath =" + path);
                // A missing install folder copies nothing and returns, and the constructor then
                // starts the client.
                if (Directory.Exists(path))
                {
                    DirectoryCopy(extractPath, path, true);
                    if (error)
                    {
                        if (errorCount < 3)
                        {
                            Log("ReplaceFile error Count=" + errorCount);
                            error = false;
                            errorCount++;
                            KillApplication();
                            DirectoryCopy(extractPath, path, true);
                            if (error)
                            {
                                Log("Again ReplaceFile error Count=" + errorCount);
                                ReplaceFile(extractPath, tempPath);
                                // Returns so that only the innermost call deletes the upgrade
                                // folder and restarts the client.
                                return;
                            }
                        }
                        else
                        {
                            error = false;
                            KillApplication();
                            Log("Again DirectoryCopy error Count=" + errorCount);
                            // The outcome of the restore is not checked; the upgrade folder is
                            // still deleted and the client started.
                            DirectoryCopy(tempPath, path, true);
                        }
                    }

                    string upgradepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + APPDATAFOLDER + @"\upgrade";
                    // Removing the package keeps the next run from installing it again; a failed
                    // delete is ignored.
                    try { Log("Delete upgrade Folder"); Directory.Delete(upgradepath, true); } catch { }
                    StartClientApplication();
                }
            }
            catch (Exception)
            {
                StartClientApplication();
                error = true;
            }
        }

        /// <summary>
        /// Launches the executable that matches the FenroDor flag. RunFile exits the process after
        /// a successful start; if the launch throws, RunFile returns and the Exit below still ends
        /// the process.
        /// </summary>
        private void StartClientApplication()
        {
            try
            {
                if (FenroDor)
                {
                    Log("Start FenroDor");
                    StartProcess(Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "FenroDor", "FenroDor For Windows", "DorteVan.exe"));
                }
                else
                {
                    Log("Start OfficeChat");
                    StartProcess(Path.Combine(Environment.GetEnvironmentVariable("LocalAppData"), "FenroDor", "OfficeChat", "Office Chat.exe"));
                }
                Log("Exit Upgradeexe");
                Environment.Exit(0);
            }
            catch (Exception ex)
            {
                Log("StartClientApplication error = " + ex.Message);
            }
        }

        void StartProcess(string file)
        {
            RunFile(file, false);
        }

        /// <summary>
        /// Copies recursively, creating destination folders as needed and overwriting existing
        /// files. Files only in the destination are left alone.
        /// </summary>
        private void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            try
            {
                // Get the subdirectories for the specified directory.
                DirectoryInfo dir = new DirectoryInfo(sourceDirName);
                DirectoryInfo[] dirs = dir.GetDirectories();
                if (!Directory.Exists(destDirName))
                {
                    Directory.CreateDirectory(destDirName);
                }

                // Get the files in the directory and copy them to the new location.
                FileInfo[] files = dir.GetFiles();
                foreach (FileInfo file in files)
                {
                    // A failed file is logged and flagged through error while the loop goes on
                    // with the remaining files, so one locked file does not stop the copy.
                    try
                    {
                        string temppath = Path.Combine(destDirName, file.Name);
                        file.CopyTo(temppath, true);
                        Log("sourceDirName file =" + file.Name);
                    }
                    catch (Exception ex)
                    {
                        Log("sourceDirName 1 file =" + file.Name);
                        Log("DirectoryCopy file = ex " + ex.Message);
                        error = true;
                    }
                }

                // If copying subdirectories, copy them and their contents to new location.
                if (copySubDirs)
                {
                    foreach (DirectoryInfo subdir in dirs)
                    {
                        string temppath = Path.Combine(destDirName, subdir.Name);
                        Log("sourceDirName DirectoryCopy =" + subdir.FullName);
                        DirectoryCopy(subdir.FullName, temppath, copySubDirs);
                    }
                }
            }
            catch (Exception ex)
            {
                Log("DirectoryCopy error =" + ex.Message);
                error = true;
            }
        }


        /// <summary>
        /// Shell execute opens the file through its associated program, which is how an .msi
        /// package can be started. After three seconds the whole process exits, so no caller code
        /// after a successful call runs.
        /// </summary>
        private void RunFile(string file, bool silet)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo()
                {
                    FileName = file,
                    UseShellExecute = true
                };
                Process process = new Process();
                process.StartInfo = info;
                process.Start();

                Thread.Sleep(3000);
                Environment.Exit(0);
            }
            catch (Exception)
            {
                error = true;
            }
        }

        void Log(string log)
        {
            try
            {
                // Writes to the per-run file named by logfileName inside the user's temp folder.
                string path = Path.Combine(Path.GetTempPath(), logfileName);

                if (!File.Exists(path))
                {
                    using (StreamWriter sw = new StreamWriter(path))
                    {
                        sw.WriteLine(log);
                    }
                    return;
                }
                using (StreamWriter sw = File.AppendText(path))
                {
                    sw.WriteLine(log);
                }
            }
            catch { }

        }

        /// <summary>
        /// Kills only the first process found with ApplicationName. In FenroDor mode it also kills
        /// the first sync process and waits three seconds only when one is found; otherwise it
        /// waits three seconds after the main kill.
        /// </summary>
        private void KillApplication()
        {
            Log("Kill Application ");
            try
            {
                var processes = Process.GetProcessesByName(ApplicationName);
                if (processes.Count() > 0)
                {
                    processes[0].Kill();
                    if (FenroDor)
                    {
                        Log("Kill FenroDorSync");
                        processes = Process.GetProcessesByName(ApplicationName_FenroDorSync);
                        if (processes.Count() > 0)
                        {
                            processes[0].Kill();
                            Thread.Sleep(3000);
                        }
                    }
                    else
                    {
                        Thread.Sleep(3000);
                    }
                    // The third process is killed only when the main client was running.
                    try
                    {
                        processes = Process.GetProcessesByName("zCleanUp");
                        if (processes.Count() > 0)
                        {
                            processes[0].Kill();
                        }
                    }
                    catch
                    { }
                }
                Log("Kill Application After Kill OfficeChatEXE= "); ;
            }
            catch (Exception ex)
            {
                Log("KillApplication = " + ex.Message);
                // Recurses on failure while killerror is below 3, giving four attempts in all. The
                // counter is reset only in UnzipFile, so retries used earlier in a run reduce the
                // budget left for later calls.
                if (killerror < 3)
                {
                    Log("KillApplication killerrorCount= " + killerror);
                    killerror++;
                    KillApplication();
                }
            }
        }

        /// <summary>
        /// Shared by the backup loop and ReplaceFile; UnzipFile resets it before each.
        /// </summary>
        int errorCount = 0;
        /// <summary>
        /// Counts KillApplication retries across calls until UnzipFile resets it.
        /// </summary>
        int killerror = 0;
    }

}
