namespace TORDABEX.Core.Entities.Users
{
    /// <summary>
    /// Base interface for an Entity.
    /// </summary>
    public interface IEntity
    {
        /// <summary>
        /// Key used by every entity.
        /// </summary>
        int Id { get; set; }
    }
}
