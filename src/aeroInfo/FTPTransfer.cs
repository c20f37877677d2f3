/*
 * Moves files between local folders and an FTP directory, and also fetches single files from any
 * WebRequest URI. The remote base is the FtpAddress setting, or the built-in address held in a
 * byte table when that setting is empty. The credentials come from two more byte tables, decoded
 * as ASCII on every request. DirPath sets where Download writes: InitForProdInfo points it at an
 * FTPDownload folder under the current directory, and InitForUpdateLauncher points it at a folder
 * the caller supplies, so one of them must run before Download. Transfers stream through small
 * buffers. Failures show a message box and come back as false or null instead of as exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

using System.Windows.Forms;

namespace aeroInfo
{
    public class FTPTransfer
    {
        string DirPath;
        /// <summary>
        /// Decodes the DirName, UserName and FtpPass byte tables into strings each time a request
        /// is built.
        /// </summary>
        ASCIIEncoding EnData = new ASCIIEncoding();

        public string DownloadDir
        {
            get { return DirPath; }
        }

        #region My ReadInfo Shop

        /// <summary>
        /// Used only when the FtpAddress setting is empty. Request URIs are formed by appending a
        /// file name directly to the decoded text.
        /// </summary>
        byte[] DirName = { (byte)0x66, (byte)0x74, (byte)0x70, (byte)0x3A,
                           (byte)0x2F, (byte)0x2F, (byte)0x32, (byte)0x30, (byte)0x33, (byte)0x2E, (byte)0x30, (byte)0x2E,
                           (byte)0x31, (byte)0x31, (byte)0x33, (byte)0x2E, (byte)0x32, (byte)0x34, (byte)0x2F, 
                           (byte)0x5F, (byte)0x6D, (byte)0x70, (byte)0x6C, (byte)0x65, (byte)0x74, (byte)0x5F, (byte)0x74, 
                           (byte)0x65, (byte)0x6D, (byte)0x70,
                           (byte)0x2F};

        byte[] FtpPass = { (byte)0x43, (byte)0x48, (byte)0x41, (byte)0x4E, (byte)0x47, (byte)0x45, (byte)0x5F, (byte)0x4D, (byte)0x45 };

        /// <summary>
        /// Combined with FtpPass into a NetworkCredential on each upload, download and listing
        /// request.
        /// </summary>
        byte[] UserName = { (byte)0x66, (byte)0x74, (byte)0x70, (byte)0x5F, (byte)0x75, (byte)0x73, (byte)0x65, (byte)0x72 };

        // the FTP address of the settings when set, else the built-in one
        string FtpDirName
        {
            get
            {
                // The setting is read anew on each access, so a changed address applies to the
                // next request without rebuilding this object.
                string address = AeroApp.AppSettings.Default.FtpAddress;
                return (address != "") ? address : EnData.GetString(DirName);
            }
        }

        /// <summary>
        /// Creates the FTPDownload folder and then points DirPath at it. If creation reported
        /// failure, DownLoadWebDir is "" and DirPath becomes "" too.
        /// </summary>
        public void InitForProdInfo()
        {
            InitTmpFTPDownloadDir();
            DirPath = DownLoadWebDir;
        }

        /// <summary>
        /// No folder is created here. Download opens its output with FileMode.Create, which throws
        /// if the folder is missing, so the caller must make sure it exists.
        /// </summary>
        public void InitForUpdateLauncher(string aDownloadWebDir)
        {
            DirPath = aDownloadWebDir;
        }

        /// <summary>
        /// Deletes the FTPDownload folder under the current directory, whichever folder DirPath was
        /// pointed at.
        /// </summary>
        public void Clear()
        {
            DeleteTmpFTPDownloadDir();
        }

        #endregion

        /// <summary>
        /// The path is rebuilt from the current directory on every call, so a change of working
        /// directory moves the target. Returns true when the folder already existed or was created.
        /// </summary>
        public bool InitTmpFTPDownloadDir()
        {
            DownLoadWebDir = Directory.GetCurrentDirectory();
            DownLoadWebDir += @"\FTPDownload\";

            bool isExists = Directory.Exists(DownLoadWebDir);
            if (!isExists)
            {
                DirectoryInfo DI = Directory.CreateDirectory(DownLoadWebDir);
                if (null == DI)
                {
                    DownLoadWebDir = "";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The upload counterpart of InitTmpFTPDownloadDir. It sets UploadWebDir, which
        /// UploadAllFTPFiles reads right after calling it.
        /// </summary>
        public bool InitTmpFTPUploadDir()
        {
            UploadWebDir = Directory.GetCurrentDirectory();
            UploadWebDir += @"\FTPUpload\";

            bool isExists = Directory.Exists(UploadWebDir);
            if (!isExists)
            {
                DirectoryInfo DI = Directory.CreateDirectory(UploadWebDir);
                if (null == DI)
                {
                    UploadWebDir = "";
                    return false;
                }
            }
            return true;
        }

        #region Public FTP Manager

        /// <summary>
        /// Recomputes the path instead of reusing the stored one, then deletes recursively. Returns
        /// false when the folder is absent or the delete throws, in which case the exception text
        /// goes to the console.
        /// </summary>
        public bool DeleteTmpFTPDownloadDir()
        {
            DownLoadWebDir = Directory.GetCurrentDirectory();
            DownLoadWebDir += @"\FTPDownload\";

            try
            {
                bool isExists = Directory.Exists(DownLoadWebDir);
                if (isExists)
                {
                    Directory.Delete(DownLoadWebDir, true);
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.Write(e.ToString() + "\n");
            }
            return false;
        }

        /// <summary>
        /// Same rules as DeleteTmpFTPDownloadDir, applied to the FTPUpload folder.
        /// </summary>
        public bool DeleteTmpFTPUploadDir()
        {
            UploadWebDir = Directory.GetCurrentDirectory();
            UploadWebDir += @"\FTPUpload\";

            try
            {
                bool isExists = Directory.Exists(UploadWebDir);
                if (isExists)
                {
                    Directory.Delete(UploadWebDir, true);
                    return true;
                }
            }
            catch (Exception e)
            {
                Console.Write(e.ToString() + "\n");
            }
            return false;
        }

        /// <summary>
        /// Dir is matched against the text after the last dot of each listed name, so "exe" fetches
        /// every remote file ending in ".exe". A null list means the listing failed and nothing is
        /// fetched. Each Download result is ignored.
        /// </summary>
        public void DownloadAllFTPFiles(string Dir)
        {
            string[] DownloadFiles = GetFTPFileList(Dir);
            if (DownloadFiles == null)
            {
                return;
            }

            foreach (string sDownFile in DownloadFiles)
            {
                Download(sDownFile);
            }
        }

        /// <summary>
        /// Uploads every top-level file in FTPUpload; sub-folders are not walked. An exception
        /// while reading the folder stops the loop and is shown in a message box.
        /// </summary>
        public void UploadAllFTPFiles()
        {
            InitTmpFTPUploadDir();

            try
            {
                DirectoryInfo TheFolder = new DirectoryInfo(UploadWebDir);
                FileInfo[] UploadFiles = TheFolder.GetFiles();
                string UploadFilePath = "";

                foreach (FileInfo NextFile in UploadFiles)
                {
                    // UploadWebDir already ends in a backslash, so the joined path holds two in a
                    // row, which Windows path handling accepts.
                    UploadFilePath = UploadWebDir + @"\" + NextFile.Name;
                    Upload(UploadFilePath);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "");
            }
        }
        #endregion

        #region Upload /
        /// <summary>
        /// The remote name is FtpDirName followed by the file's name. Errors are shown in a message
        /// box and never reach the caller, who gets no result.
        /// </summary>
        void Upload(string filepath)
        {
            FileInfo fileInf = new FileInfo(filepath);

            string uri = FtpDirName + fileInf.Name;
            FtpWebRequest reqFTP;
            reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(uri));
            reqFTP.Credentials = new NetworkCredential(EnData.GetString(UserName), EnData.GetString(FtpPass));
            reqFTP.KeepAlive = false;
            reqFTP.Method = WebRequestMethods.Ftp.UploadFile;
            reqFTP.UseBinary = true;

            // the size of the file to upload
            reqFTP.ContentLength = fileInf.Length;
            int buffLength = 2048;
            byte[] buff = new byte[buffLength];

            int contentLen;
            FileStream fs = null;
            Stream strm = null;

            try
            {
                fs = fileInf.OpenRead();
                strm = reqFTP.GetRequestStream();
                // Copies in chunks of up to 2048 bytes until Read returns 0 at end of file. Only
                // the bytes actually read are written each time.
                contentLen = fs.Read(buff, 0, buffLength);
                while (contentLen != 0)
                {
                    strm.Write(buff, 0, contentLen);
                    contentLen = fs.Read(buff, 0, buffLength);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "");
            }
            finally
            {
                if (strm != null) strm.Close();
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                }
            }
        }
        #endregion

        #region DownLoad /
        /// <summary>
        /// Fetches FtpDirName + FilePath into DirPath + "/" + FilePath; for example, DirPath
        /// "C:\app\NewVersion\" and "a.exe" give "C:\app\NewVersion\/a.exe". Returns false after
        /// any exception, once the message box is shown. A file created before the failure is left
        /// in place.
        /// </summary>
        public bool Download(string FilePath)
        {
            bool isSuccessful = true;
            string uri = FtpDirName + FilePath;
            FtpWebRequest reqFTP;

            FileStream outputStream = null;
            Stream ftpStream = null;
            FtpWebResponse response = null;

            string PathName = DirPath + @"/" + FilePath;
            try
            {
                reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(uri));
                reqFTP.Method = WebRequestMethods.Ftp.DownloadFile;
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(EnData.GetString(UserName), EnData.GetString(FtpPass));
                reqFTP.KeepAlive = false;

                response = (FtpWebResponse)reqFTP.GetResponse();
                ftpStream = response.GetResponseStream();
                // FileMode.Create overwrites an existing local file of the same name.
                outputStream = new FileStream(PathName, FileMode.Create, FileAccess.Write);
                int bufferSize = 2048;
                int readCount;
                byte[] buffer = new byte[bufferSize];

                readCount = ftpStream.Read(buffer, 0, bufferSize);
                while (readCount > 0)
                {
                    outputStream.Write(buffer, 0, readCount);
                    readCount = ftpStream.Read(buffer, 0, bufferSize);
                }
            }
            catch (Exception ex)
            {
                isSuccessful = false;
                MessageBox.Show(ex.Message, "");
            }
            finally
            {
                // Errors while closing are swallowed, so they cannot change isSuccessful after the
                // transfer itself went through.
                try
                {
                    if (ftpStream != null) ftpStream.Close();
                    if (outputStream != null) outputStream.Close();
                    if (response != null) response.Close();
                }
                catch (System.SystemException ) { }
            }

            return isSuccessful;
        }
        #endregion

        #region Get List /
        /// <summary>
        /// Always lists the base directory; sDir only filters the result. A name is kept when its
        /// last dot-separated part equals sDir exactly, so "x_v_3.exe" splits into ["x_v_3", "exe"]
        /// and matches "exe". Names with no dot are skipped.
        /// </summary>
        public string[] GetFTPFileList(string sDir)
        {
            string[] downloadFiles;

            StringBuilder result = new StringBuilder();
            FtpWebRequest reqFTP;

            StreamReader reader = null;
            WebResponse response = null;

            try
            {
                reqFTP = (FtpWebRequest)WebRequest.Create(new Uri(FtpDirName));
                reqFTP.UseBinary = true;
                reqFTP.Credentials = new NetworkCredential(EnData.GetString(UserName), EnData.GetString(FtpPass));
                reqFTP.Method = WebRequestMethods.Ftp.ListDirectory;
                reqFTP.KeepAlive = false;

                response = reqFTP.GetResponse();
                reader = new StreamReader(response.GetResponseStream());
                string line = reader.ReadLine();
                while (line != null)
                {
                    string[] sTmpLine = line.Split(new char[] { '.' });
                    if (sTmpLine.Length > 1)
                    {
                        if (sTmpLine[sTmpLine.Length - 1] == sDir)
                        {
                            result.Append(line);
                            result.Append("\n");
                        }
                    }
                    line = reader.ReadLine();
                }

                // Drops the trailing newline. Splitting with RemoveEmptyEntries then yields an
                // empty array when nothing matched, so null is returned only after an exception.
                if (result.Length > 0) result.Remove(result.ToString().LastIndexOf('\n'), 1);
                downloadFiles = result.ToString().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "");
                downloadFiles = null;
            }
            finally
            {
                if (reader != null) reader.Close();
                if (response != null) response.Close();
            }

            return downloadFiles;
        }
        #endregion

        public static string DownloadWebFile(string startupPath, string localRemoteInfoFileURI)
        {
            string downFileUri = localRemoteInfoFileURI;
            string[] strTmp;
            strTmp = downFileUri.Split(new char[] { '.' });
            string downFile = "update.xml";
            if (strTmp.Length > 1)
            {
                downFile = strTmp[strTmp.Length - 1];
            }

            Stream outputStream = null;
            Stream downloadStream = null;
            string downFilePath = startupPath + "." + downFile;
            try
            {
                WebRequest request = WebRequest.Create(localRemoteInfoFileURI);
                WebResponse response = request.GetResponse();
                downloadStream = response.GetResponseStream();

                outputStream = File.Create(downFilePath);

                int bufferSize = 1024 * 8;
                byte[] buffer = new byte[bufferSize];
                int bytesRead;

                while ((bytesRead = downloadStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outputStream.Write(buffer, 0, bytesRead);
                }
            }
            catch (Exception ex)
            {
                // For the error message, the last '/'-separated segment of the URI is taken as the
                // file name and appended to the exception text.
                strTmp = localRemoteInfoFileURI.Split(new char[] { '/' });

                string strFileName = "";
                if (strTmp.Length >= 1)
                {
                    strFileName = strTmp[strTmp.Length - 1];
                }

                MessageBox.Show(ex.Message + "" + strFileName, "");
            }
            finally
            {
                if (downloadStream != null) downloadStream.Close();
                if (outputStream != null) outputStream.Close();
            }

            return downFilePath;
        }

        #region My Variables Install
        /// <summary>
        /// Set by the Init and Delete methods above; it holds "" after a creation that reported
        /// failure.
        /// </summary>
        string DownLoadWebDir = "";

        string UploadWebDir = "";
        #endregion

    }
}
