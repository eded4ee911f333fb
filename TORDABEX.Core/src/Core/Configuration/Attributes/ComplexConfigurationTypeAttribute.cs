/*
 * Marker attribute with no data; without an AttributeUsage setting it may be applied to any
 * target.
 */
using System;

namespace TORDABEX.Core.Configuration.Attributes
{
    public class ComplexConfigurationTypeAttribute : Attribute
    {
        public ComplexConfigurationTypeAttribute() : base() { }        
    }
}
