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

        string ClientVersionDotString = "";

        string NewVersionDotString = "";
        
        string NewVersionDirString = "";

        string NewVersionFileString = "";

        // Declare
        aeroData.DataModel.ShopModel model;

        public string NewVersion
        {
            get { return NewVersionDotString; }
        }

        public string NewDotVersion
        {
            get { return ConvertToDotVersion(NewVersionDotString); }
        }

        public string NewVersionFileName
        {
            get { return NewVersionFileString; }
        }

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

        public void CheckForUpdates()
        {
            NewVersionDotString = "";
            string ClientVersionNumString = GetVersionNumFromString(ClientVersionDotString);
            string UpdatedVersionDotString = "";

            FTPTransfer ftp = new aeroInfo.FTPTransfer();
            string Dir = "exe";
            string[] DownloadFiles = ftp.GetFTPFileList(Dir);
            if (DownloadFiles == null) DownloadFiles = new string[0];
            foreach (string sDownFile in DownloadFiles)
            {
                string strUpdateFileName = "";
                bool bDone = GetDotVersionFromFileName(sDownFile, ref strUpdateFileName);
                string UpdatedVersionNumString = GetVersionNumFromString(strUpdateFileName);
                int compareResultI = String.Compare(UpdatedVersionNumString, UpdatedVersionDotString);
                if (compareResultI > 0)
                {
                    UpdatedVersionDotString = UpdatedVersionNumString;
                    NewVersionFileString = sDownFile;
                }
            }
            int compareResultI2 = String.Compare(UpdatedVersionDotString, ClientVersionNumString);
            if (compareResultI2 > 0)
            {
                NewVersionDotString = UpdatedVersionDotString;
            }

            Thread.Sleep(1000);
        }

        private string GetVersionNumFromString(string VersionsCodeString)
        {
            string VersionNumString = "";
            char[] strArray = VersionsCodeString.ToCharArray();
            foreach (char item in strArray)
            {
                char tmpChar = item;
                if ((tmpChar >= '0') && (tmpChar <= '9'))
                {
                    VersionNumString = VersionNumString + tmpChar;
                }
            }
            return VersionNumString;
        }

        private bool GetDotVersionFromFileName(string aFileName, ref string FileNameVersionCode)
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

        public bool CheckLocalVersionUpdate()
        {
            bool isVal = false;
            try
            {
                NewVersionFileString = "";
                string DownloadDotString = "";
                string ClientVersionNumString = GetVersionNumFromString(ClientVersionDotString);
                NewVersionDirString = Directory.GetCurrentDirectory();
                NewVersionDirString += @"\NewVersion\";

                bool isExists = Directory.Exists(NewVersionDirString);
                if (isExists)
                {
                    string[] VersionFiles = Directory.GetFiles(NewVersionDirString);
                    foreach (string NextVersionFile in VersionFiles)
                    {
                        string CheckVersionFilePath = "";

                        bool bDone = GetDotVersionFromFileName(Path.GetFileName(NextVersionFile), ref CheckVersionFilePath);
                        string CheckVersionNumString = GetVersionNumFromString(CheckVersionFilePath);

                        if ((String.Compare(CheckVersionNumString, DownloadDotString) > 0) &&
                            (String.Compare(CheckVersionNumString, ClientVersionNumString) > 0))
                        {
                            DownloadDotString = CheckVersionNumString;
                            NewVersionFileString = NextVersionFile;
                            NewVersionDotString = DownloadDotString;
                        }
                        else
                        {
                            File.Delete(NextVersionFile);
                        }
                    }

                    VersionFiles = Directory.GetFiles(NewVersionDirString);
                    if (VersionFiles.Length == 0)
                    {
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
