/*
 * Carries a request's id, which may be null, for the error page.
 */
namespace TORDABEX.Maps.Service.Models;

public class ErrorViewModel
{
    public string? RequestId { get; set; }
}
