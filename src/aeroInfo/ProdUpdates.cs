/*
 * Checks a remote service for newer versions of the shop's articles and applies them to the shop.
 * CheckForProductUpdates takes the article number list from the shop, posts it, and passes the
 * response to HandleReadStream. HandleReadStream joins the response lines into a semicolon list.
 * UpdateNewVersionList turns each entry into a ProductVersionUpdate, applies it to the shop and
 * shows the counts in a message box. Init must be called first with a non-null shop, because fShop
 * is used without checks.
 */
using System;
using System.Net;
using System.IO;
using System.Windows.Forms;
using aeroData;
using aeroData.DataModel;
using aeroLang;
using aeroManager;

namespace aeroInfo
{
    public class ProdUpdates
    {
        /// <summary>
        /// Progress callback; the constructor subscribes a no-op handler so it can be invoked
        /// without a null check.
        /// </summary>
        public DRequestMessage RequestMessage;

        public void DummyRequestMessage(string message, int progressvalue, int autostep, int nextprogressvalue)
        {
        }
        private ShopModel fShop;
        /// <summary>
        /// Per-check state; the version list and error are reset at the start of
        /// CheckForProductUpdates.
        /// </summary>
        string myArticleNumberList = "";
        string myNewVersionList = "";
        string myError = "";

        public string ReturnVersionList
        {
            get
            {
                return myNewVersionList;
            }
        }

        public string RetError
        {
            get
            {
                return myError;
            }
        }

        /// <summary>
        /// Number of non-empty entries processed.
        /// </summary>
        private int myNumUpdates;
        /// <summary>
        /// Sum of the values returned by FindArticleNumberAndSetNewVersion, one call per entry.
        /// </summary>
        private int myNumUpdItms;

        public ProdUpdates()
        {
            RequestMessage += new DRequestMessage(DummyRequestMessage);
        }

        /// <summary>
        /// Returns false for a null shop; callers should stop then, since the other methods
        /// dereference fShop.
        /// </summary>
        public bool Init(ShopModel iShop)
        {
            fShop = iShop;

            if (fShop == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Trimmed non-blank lines are each appended with a trailing ';', so lines "A", "", " B "
        /// give "A;B;". The list is applied only if no error was recorded.
        /// </summary>
        private void HandleReadStream(StreamReader reader)
        {
            while (reader.Peek() != -1)
            {
                String line = reader.ReadLine();
                line = line.Trim();
                if (line != "")
                {
                    myNewVersionList += "" + line + ";";
                }

            }
            if (myError == "")
            {
                UpdateNewVersionList(myNewVersionList);
            }
        }

        public void UpdateNewVersionList(string iList)
        {
            // The trailing ';' yields an empty last element, which the check below skips.
            string[] items = iList.Split(new char[] { ';' });
            myNumUpdates = 0;
            myNumUpdItms = 0;
            foreach (string item in items)
            {
                if (item != "")
                {
                    ProductVersionUpdate up = new ProductVersionUpdate(item);
                    myNumUpdItms += fShop.FindArticleNumberAndSetNewVersion(up);
                    myNumUpdates++;
                }
            }
            string numers = myNumUpdates.ToString();
            string msg1 = MultiLanguageProvider.Instance.GetValue("", "")+"!"+numers+"!"+
                MultiLanguageProvider.Instance.GetValue("", "");
            string numers2 = myNumUpdItms.ToString();
            string msg2 = ","+MultiLanguageProvider.Instance.GetValue("", "")+"!"+numers2+"!"
                +MultiLanguageProvider.Instance.GetValue("", "");
            // For a count of exactly one, the last character of that message fragment is removed.
            if (myNumUpdates == 1)
            {
                msg1 = msg1.Remove(msg1.Length - 1);
            }
            if (myNumUpdItms == 1)
            {
                msg2 = msg2.Remove(msg2.Length - 1);
            }
            MessageBox.Show(msg1+msg2+"/", "");
        }

        public void CheckForProductUpdates()
        {
            // Declared outside the try block so that finally can close whichever objects were
            // created.
            HttpWebRequest req = null;
            WebResponse resp = null;
            StreamReader reader = null;

            myNewVersionList = "";
            myError = "";
            myArticleNumberList = fShop.GetArticleNumberList();
            if (myArticleNumberList == "")
            {
                RequestMessage("", 1, 1, 60);
                return;
            }
            // Without an internet connection, progress is reported and a message is shown, and no
            // request is sent.
            if (!fShop.HomeElement.InternetConnection)
            {
                RequestMessage("", 1, 1, 60);
                string msg=MultiLanguageProvider.Instance.GetValue("","");
                MessageBox.Show(msg, "");
                return;
            }

            RequestMessage("", 1, 1, 60);

            try
            {
                string HTTP = "";
                string PathStr = "";
                string url = HTTP + PathStr + myArticleNumberList;
                req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";
                // Sends the POST without waiting for a 100-Continue reply from the server.
                req.ServicePoint.Expect100Continue = false;
                // A failed connection or error status throws a WebException here, so the response
                // is not read.
                resp = req.GetResponse();

                reader = new StreamReader(resp.GetResponseStream());
                HandleReadStream(reader);
            }
            catch (WebException)
            {
                string error = "";

                myError += "" + error;
            }
            finally
            {
                // Runs on success and on a WebException. The reader is closed before the response
                // it wraps.
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (resp != null)
                {
                    req = null;
                    resp.Close();
                    resp = null;
                }
            }

            if (myError == "")
            {
                RequestMessage("", 98, 1, 100);
            }
            else
            {
                RequestMessage("", 98, 1, 100);
            }
        }
    }
}
