/*
 * Serializable counter: a typed, described long Value with its modification time.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.SqlTypes;
using TORDABEX.Core.Entities.Detached;
using TORDABEX.Utils;

namespace TORDABEX.Core.Entities
{
    [Serializable]
    public class NumericId
    {        
        public Guid Id;
        public string DataType;        
        public string Description;
        public DateTime Modified;
        public long Value;

        /// <summary>
        /// Adds one and stamps the UTC time together; the empty catch swallows any exception.
        /// </summary>
        public void Increase() { try {Value++;Modified = DateTime.UtcNow;} catch (System.Exception) {} }

    }
}
