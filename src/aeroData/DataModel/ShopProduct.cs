/*
 * Holds the state of one shop product as a bindable model: version data, activation keys,
 * protection status, data-server state and the files found under the product folder. Setters raise
 * change notifications for their own property and for some properties whose getters derive from
 * the same field, so computed texts and icon paths get re-read. The activation status depends on
 * the order in which KeyRegActProd, IsActivationKeyEnabled and KeyBlobActProd are assigned. Each
 * assignment of PrStatus also sets the foreground color and protection text from two parallel
 * static arrays. The Find methods resolve the folder through CheckExistProductPath and store what
 * they scan in properties, and Uninstall parses the stored uninstall command and starts it.
 */
using System;
using System.Linq;

namespace aeroData.DataModel
{
    public class ShopProduct : ShopElement
    {

        /// <summary>
        /// Protection texts indexed by the integer value of PR_ACT_STATES. Both the PrStatus and
        /// ProtectState setters rely on this array and sForegroundCols having an entry at the same
        /// position for each state.
        /// </summary>
        public static string[] sProtectStates = {
            "Protection Key",
            "Valid",
            "Non valid",
            "Error",
            "Undefined"
        };

        /// <summary>
        /// Foreground color strings parallel to sProtectStates: entry i is the color shown for the
        /// state at index i.
        /// </summary>
        public static string[] sForegroundCols = {
            "#FF000000",
            "#FF006400",
            "#FFB22222",
            "#FF000080",
            "#FFB22222"
        };

        string productPath = "";
        string articleNumber = "";
        string manufacturerName = "";
        string keyLocalProd = "";
        string keyRegActProd = "";
        string keyNewActProd = "";
        string keyBlobLocalProd = "";
        string keyBlobActProd = "";
        PR_FS_TYPE fsType;
        string fsPath = "";
        string version = "";
        string newVersion = "";
        bool isFindNewVersion;
        string release = ""; 
        PR_BSHOP bShop = PR_BSHOP.PR_BSHOP_TELREBEX;
        string serialNumber = "";
        string subCategory = "";
        string newDataState = "";
        string newDataStateLong = "";
        string newDataStateIconPath;
        bool isActivationKeyEnabled;
        string protectState = "";
        PR_ACT_STATES prStatus;
        string aesTrafficFile = "";
        string[] pdfFiles;
        string[] exeFiles;
        string protectStateIconPath = "";
        bool isUninstallBtnEnabled;
        string productUninstallFile = "";

        public ShopProduct(string name)
            : this(name, null)
        {
        }

        public ShopProduct(string name, ShopElement parent)
            : base(name, parent)
        {
            ElementType = "";
        }

        public PR_FS_TYPE FSType
        {
            get { return fsType; }
            set { fsType = value; }
        }

        /// <summary>
        /// Checks the substrings in order with a case-sensitive IndexOf, so a path containing both
        /// resolves to the first match, and a path with neither gives UNDEF.
        /// </summary>
        void DetectFSType(string path)
        {
            if (path.IndexOf("FSX") != -1)
            {
                FSType = PR_FS_TYPE.FSXVersion;
                return; 
            }
            if (path.IndexOf("FS9") != -1)
            {
                FSType = PR_FS_TYPE.FS9Version;
                return; 
            }
            FSType = PR_FS_TYPE.UNDEF;
        }

        public string FSPath
        {
            get { return fsPath; }
            // Assigning the path also recomputes FSType, so FSType follows the last path set
            // unless it is overwritten directly afterwards.
            set { fsPath = value; DetectFSType(value); }
        }

        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        public string OutVersion
        {
            // Wraps a non-empty version in parentheses for display, for example "2.1" becomes
            // "(2.1)", while an empty version stays "".
            get { return (version != "") ? "(" + version + ")": ""; }
        }

        public string NewVersion
        {
            get { return newVersion; }
            set
            {
                newVersion = value;
                System.Version newVer, oldVer;
                // When both strings parse as System.Version the comparison is numeric, so "1.10"
                // counts as newer than "1.9". Otherwise plain string comparison is used, under
                // which "1.10" sorts before "1.9".
                if (System.Version.TryParse(newVersion, out newVer) && System.Version.TryParse(version, out oldVer))
                    isFindNewVersion = newVer > oldVer;
                else
                    isFindNewVersion = newVersion.CompareTo(version) > 0;
                // Only a newer version sets the marker; an older or equal one leaves
                // ElementNewInfo and its tooltip as they were, although the notifications are
                // still raised.
                if (isFindNewVersion)
                {
                    ElementNewInfo = "+";
                    ElementNewInfoToolTip = "";
                }
                OnPropertyChanged("NewVersion");
                OnPropertyChanged("ElementNewInfo");
                OnPropertyChanged("ElementNewInfoToolTip");
            }
        }

