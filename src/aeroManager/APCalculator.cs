using System;
using aeroData.DataModel;
using System.Windows.Forms;

namespace aeroManager
{
    public delegate void DUpdateMessage(String mainMesg, int val);
    public delegate void DRequestMessage(String fileName, int mapX, int mapY, int mapZ);
    public delegate bool DBreakThreadMessage(bool yes);

}
