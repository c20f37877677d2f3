/*
 * Polls internet reachability on a worker thread and broadcasts each result to registered
 * listeners. The lazily created singleton starts that thread in its constructor. The worker sends
 * a web request, sets InternetConnection to true on success or false on any exception, and sleeps
 * one second, repeating until Close sets the break flag. Every set of InternetConnection calls
 * each live listener on the worker thread, even when the value is unchanged. Listeners are held
 * through weak references and pruned once collected.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections.Generic;

namespace aeroInterConn
{
    public class InternetConnectionProvider
    {
        #region DATA

        private readonly List<WeakReference> listeners = new List<WeakReference>();
        private static InternetConnectionProvider Singleton;
        private Thread internConnectionThread;
        /// <summary>
        /// Starts true so the loop stays stopped until StartCheckInternetConnectionWorkerThread
        /// clears it just before starting the thread.
        /// </summary>
        private bool isBreakCheckInternConThread = true;
        private bool internetConnection = false;

        #endregion

        #region PROPERTIES

        public static InternetConnectionProvider Instance
        {
            get
            {
                if (Singleton == null)
                    Singleton = new InternetConnectionProvider();

                return Singleton;
            }
        }

        public bool IsBreakCheckInternetConnectionThread
        {
            get { return isBreakCheckInternConThread; }
            set { isBreakCheckInternConThread = value; }
        }

        public bool InternetConnection
        {
            get { return internetConnection; }
            set
            {
                internetConnection = value;
                EmitInternetConnectionChanged();
            }
        }

        #endregion

        #region CTORS / DTORS

        private InternetConnectionProvider()
        {
            StartCheckInternetConnectionWorkerThread();
        }


        //! Make sure to call it when exiting window.
        public void Close()
        {
            // The loop checks the flag only between iterations, so the thread ends after its
            // current request and one-second sleep. The thread is a foreground thread, so the
            // process stays alive until this flag is set.
            IsBreakCheckInternetConnectionThread = true;
        }

        #endregion

        #region METHODS

        private void EmitInternetConnectionChanged()
        {
            // May run in workerThread.

            WeakReference[] weakListeners;
            // Snapshots the list under the lock and calls listeners outside it, so a listener may
            // add or remove listeners during its callback without disturbing this loop.
            lock (listeners) weakListeners = listeners.ToArray();

            for (int i = 0; i < weakListeners.Length; i++)
            {
                WeakReference weakListener = weakListeners[i];
                InternetConnectionEventListener listener = (InternetConnectionEventListener)weakListener.Target;

                if (listener == null)
                {
                    // A collected target reads as null, and its entry is dropped here.
                    lock (listeners) listeners.Remove(weakListener);
                    continue;
                }

                listener.InternetConnectionChanged();
            }
        }


        //! We use weak references, so as not to prevent listeners from being GC'd
        //! We do not really want to know, when an IEventListener is being garbage
        //! collected, or better, we only want to delete the listener, when the GC did, 
        //! which is what weak references provide.
        public void AddListener(InternetConnectionEventListener listener)
        {
            // Passing true makes this a long weak reference, which keeps returning the target
            // after finalization until its memory is reclaimed.
            WeakReference weakListener = new WeakReference(listener, true);            
            lock (listeners) listeners.Add(weakListener);
        }

        /// <summary>
        /// Compares each snapshot entry's target by reference and removes every entry that points
        /// at listener, so a listener added twice is removed entirely.
        /// </summary>
        public void RemoveListener(InternetConnectionEventListener listener)
        {
            WeakReference[] weakListeners;
            lock (listeners) weakListeners = listeners.ToArray();

            for (int i = 0; i < weakListeners.Length; i++)
            {
                WeakReference weakListener = weakListeners[i];
                if (weakListener.Target == listener)
                {
                    lock (listeners) listeners.Remove(weakListener);
                    continue;
                }
            }
        }
        #endregion

        #region Thread

        private void CheckInternetConnection()
        {
            try
            {
                WebRequest myWebRequest;

                myWebRequest = WebRequest.Create("http://www.google.com");
                myWebRequest.Credentials = CredentialCache.DefaultCredentials;

                // GetResponse throws on connection failures and, for HTTP, on error status codes,
                // so those cases reach the catch and report false.
                HttpWebResponse response = (HttpWebResponse)myWebRequest.GetResponse();

                Console.WriteLine(response.StatusDescription);

                response.Close();

                InternetConnection = true;
            }
            catch
            {
                InternetConnection = false;
            }
        }

        public void StartCheckInternetConnectionWorkerThread()
        {
            internConnectionThread = new Thread(CheckInternetConnectionWorker);

            IsBreakCheckInternetConnectionThread = false;
            internConnectionThread.Start();
            
            // Wait for thread to start
            while (internConnectionThread.IsAlive == false) { }

            Thread.Sleep(10);
        }

        public void CheckInternetConnectionWorker()
        {
            while (!IsBreakCheckInternetConnectionThread)
            {
                CheckInternetConnection();
                Thread.Sleep(1000);
            }
        }

        #endregion

    }
}
