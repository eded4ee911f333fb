/*
 * A stored icon with its data and hash, and the items that use it.
 */
namespace TORDABEX.Maps.Service.Models;

public class Icon
{
    public Guid Id { get; set; }
    public string Data { get; set; } = string.Empty;
    public string Hash { get; set; } = string.Empty;
    public List<Item> Items { get; set; } = new();
}
