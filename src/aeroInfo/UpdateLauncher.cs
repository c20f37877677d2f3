/*
 * Finds, fetches and launches a newer client installer. Init reads the running version from the
 * model's home element and prepares a NewVersion folder under the current directory.
 * CheckForUpdates picks the highest-versioned ".exe" file on the FTP server, and
 * DownloadNewVersion saves it into that folder, replacing the remote name with the local path.
 * CheckLocalVersionUpdate instead keeps the newest installer already in the folder and deletes the
 * rest. StartUpdate runs whatever file NewVersionFileString names. Versions are reduced to their
 * digits and compared as strings with String.Compare.
 */
using aeroData.DataModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Forms;

namespace aeroInfo
{
    public class UpdateLauncher
    {
        #region public Update

        /// <summary>
        /// The client's dotted version from Init; its digits are extracted before each comparison.
        /// </summary>
        string ClientVersionDotString = "";

        /// <summary>
        /// The digit-only number of a version found newer than the client; "" means none was found.
        /// </summary>
        string NewVersionNumString = "";
        
        /// <summary>
        /// Path of the NewVersion folder, ending in a backslash.
        /// </summary>
        string NewVersionDirString = "";

        /// <summary>
        /// Holds a remote file name after CheckForUpdates and a full local path after
        /// DownloadNewVersion or CheckLocalVersionUpdate; "" when there is none.
        /// </summary>
        string NewVersionFileString = "";

        // Declare
        aeroData.DataModel.ShopModel model;

        public string NewVersion
        {
            get { return NewVersionNumString; }
        }

        public string NewDotVersion
        {
            // For example, "123" becomes "1.2.3".
            get { return ConvertToDotVersion(NewVersionNumString); }
        }

        public string NewVersionFileName
        {
            get { return NewVersionFileString; }
        }

        /// <summary>
        /// Creates the NewVersion folder first in every case. Returns true only when the model has
        /// a home element with a non-empty AssemblyVersion.
        /// </summary>
        public bool Init(ShopModel aClientModel)
        {
            bool result = false;
            model = aClientModel;
            string tmpVersionStr = "";
            InitNewVersionDir();
            if ((model != null) && (model.HomeElement != null))
            {
                tmpVersionStr = model.HomeElement.AssemblyVersion;
            }

            if (tmpVersionStr != "")
            {
                ClientVersionDotString = tmpVersionStr;
                result = true;
            }
            return result;
        }

        #region NewVersionDir
        /// <summary>
        /// Exceptions from creation are swallowed and the method still returns true.
        /// </summary>
        public bool InitNewVersionDir()
        {
            NewVersionDirString = Directory.GetCurrentDirectory();
            NewVersionDirString += @"\NewVersion\";
            try
            {
                bool isExists = Directory.Exists(NewVersionDirString);
                if (!isExists)
                {
                    DirectoryInfo DI = Directory.CreateDirectory(NewVersionDirString);
                    if (null == DI)
                    {
                        NewVersionDirString = "";
                        return false;
                    }
                }
            }
            catch (System.SystemException)
            { }
            return true;
        }

        /// <summary>
        /// Returns false when the folder is missing or deletion throws.
        /// </summary>
        public bool DeleteNewVersionDir()
        {
            NewVersionDirString = Directory.GetCurrentDirectory();
            NewVersionDirString += @"\NewVersion\";

            try
            {
                bool isExists = Directory.Exists(NewVersionDirString);
                if (isExists)
                {
                    Directory.Delete(NewVersionDirString, true);
                    return true;
                }
            }
            catch (System.Exception)
            {
            }
            return false;
        }
        #endregion

