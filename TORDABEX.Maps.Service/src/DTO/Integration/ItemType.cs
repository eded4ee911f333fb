/*
 * Carries an item type's name and description; here the Id may be null.
 */
namespace TORDABEX.Maps.Service.DTO.Integration;

public class ItemType
{
    public Guid? Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
}
