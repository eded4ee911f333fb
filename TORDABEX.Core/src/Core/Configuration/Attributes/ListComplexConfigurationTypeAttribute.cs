/*
 * Data-free marker that derives from ComplexConfigurationTypeAttribute, so reflection queries for
 * the base attribute also return it.
 */
namespace TORDABEX.Core.Configuration.Attributes
{
    public class ListComplexConfigurationTypeAttribute : ComplexConfigurationTypeAttribute
    {
        public ListComplexConfigurationTypeAttribute() : base() { }        
    }
}
