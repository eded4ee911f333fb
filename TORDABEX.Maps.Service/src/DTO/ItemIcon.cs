/*
 * Carries an icon by id, with its data and its hash, both strings.
 */
namespace TORDABEX.Maps.Service.DTO;

public class ItemIcon
{
    public Guid Id { get; set; }
    public string Data { get; set; } = string.Empty;
    public string Hash { get; set; } = string.Empty;
}
