/*
 * Serializable long value with an id, type name, description, modification time and an untyped
 * source object.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace TORDABEX.Core.Entities.Detached
{
    [Serializable]
    public class RelatedInt
    {
        public Guid Id;
        public string DataType;
        public string Description;
        public DateTime Modified;
        public long Value;
        public object Source;

    }
}
