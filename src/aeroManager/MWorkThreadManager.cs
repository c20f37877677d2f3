/*
 * Runs a caller-supplied thread function alongside MessageListener's worker, and blocks until the
 * function finishes or a break callback asks to stop. Callers set the break callback, the update
 * callback and the thread function first. Go then wires them in with Init, polls every 100 ms,
 * aborts both threads and unwires them with Reset.
 */
using System.Threading;

namespace aeroManager
{
    public class MWorkThreadManager
    {
        #region data
        DUpdateMessage updateMessageFunc;
        
        public DBreakThreadMessage refBreakThreadMessage; // needs to be set by users

        /// <summary>
        /// Multicast delegate that starts with DummyBreakThreadMessage. Invoking a multicast
        /// delegate returns the last target's result, so once Init appends refBreakThreadMessage,
        /// its answer decides. If that field is null, adding it changes nothing, and the dummy's
        /// false keeps the loop running.
        /// </summary>
        public DBreakThreadMessage BreakThreadMessage; // delegate to be set by aeroManager
        
        private ThreadStart threadFunc;
        
        bool _isBreak=false;
        #endregion

        public bool IsBreak
        {
            get { return _isBreak; }
            set { _isBreak = value; }
        }

        /// <summary>
        /// The default function, which does nothing: BreakThreadMessage points at it when no user function is set.
        /// </summary>
        /// <returns></returns>
        public bool DummyBreakThreadMessage(bool _isEnd)
        {
            return false;
        }

        public MWorkThreadManager()   
        {
            BreakThreadMessage = new DBreakThreadMessage(DummyBreakThreadMessage);
        }

        #region association methods

        public void AddBreakThreadMessage(DBreakThreadMessage func)
        {
            refBreakThreadMessage = func;
        }

        public DRequestMessage GetRequestMessage()
        {
            return new DRequestMessage(MessageListener.Instance.RequestMessage);
        }

        public void AddUpdateMessage(DUpdateMessage _updateMessageFunc)
        {
            updateMessageFunc = _updateMessageFunc;
        }

        public void SetThreadFunc(ThreadStart _threadFunc)
        {
            threadFunc = _threadFunc;
        }

        #endregion

        public void Init()
        {
            // Reset first removes any earlier copy of the user callback, so repeated calls to Init
            // do not stack it.
            Reset();
            _isBreak = false;

            BreakThreadMessage += refBreakThreadMessage;      
            // Plain assignment replaces any handler already on UpdateMessage, while Reset removes
            // only this one with -=.
            MessageListener.Instance.UpdateMessage = updateMessageFunc;
            MessageListener.Instance.Init();
        }

        public void Reset()
        {
            BreakThreadMessage -= refBreakThreadMessage;
            MessageListener.Instance.UpdateMessage -= updateMessageFunc;
            MessageListener.Instance.Reset();
        }

        public void Go()
        {
            Init();

            // threadFunc must be set first; the Thread constructor throws for a null start
            // delegate.
            Thread workThread = new Thread(threadFunc);
            workThread.Start();
            while (!workThread.IsAlive) ;

            ThreadStart t_callback = new ThreadStart(MessageListener.Instance.Worker);

            Thread callBackThread = new Thread(t_callback);
            callBackThread.Start();
            while (!callBackThread.IsAlive) ;

            while (workThread.IsAlive)
            {
                Thread.Sleep(100);
                // An argument of false tells the callback the work is still running; a true answer
                // ends the wait and sets IsBreak.
                if (BreakThreadMessage(false))
                {
                    _isBreak = true;
                    break;
                }
            }

            MessageListener.Instance.StopListen = true;

            // The callback gets true exactly once when the work ended on its own; after a
            // requested break it is not called again.
            if (_isBreak == false)
                BreakThreadMessage(true);

            // Both threads are aborted whether or not they have already ended, then joined, so
            // Reset runs only after both have stopped.
            workThread.Abort();
            callBackThread.Abort();
            workThread.Join();
            callBackThread.Join();
            Thread.Sleep(10);

            Reset();
        }
    }
}
