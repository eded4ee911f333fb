namespace TORDABEX.SIA.SIACommands
{
    /// <summary>What can be done to a group (area) of the panel.</summary>
    public enum GroupCommands
    {
        Unset,
        Set,
        Reset,
    }

    public enum ZoneCommands
    {
        Unomit,
        Omit,
    }

    public enum OuputCommands
    {
        Off,
        On,
    }

    /// <summary>How the panel answered a command: not at all, accepted, or rejected.</summary>
    public enum CommandState
    {
        NoResult,
        Ok,
        Rejected,
    }

    public enum GroupStates
    {
        Unset,
        Set,
        Partialset,
        NotFound,
    }

    public enum ZoneStates_OpenClose
    {
        Closed,
        Open,
        /// <summary>The panel gave no state for the zone.</summary>
        NotAvailable,
        /// <summary>The zone is not asked (disabled).</summary>
        Undefined,
    }

    public enum ZoneStates_OmittedNotomitted
    {
        Notomitted,
        Omitted,
        Unknown,
        Disconnected,
    }

    public enum OuputStates
    {
        OffOrDontApply,
        On,
    }
}
