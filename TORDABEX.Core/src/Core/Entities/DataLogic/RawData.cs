/*
 * Wraps any object as UTF-8 JSON bytes together with its runtime type name, an id, an operation
 * id, tags and a record time. SetFrom fills these fields from an object, and As<T> reads the bytes
 * back, so a value stored with SetFrom is restored by asking for its own type.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace TORDABEX.Core.Entities.DataLogic
{
    [Serializable]
    [DataContract]
    public class RawData
    {

        #region Constructors

        public RawData() { }

        /// <summary>
        /// The "_" default for tags is a marker: when SetFrom sees it, Tags is left unchanged.
        /// </summary>
        public RawData(object item, Guid? operation = null, string tags = "_")
        {
            SetFrom(item, operation, tags);
        }

        #endregion

        #region Properties

        [DataMember]
        public Guid Id { get; set; }

        [DataMember]
        public Guid OperationId { get; set; }

        [DataMember]
        public string DataType { get; set; }

        [DataMember]
        public DateTime RecordDate { get; set; }

        [DataMember]
        public byte[] Raw { get; set; }

        [DataMember]
        public string Tags { get; set; }

        #endregion

        #region Methods

        public T As<T>()
        {
            // With no bytes stored, a default instance is returned; for a reference type T this
            // needs a public parameterless constructor.
            if (Raw == null)
            {
                return Activator.CreateInstance<T>();
            }
            else
            {
                var json = Encoding.UTF8.GetString(Raw);
                return JsonConvert.DeserializeObject<T>(json);
            }
        }

        public void SetFrom(object item, Guid? operation = null, string tags = "_")
        {
            var json = JsonConvert.SerializeObject(item);

            // An id that is already set is kept, so calling SetFrom again keeps the same identity.
            // Otherwise the item's public Guid property named Id is reused, and an empty Guid, a
            // non-Guid Id or no Id at all gets a new Guid.
            if (Id == Guid.Empty)
            {
                var idProperty = item.GetType().GetProperties().Where(p => p.Name == "Id").FirstOrDefault();
                if (idProperty != null && idProperty.PropertyType == typeof(Guid))
                {
                    Id = (Guid)idProperty.GetValue(item);
                    if (Id == Guid.Empty)
                        Id = Guid.NewGuid();
                }
                else
                {
                    Id = Guid.NewGuid();
                }
            }

                DataType = item.GetType().FullName;
                Raw = Encoding.UTF8.GetBytes(json);

            if (operation.HasValue)
                OperationId = operation.Value;
            if (tags != "_")
                this.Tags = tags;
            // RecordDate is stamped in UTC only while it still holds MinValue.
            if (RecordDate == DateTime.MinValue)
                RecordDate = DateTime.UtcNow;
        }

        #endregion

    }
}
