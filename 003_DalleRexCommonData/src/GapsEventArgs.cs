/*
 * Carries a site object and its gap list to event handlers; messagesSent and allMessagesSent keep
 * their defaults, zero and false, until a caller sets them.
 */
using System;
using System.Collections.Generic;

namespace DalleRex.CommonData
{
    public class GapsEventArgs : EventArgs
    {
        public PWObject sitePWObject;
        public List<Gaps> gapList;
        public int messagesSent;
        public bool allMessagesSent;

        public GapsEventArgs(PWObject objPWObject, List<Gaps> objGapInfo)
        {
            sitePWObject = objPWObject;
            gapList = objGapInfo;
        }
    }
}
