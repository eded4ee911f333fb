/*
 * Carries a drawing's id with its type, drawing and data strings, each of which may be null.
 */
namespace TORDABEX.Maps.Service.DTO;

public class GeoJSON
{
    public Guid Id { get; set; }
    public string? Type { get; set; }
    public string? Drawing { get; set; }
    public string? Data { get; set; }
}
