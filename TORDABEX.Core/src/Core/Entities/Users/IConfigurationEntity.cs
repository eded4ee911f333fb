/*
 * Adds a code, description and parent general configuration id to IEntity's integer Id.
 */
namespace TORDABEX.Core.Entities.Users
{
    /// <summary>
    /// Specific for CRUD.
    /// </summary>
    public interface IConfigurationEntity : IEntity
    {
        string Code { set; get; }
        string Description { set; get; }
        int GeneralConfigurationId { set; get; }
    }
}
