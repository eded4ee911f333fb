using System;

namespace TORDABEX.Core.Configuration.Attributes
{
    /// <summary>
    /// Defines the Visible attribute of a UI Element of a GenericDataEntity.
    /// </summary>
    public class VisibleAttribute : Attribute
    {
        /// <summary>
        /// Set once here; the private setter keeps it fixed after construction.
        /// </summary>
        public VisibleAttribute(bool visible)
        {
            this.Visible = visible;
        }

        /// <summary>
        /// Forces the Non-rendition of the Property.
        /// </summary>
        /// <example>
        /// [Visible(false)]
        /// [ReadOnly(true)]
        /// [Key]
        /// public int Id { get; set; }
        /// </example>
        public bool Visible { get; private set; }
    }
}
