using System;

using System.Threading;
using System.IO;
using AeroApp;

namespace aeroData
{
    public class MAeroSignThread
    {
        private Thread workerThread = null;
        private String prodPath;
        
        //method for stopping the thread
        public void StopThread()
        {
            if (workerThread != null)
                workerThread.Abort();
        }

        //property for product installation path
        public string ProdPath
        {
            get { return prodPath; }
            set { prodPath = value; }
        }

        public bool StartEncryptFiles(String path)
        {
            prodPath = path;

            if (Directory.Exists(prodPath)) 
            {
                workerThread = new Thread(new ThreadStart(this.SeparatedThread));
                workerThread.Priority = ThreadPriority.Lowest;
                
                workerThread.Start();
                while (workerThread.IsAlive == false) ; //we have to wait, until the thread is running   
                Thread.Sleep(10);

                return true;
            }
            return false;
        }
        
        //This function is executed in separated thread
        private void SeparatedThread()
        {
            DirectorySigner signer = new DirectorySigner();
            signer.EncryptDirFiles(prodPath);
        }
    }
}
