namespace TORDABEX.Intercom.API.Entities
{
    /// <summary>
    /// MuteResponseBase
    /// </summary>
    [System.SerializableAttribute()]
    public class MuteResponseBase
    {
    }
}
