namespace TORDABEX.SIA
{
    /// <summary>
    /// The SIA event codes (two letters in the data of a new or old event block) that the plug-in
    /// raises; Unknown stands for any other code.
    /// </summary>
    public enum SIAEvent
    {
        Unknown,
        BA, BR, BV,
        CE, CG, CI, CL, CP,
        JA, JR, JT, JX,
        KH, KX,
        NC,
        OG, OI, OP, OQ,
        QH,
        TA, TR,
        XJ, XW, Xe,
        YZ,
        /// <summary>No panel code: the event the link raises when the panel has been silent too long.</summary>
        RemoteLogon,
    }

    public static class SIAEventHelper
    {
        /// <summary>The event of a code, matched by its exact name; Unknown for any other text.</summary>
        public static SIAEvent GetEventType(string eventCode)
        {
            if (eventCode != null && System.Enum.IsDefined(typeof(SIAEvent), eventCode))
                return (SIAEvent)System.Enum.Parse(typeof(SIAEvent), eventCode);
            return SIAEvent.Unknown;
        }
    }
}