        public string OutNewVersion
        {
            get { return (newVersion != "") ? "(" + newVersion + ")" : ""; }
        }

        public bool IsFindNewVersion
        {
            get { return isFindNewVersion; }
        }

        public string Release
        {
            get { return release; }
            set
            {
                release = value;
                // Null is stored as "", so readers of Release never see null.
                if (release == null)
                    release = "";
            }
        }

        public PR_BSHOP BShop
        {
            get { return bShop; }
            set { bShop = value; }
        }

        public bool IsBShopOther
        {
            get { return bShop == PR_BSHOP.PR_BSHOP_OTHER; }
            set
            { 
                // Setting false leaves bShop unchanged but still raises the BShopString
                // notification; only true switches the value.
                if (value)
                    bShop = PR_BSHOP.PR_BSHOP_OTHER;
                OnPropertyChanged("BShopString");
            }
        }

        public bool IsBShopTelrebex
        {
            get { return bShop == PR_BSHOP.PR_BSHOP_TELREBEX; }
            set
            {
                if (value)
                    bShop = PR_BSHOP.PR_BSHOP_TELREBEX;
                OnPropertyChanged("BShopString");
            }
        }

        public string BShopString
        {
            get 
            { 
                String retVal = "";
                // The undefined and other cases both yield "", so only the one named shop produces
                // visible text.
                switch (bShop)
                {
                    case PR_BSHOP.PR_BSHOP_UNDEF:
                        retVal = "";
                        break;
                    case PR_BSHOP.PR_BSHOP_OTHER:
                        retVal = "";
                        break;
                    case PR_BSHOP.PR_BSHOP_TELREBEX:
                        retVal = "Telrebex";
                        break;
                }
                return retVal; 
            }
        }

        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; OnPropertyChanged("SerialNumber"); }
        }

        public string SubCategory
        {
            get { return subCategory; }
            set { subCategory = value; OnPropertyChanged("SubCategory"); }
        }

        public string NewDataState
        {
            get { return newDataState; }
            set 
 	        {
                newDataState = value;
                // Null is coerced to "" because the dependent getters below treat "" as the
                // no-error state.
                newDataState = (newDataState == null) ? "" : newDataState;
                OnPropertyChanged("NewDataState");
                OnPropertyChanged("NewDataStateLong");
                OnPropertyChanged("NewDataStateIconPath");
                OnPropertyChanged("IsNewDataStateFail");
            }
        }

        public string NewDataStateLong
        {
            get
            { 
                // Recomputed from newDataState on every read, so a value assigned through the
                // setter is replaced by the next get.
                if (newDataState != "")
                    newDataStateLong = aeroLang.MultiLanguageProvider.Instance.GetValue("Remote/Server_Not_Found", "");
                else
                    newDataStateLong = "";
                return newDataStateLong; 
            }

            set
            {
                newDataStateLong = value;
                OnPropertyChanged("NewDataStateLong");
            }
        }

        public string NewDataStateIconPath
        {
            get
            {
                // The icon folder is resolved against the process's current working directory at
                // the time of the read, not at construction.
                string RootPath = System.IO.Directory.GetCurrentDirectory() + "\\Icons\\";
                if (newDataState == "")
                    newDataStateIconPath = RootPath + "ok.png";
                else
                    newDataStateIconPath = RootPath + "error.ico";
                return newDataStateIconPath;
            }

            set
            {
                newDataStateIconPath = value;
                OnPropertyChanged("NewDataStateIconPath");
            }
        }

        public bool IsNewDataStateFail
        {
            get
            {
                // True whenever newDataState is non-empty; the setter ignores its value and only
                // re-raises the notification.
                bool retVal = true;
                if (newDataState == "")
                    retVal = false;
                return retVal;
            }
            set
            {
                OnPropertyChanged("IsNewDataStateFail");
            }
        }

        public bool IsActivationKeyEnabled
        {
            get { return isActivationKeyEnabled; }
            set 
            { 
                isActivationKeyEnabled = value;
                // Enabling forces the status to OK, while disabling leaves the current status as
                // it is, so setting this after KeyBlobActProd overrides the status that setter
                // computed.
                if (isActivationKeyEnabled)
                    PrStatus = PR_ACT_STATES.PR_OK;
            }
        }

        public string KeyLocalProd
        {
            get { return keyLocalProd; }
            set { keyLocalProd = value; OnPropertyChanged("KeyLocalProd"); }
        }

        public string KeyBlobLocalProd
        {
            get { return keyBlobLocalProd; }
            set { keyBlobLocalProd = value; OnPropertyChanged("KeyBlobLocalProd"); }
        }

        public string KeyNewActProd
        {
            get { return keyNewActProd; }
            set { keyNewActProd = value; OnPropertyChanged("KeyNewActProd"); }
        }

        public string KeyBlobActProd
        {
            get { return keyBlobActProd; }
            set
            {
                keyBlobActProd = value;
                // Null or empty input only stores the value and leaves PrStatus unchanged.
                if (value != "" && value != string.Empty && value != null)
                {
                    if (IsActivationKeyEnabled)
                    {
                        // Compares against the registered key, so KeyRegActProd must already be
                        // assigned. For example, with the registered key "A", activation enabled
                        // and a blob of "A", the status becomes OK, and a blob of "B" requires
                        // reactivation.
                        if (keyBlobActProd == keyRegActProd)
                            PrStatus = PR_ACT_STATES.PR_OK;
                        else
                            PrStatus = PR_ACT_STATES.PR_REQUIRES_REACTIVATION;
                    }
                    else
                    {
                        PrStatus = PR_ACT_STATES.PR_REQUIRES_REACTIVATION;
                    }
                }

                OnPropertyChanged("KeyBlobActProd");
            }
        }

        public string KeyRegActProd
        {
            get { return keyRegActProd; }
            set
            {
                keyRegActProd = value;
                // An empty key means not activated, null means undefined, and any other value
                // requires reactivation. Assigning this after KeyBlobActProd therefore discards an
                // OK status computed there.
                if (keyRegActProd == "")
                    PrStatus = PR_ACT_STATES.PR_NOT_ACTIVATED;
                    else
                if (keyRegActProd == null)
                    PrStatus = PR_ACT_STATES.PR_UNDEFINED;
                else
                if (keyRegActProd != "")
                        PrStatus = PR_ACT_STATES.PR_REQUIRES_REACTIVATION;
                else
                        PrStatus = PR_ACT_STATES.PR_UNDEFINED;
                OnPropertyChanged("KeyRegActProd");
            }
        }

        public string ProductName
        {
            get { return elementName; }
            set { elementName = value; OnPropertyChanged("ProductName"); }
        }

        public string HerstellerName
        {
            get { return manufacturerName; }
            set { manufacturerName = value; OnPropertyChanged("HerstellerName"); }
        }

        public ShopCategory ParentCategory
        {
            // The cast throws InvalidCastException if the parent is some other ShopElement type; a
            // null parent returns null.
            get { return (ShopCategory)parentElement; }
            set { parentElement = value; OnPropertyChanged("ParentCategory"); }
        }

        public string ProductPath
        {
            get { return productPath; }
            set { productPath = value; OnPropertyChanged("ProductPath"); }
        }

        public string ArticleNumber
        {
            get { return articleNumber; }
            set { articleNumber = value; OnPropertyChanged("ArticleNumber"); }
        }

        // check if product path exists
        public bool CheckExistProductPath()
        {
            // If ProductPath does not exist, this falls back to FSPath plus the product name, for
            // example "C:\Sim" and "Plane" give "C:\Sim\Plane". A hit is written back to
            // ProductPath, so later calls succeed on the first test.
            bool retVal = false;
            if (System.IO.Directory.Exists(ProductPath) == true)
                retVal = true;
            else
            {
                string fpath = FSPath + "\\" + ProductName;
                if (System.IO.Directory.Exists(fpath) == true)
                {
                    ProductPath = fpath;
                    retVal = true;
                }
            }

            return retVal;
        }

        // find aestraffic file
        public string AESTrafficFile
        {
            get { return aesTrafficFile; }
            set 
            {
                aesTrafficFile = value;
                // A non-empty file sets the flag, but an empty one never clears it, so a flag set
                // by an earlier search stays set.
                if (aesTrafficFile != "")
                    IsFindAESTrafficFile = true;
                OnPropertyChanged("AESTrafficFile");
            }
        }

        public void FindAESTrafficFile()
        {
            string trafficFile = "";
            try
            {
                if (CheckExistProductPath())
                {
                    System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(ProductPath);
                    System.IO.FileInfo[] Files = d.GetFiles("*.AES");
                    // Each match overwrites the previous one, so only the last file returned by
                    // GetFiles is kept.
                    foreach (System.IO.FileInfo file in Files)
                    {
                        trafficFile = ProductPath + "\\" + file.Name;
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                System.Console.WriteLine(e.ToString());
            }

            AESTrafficFile = trafficFile;
        }

        // find pdf files
        public string[] PDFFiles
        {
            get { return pdfFiles; }
            set
            {
                pdfFiles = value;
                // Like the traffic file flag, this is only ever set to true here and is not reset
                // when the array is empty.
                if (pdfFiles.Length > 0)
                    IsFindManualFile = true;
                OnPropertyChanged("PDFFiles");
            }
        }

        /// <summary>
        /// Appends the full path of each PDF in the folder, followed by ';', to the accumulated
        /// string. It then recurses only into subfolders whose name is exactly "Anleitung", in
        /// case-sensitive form, so other subfolders are never searched.
        /// </summary>
        string RecurseFillPDFName(System.IO.DirectoryInfo fpath, string pfiles)
        {
            string path = "";
            System.IO.FileInfo[] files = fpath.GetFiles("*.pdf");
            foreach (System.IO.FileInfo f in files)
            {
                path = fpath.FullName + "\\" + f.Name + ";";
                pfiles += path;
            }

            System.IO.DirectoryInfo[] a = fpath.GetDirectories();
            foreach (System.IO.DirectoryInfo dir in a)
            {
                if (dir.Name.Equals("Anleitung") == true)
                    pfiles = RecurseFillPDFName(dir, pfiles);
            }

            return pfiles;
        }

        public void FindPDFFiles()
        {
            string pdfst = "";
            try
            {
                if (CheckExistProductPath())
                {
                    System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(ProductPath);
                    pdfst = RecurseFillPDFName(d, pdfst);
                }
            }
            catch (System.IO.IOException e)
            {
                System.Console.WriteLine(e.ToString());
            }

            // The trailing ';' after the last path leaves an empty piece, which RemoveEmptyEntries
            // drops; with no PDFs the result is an empty array.
            string[] t = pdfst.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            PDFFiles = t;
        }

        // exe file
        public string[] EXEFiles
        {
            get { return exeFiles; }
            set
            {
                exeFiles = value;
                OnPropertyChanged("EXEFiles");
            }
        }

        /// <summary>
        /// Searches only the top folder, without recursion, and skips any entry that equals the
        /// AESTrafficFile value held at the time of the call.
        /// </summary>
        string FillEXENames(System.IO.DirectoryInfo fpath)
        {
            string path = "";
            string apath = "";
            System.IO.FileInfo[] files = fpath.GetFiles("*.exe");
            foreach (System.IO.FileInfo f in files)
            {
                apath = fpath.FullName + "\\" + f.Name;
                if (apath != AESTrafficFile)
                    path = path + apath + ";";
            }

            return path;
        }

        public void FindEXEFiles()
        {
            string exestr = "";
            try
            {
                if (CheckExistProductPath())
                {
                    System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(ProductPath);
                    exestr = FillEXENames(d);
                }
            }
            catch (System.IO.IOException e)
            {
                System.Console.WriteLine(e.ToString());
            }

            string[] t = exestr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            EXEFiles = t;
        }

        public override void InformCultureChanged()
        {
 	        base.InformCultureChanged();
            // ProtectState is re-raised because its getter looks the text up through the language
            // provider, which depends on the current culture.
            OnPropertyChanged("IsProtectKey");
            OnPropertyChanged("ProtectState");
        }

        public PR_ACT_STATES PrStatus
        {
            get{ return prStatus; }
            set 
            {
                // The integer value of the state indexes both static arrays. Through the
                // ProtectState setter, this also re-derives prStatus from the matching text, which
                // lands on the same index before the field is set here.
                ElementForeground = sForegroundCols[(int)value];
                ProtectState = sProtectStates[(int)value];
                this.prStatus = value; 
                OnPropertyChanged("PrStatus");
                OnPropertyChanged("IsProtectKey");
                OnPropertyChanged("ProtectStateIconPath");
            }
        }

        public string ProtectState
        {
            get 
            {
                // The stored untranslated text is passed to GetValue under the key "Protect_State"
                // on every read.
                string retVal = aeroLang.MultiLanguageProvider.Instance.GetValue("Protect_State", protectState);
                return retVal; 
            }

            set
            {
                int i = 0;

                if (value == null)
                    value = "";
    
                // A value found in sProtectStates also sets prStatus and the color for that index
                // directly, without raising the PrStatus notifications. Any other value only
                // changes the stored text.
                foreach (string s in sProtectStates)
                {
                    if (s == value)
                    {
                        prStatus = (PR_ACT_STATES)i;
                        ElementForeground = sForegroundCols[i];
                        break;
                    }

                    i++;
                }

                protectState = value;
                OnPropertyChanged("ProtectState");
            }
        }

        public string ProtectStateIconPath
        {
            get
            {
                string RootPath = System.IO.Directory.GetCurrentDirectory() + "\\Icons\\";
                // For a status not listed here, the default branch returns whatever path was
                // cached last, initially "".
                switch (prStatus)
                {
                    case PR_ACT_STATES.PR_UNDEFINED:
                        protectStateIconPath = RootPath + "Key_Undefined._32x32x32.png";
                        break;
                    case PR_ACT_STATES.PR_NOT_ACTIVATED:
                        protectStateIconPath = RootPath + "Key_Activation.png";
                        break;
                    case PR_ACT_STATES.PR_REQUIRES_REACTIVATION:
                        protectStateIconPath = RootPath + "Key_Activation.png";
                        break;
                    case PR_ACT_STATES.PR_OK:
                        protectStateIconPath = RootPath + "KeyIcon_Key_OK.png";
                        break;
                    case PR_ACT_STATES.PR_ERROR:
                        protectStateIconPath = RootPath + "KeyIcon_Invalid_Key.png";
                        break;
                    default:
                        break;
                }

                return protectStateIconPath;
            }

            set
            {
                protectStateIconPath = value;
                OnPropertyChanged("ProtectStateIconPath");
            }
        }

        public bool IsProtectStateFail
        {
            get
            {
                bool retVal = true;
                // Only OK and undefined count as no failure; every other status reports true. The
                // setter ignores its value and only raises the notification.
                if (prStatus == PR_ACT_STATES.PR_OK ||
                    prStatus == PR_ACT_STATES.PR_UNDEFINED)
                    retVal = false;
                return retVal; 
            }

            set
            {
                OnPropertyChanged("IsProtectStateFail");
            }
        }

        public bool IsUninstallBtnEnabled
        {
            get { return isUninstallBtnEnabled; }
            set { isUninstallBtnEnabled = value; OnPropertyChanged("IsUninstallBtnEnabled"); }
        }

        public string ProductUninstallFile
        {
            get { return productUninstallFile; }
            // The uninstall button is enabled exactly when the stored command is not "".
            set { productUninstallFile = value; IsUninstallBtnEnabled = productUninstallFile != ""; OnPropertyChanged("ProductUninstallFile"); }
        }

        public bool Uninstall()
        {
            bool retVal = false;
            if (ProductUninstallFile != null && ProductUninstallFile != "")
            {
                string target = "", args = "";
                bool isok = ParseUninstallString(ProductUninstallFile, ref target, ref args);
                // The process is started only when parsing succeeded and the target file exists.
                // Disposing the Process object releases the handle without waiting for or ending
                // the started program, and the method returns true once it has started.
                if (isok && System.IO.File.Exists(target))
                {
                    retVal = true;
                    System.Diagnostics.Process p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = target;
                    p.StartInfo.Arguments = args;
                    p.Start();
                    p.Dispose();
                }
            }
            
            return retVal;
        }

        bool ParseUninstallString(string ustring, ref string target, ref string args)
        {
            bool retVal = false;
            string[] words = ustring.Split('\"');
            if (words.Count() > 2)
            {
                target = words[1];
                args = words[2];
                retVal = true;
            }
            else
            {
                // without quotes: the longest part before a blank that names a file is the program
                string[] parts = ustring.Split(' ');
                for (int i = parts.Length; (i > 0) && !retVal; i--)
                {
                    target = string.Join(" ", parts, 0, i);
                    args = string.Join(" ", parts, i, parts.Length - i);
                    retVal = System.IO.File.Exists(target);
                }
            }

            return retVal;
        }
    }
}
