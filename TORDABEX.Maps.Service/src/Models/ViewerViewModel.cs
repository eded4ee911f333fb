namespace TORDABEX.Maps.Service.Models;

public class ViewerViewModel
{
    /// <summary>The map whose tree the viewer shows.</summary>
    public Guid? ParentMapId { get; set; }
    /// <summary>The map of that tree shown first.</summary>
    public Guid? SelectedMapId { get; set; }
}
