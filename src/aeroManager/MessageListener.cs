/*
 * A lazily created singleton that carries progress state between code reporting progress and a
 * polling loop. RequestMessage stores the message, the step size and a progress range. Worker
 * loops until StopListen is set: every 100 ms it passes Message and ProgressValue to UpdateMessage
 * and moves ProgressValue toward NextProgressValue by AutoStep.
 */
using System.Threading;
using aeroLang;

namespace aeroManager
{
	public class MessageListener
	{
		// SINGLETON : --------------------------------------------------
		static MessageListener  g_MessageListener = null;
	    /// <summary>
	    /// The instance is created on first access and then reused.
	    /// </summary>
	    public static MessageListener Instance
		{
			get
			{
				if (g_MessageListener == null) g_MessageListener = new MessageListener();
				return g_MessageListener;
			}
		}


		public DUpdateMessage UpdateMessage;
		public void DummyUpdateMessage( string msg, int progressvalue ){}

		public void Init()
		{
			StopListen = false;
		}

		/// <summary>
		/// Replaces all UpdateMessage subscribers with the no-op handler and allows Worker to run
		/// again.
		/// </summary>
		public void Reset()
		{
			UpdateMessage = new DUpdateMessage( this.DummyUpdateMessage );
			StopListen = false;
		}

		public void RequestMessage( string message, int progressvalue, int autostep, int nextprogressvalue )
		{
			AutoStep = autostep;
			// A message of "Updating" leaves the previous Message in place; any other text is
			// passed to GetValue under the key "NoInternet", with the text itself as the default.
			if ( message != "Updating" )
			{
				message = MultiLanguageProvider.Instance.GetValue( "NoInternet", message );
				Message = message;
			}
			// A zero in either value leaves the progress unchanged; the lock keeps Worker from
			// stepping between the two assignments.
			if ( (progressvalue != 0) && (nextprogressvalue != 0) )
			{
				lock (this)
				{
					ProgressValue = progressvalue;
					NextProgressValue = nextprogressvalue;
				}
			}
		}

		private MessageListener()
		{
			this.UpdateMessage = new DUpdateMessage( this.DummyUpdateMessage );
		}
		// ----------------------------------------------------------------


		private string m_Message;
		public string Message
		{
			get { return m_Message; }
			set { m_Message = value; }
		}

		private int m_ProgressValue ;
		public int ProgressValue
		{
			get { return m_ProgressValue; }
			set { m_ProgressValue = value; }
		}

		private int m_NextProgressValue = 1;
		public int NextProgressValue
		{
			get { return m_NextProgressValue; }
			set { m_NextProgressValue = value; }
		}

		private int m_AutoStep = 1;
		public int AutoStep
		{
			get { return m_AutoStep; }
			set { m_AutoStep = value; }
		}

		/// <summary>
		/// Volatile so that a change made on another thread ends the Worker loop.
		/// </summary>
		private volatile bool m_StopListen = false;
		public bool StopListen
		{
			get { return m_StopListen; }
			set { m_StopListen = value; }
		}

		public void Worker()
		{
			while(!m_StopListen)
			{
				Thread.Sleep(100);
				if ( UpdateMessage != null )
				{
					UpdateMessage.Invoke(Message, ProgressValue);
				}

				// An AutoStep of 0 turns off automatic stepping, and the current value is still
				// reported.
				if (m_AutoStep == 0) continue;
				lock (this)
				{
					// The check comes before the add, so the value can overshoot: from 60 toward
					// 70 with step 3 it goes 63, 66, 69, 72, while with step 1 it reaches 70 after
					// about one second.
					if( ProgressValue < NextProgressValue ) 
					{
						ProgressValue = ProgressValue + AutoStep; // 0.1 sec each
					}
				}
			}
		}

		
	}

}
