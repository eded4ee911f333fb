namespace TORDABEX.SIA.Constants
{
    /// <summary>
    /// Block codes (SIA function codes) of the blocks exchanged with the panel, by the character
    /// that the block carries after its header.
    /// </summary>
    public enum BlockCodes
    {
        /// <summary>No block code: a message too short to hold one.</summary>
        simple_event = 0,
        /// <summary>Account (panel) id, the first block of each event the panel sends.</summary>
        Id = '#',
        Ack = '8',
        Reject = '9',
        /// <summary>The remote access code (PIN) that opens a command exchange.</summary>
        Pin = '?',
        /// <summary>The panel's answer to the PIN.</summary>
        Config = '@',
        /// <summary>ASCII text describing the event sent just before.</summary>
        EventDescriptor = 'A',
        Control = 'C',
        NewEvent = 'N',
        OldEvent = 'O',
        Extend = 'X',
    }
}