        /// <summary>
        /// A failed listing counts as an empty list. NewVersionFileString takes the highest server
        /// file even when it is not newer than the client, but NewVersionNumString is set only when
        /// it is newer. Example: client "1.0.2" becomes "102", and "app_v_103.exe" yields "103",
        /// which exceeds it.
        /// </summary>
        public void CheckForUpdates()
        {
            NewVersionNumString = "";
            string ClientVersionNumString = GetVersionNumFromString(ClientVersionDotString);
            string NewestVersionNumString = "";

            FTPTransfer ftp = new aeroInfo.FTPTransfer();
            string Dir = "exe";
            string[] DownloadFiles = ftp.GetFTPFileList(Dir);
            if (DownloadFiles == null) DownloadFiles = new string[0];
            foreach (string sDownFile in DownloadFiles)
            {
                string strUpdateVersionCode = "";
                GetVersionCodeFromFileName(sDownFile, ref strUpdateVersionCode);
                string UpdatedVersionNumString = GetVersionNumFromString(strUpdateVersionCode);
                // Any non-empty number beats the initial "", so the first parsable name is taken,
                // and names that yield "" never win. Comparison goes character by character: "109"
                // sorts above "1010" because '9' follows '1'.
                int compareResultI = String.Compare(UpdatedVersionNumString, NewestVersionNumString);
                if (compareResultI > 0)
                {
                    NewestVersionNumString = UpdatedVersionNumString;
                    NewVersionFileString = sDownFile;
                }
            }
            int compareResultI2 = String.Compare(NewestVersionNumString, ClientVersionNumString);
            if (compareResultI2 > 0)
            {
                NewVersionNumString = NewestVersionNumString;
            }

            // Blocks the calling thread for one second after the check.
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Keeps only ASCII digits, in order: "1.2.10" becomes "1210", and a string without digits
        /// gives "".
        /// </summary>
        private string GetVersionNumFromString(string VersionsCodeString)
        {
            string VersionNumString = "";
            char[] strArray = VersionsCodeString.ToCharArray();
            foreach (char item in strArray)
            {
                if ((item >= '0') && (item <= '9'))
                {
                    VersionNumString = VersionNumString + item;
                }
            }
            return VersionNumString;
        }

        /// <summary>
        /// Requires exactly one dot and at least three underscore parts before it, then returns the
        /// last part: "app_v_103.exe" gives "103", while "app_103.exe" fails and leaves the ref
        /// value unchanged. Callers ignore the return value.
        /// </summary>
        private bool GetVersionCodeFromFileName(string aFileName, ref string FileNameVersionCode)
        {
            bool result = false;
            string[] strArray;
            strArray = aFileName.Split(new char[] { '.' });
            if (strArray.Length == 2)
            {
                strArray = strArray[0].Split(new char[] { '_' });
                if (strArray.Length > 2)
                {
                    FileNameVersionCode = strArray[strArray.Length - 1];
                    result = true;
                }
            }
            return result;
        }
        
        /// <summary>
        /// FTPTransfer writes into the NewVersion folder. Its Clear deletes only the FTPDownload
        /// folder, so the downloaded installer survives. On any failure NewVersionFileString
        /// becomes "", which StartUpdate treats as nothing to run.
        /// </summary>
        public void DownloadNewVersion()
        {
            bool isGood = false;
            FTPTransfer ftp = new FTPTransfer();
            ftp.InitForUpdateLauncher(NewVersionDirString);
            isGood = ftp.Download(NewVersionFileString);
            ftp.Clear();

            if (isGood)
            {
                string tmpfile = NewVersionDirString + @"\" + NewVersionFileString;
                if (File.Exists(tmpfile))
                {
                    NewVersionFileString = tmpfile;
                }
                else
                {
                    isGood = false;
                }
            }
            if (!isGood)
            {
                NewVersionFileString = "";
            }
        }

        /// <summary>
        /// A file is kept when it beats both the best found so far and the client; otherwise it is
        /// deleted. With the client at "102", files "103" then "105" are both kept and "105" is
        /// chosen, but "105" then "103" deletes "103". Any exception gives false.
        /// </summary>
        public bool CheckLocalVersionUpdate()
        {
            bool isVal = false;
            try
            {
                NewVersionFileString = "";
                string DownloadNumString = "";
                string ClientVersionNumString = GetVersionNumFromString(ClientVersionDotString);
                NewVersionDirString = Directory.GetCurrentDirectory();
                NewVersionDirString += @"\NewVersion\";

                bool isExists = Directory.Exists(NewVersionDirString);
                if (isExists)
                {
                    string[] VersionFiles = Directory.GetFiles(NewVersionDirString);
                    foreach (string NextVersionFile in VersionFiles)
                    {
                        string CheckVersionCode = "";

                        GetVersionCodeFromFileName(Path.GetFileName(NextVersionFile), ref CheckVersionCode);
                        string CheckVersionNumString = GetVersionNumFromString(CheckVersionCode);

                        if ((String.Compare(CheckVersionNumString, DownloadNumString) > 0) &&
                            (String.Compare(CheckVersionNumString, ClientVersionNumString) > 0))
                        {
                            DownloadNumString = CheckVersionNumString;
                            NewVersionFileString = NextVersionFile;
                            NewVersionNumString = DownloadNumString;
                        }
                        else
                        {
                            File.Delete(NextVersionFile);
                        }
                    }

                    VersionFiles = Directory.GetFiles(NewVersionDirString);
                    if (VersionFiles.Length == 0)
                    {
                        // Non-recursive delete, reached only when no files remain.
                        Directory.Delete(NewVersionDirString);
                    }
                }
                if ((NewVersionFileString != "") && (File.Exists(NewVersionFileString)))
                {
                    isVal = true;
                }
            }
            catch (System.SystemException)
            {
                isVal = false;
            }
            return (isVal);
        }

        /// <summary>
        /// Returns true once the process starts; a missing file or a start failure gives false.
        /// </summary>
        public bool StartUpdate()
        {
            bool isVal = false;
            try
            {
                if ((NewVersionFileString != "") && (File.Exists(NewVersionFileString)))
                {
                    Process tmpProcess = new Process();
                    tmpProcess.StartInfo.FileName = NewVersionFileString;
                    tmpProcess.Start();
                    isVal = true;
                }
            }
            catch (System.SystemException)
            {
                isVal = false;
            }
            return isVal;
        }

        /// <summary>
        /// Puts a dot between every pair of characters, so multi-digit parts are not kept together;
        /// "" gives "".
        /// </summary>
        public string ConvertToDotVersion(string value)
        {
            StringBuilder builder = new StringBuilder();
            char[] chars = value.ToCharArray();

            for (int i = 0; i < chars.Length; i++)
            {
                builder.Append(chars[i]);

                if (i < chars.Length - 1)
                    builder.Append('.');
            }
            return builder.ToString();
        }

        #endregion
    }
}
