/*
 * Declares three delegate signatures: two take a string plus integer values, and one takes a bool
 * and returns a bool.
 */
using System;
using aeroData.DataModel;
using System.Windows.Forms;

namespace aeroManager
{
    public delegate void DUpdateMessage(String mainMesg, int val);
    public delegate void DRequestMessage(String message, int progressvalue, int autostep, int nextprogressvalue);
    public delegate bool DBreakThreadMessage(bool isEnd);

}
