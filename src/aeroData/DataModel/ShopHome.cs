/*
 * Extends the shop element into the home entry, with a time-based cache-refresh token, the
 * executing assembly's version and an internet connection state. The constructor registers with
 * InternetConnectionProvider, whose polling thread calls InternetConnectionChanged. The element
 * copies the provider's value only when it differs, and the setter raises notifications for the
 * state and for the icon path and info text derived from it.
 */
using System;
using System.IO;
using System.Windows.Threading;

using aeroLang;
using aeroInterConn;

namespace aeroData.DataModel
{
    /// <summary>
    /// Represents the <see cref="ShopCategory"/> display model in the Home.xaml View
    /// </summary>
    public class ShopHome : ShopElement , InternetConnectionEventListener
    {
        #region DATA

        /// <summary>
        /// Keeps "1" if the constructor's timestamp comes out empty; otherwise it holds the altered
        /// timestamp.
        /// </summary>
        private string time = "1"; // Current Time for deleteTempFiles

        private bool internetConnection = false;

        #endregion

        #region PROPERTIES

        public string Time
        {
            get
            {
                return time;
            }
            set
            {
                time = value;
            }
        }

        public String AssemblyVersion
        {
            get
            {
                string versionString =
                    System.Reflection.Assembly.GetExecutingAssembly().
                    GetName().Version.ToString();
                return versionString;
            }
        }

        public bool InternetConnection
        {
            get
            {
                return internetConnection;
            }
            set
            {
                internetConnection = value;
                OnPropertyChanged("InternetConnection");
                // The icon path and info text are computed from internetConnection, so they are
                // announced together with it.
                OnPropertyChanged("InternetConnectionItemPath");
                OnPropertyChanged("InternetConnectionInfoText");
            }
        }

        /// <summary>
        /// Built on each read from the process's current working directory; a working directory
        /// C:\App gives C:\App\resource\icon\onIcon.png while connected.
        /// </summary>
        public string InternetConnectionItemPath
        {
            get
            {
                string currDirectory =
                    Directory.GetCurrentDirectory() + @"\";

                string internetConnIconPath =
                    currDirectory + @"resource\icon\";

                if (internetConnection == true)
                    internetConnIconPath += @"onIcon.png";
                else
                    internetConnIconPath += @"offIcon.png";

                return internetConnIconPath;
            }
        }

        public string InternetConnectionInfoText
        {
            get
            {
                string internetConnInfoText = "Internet: ";

                if (internetConnection == true)
                    internetConnInfoText += "verbunden";
                else
                    internetConnInfoText += "nicht verbunden";

                return internetConnInfoText;
            }
        }

        #endregion

        #region CTORS / DTORS

        public ShopHome(string name) : this(name, null) { }

        public ShopHome(string name, ShopElement parent) : base(name, parent)
        {
            ElementType = "Home";

            // Generate new TimeID for Cache refresh

            String timeStamp = System.DateTime.Now.ToString();
            // The text of DateTime.Now depends on the current culture. Its last character replaces
            // every space, colon and dot, while other separators stay, so a string ending in 7
            // such as "16:27:37" becomes "1672737".
            int length = timeStamp.Length;

            if (length > 0)
            {
                // should be like "01/09/2012 16:27:31"
                char replaceChar = timeStamp[length - 1];
                timeStamp = timeStamp.Replace(' ', replaceChar);
                timeStamp = timeStamp.Replace(':', replaceChar);
                timeStamp = timeStamp.Replace('.', replaceChar);

                Time = timeStamp;
            }

            InternetConnectionProvider.Instance.AddListener(this);
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Runs on the provider's polling thread, which reports about once a second whether or not
        /// the state changed; the comparison limits notifications to real changes. Exceptions are
        /// swallowed so they never reach the provider's loop.
        /// </summary>
        public virtual void InternetConnectionChanged()
        {
            try
            {
                if (InternetConnection != InternetConnectionProvider.Instance.InternetConnection)
                    InternetConnection = InternetConnectionProvider.Instance.InternetConnection;

                return;
            }
            catch (Exception)
            {
                return;
            }
        }
        #endregion
    }
}
