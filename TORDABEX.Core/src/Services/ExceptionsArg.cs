using System.Collections.Generic;
using TORDABEX.Core.Entities;
using TORDABEX.Core.Entities.DataLogic;
using TORDABEX.Core.Entities.Detached;

namespace TORDABEX.Services
{
    /// <summary>
    /// Arguments list with notifications (@see TORDABEX.Core.Entities.DataLogic.RawData) and exceptions
    /// </summary>
    public class ExceptionsArg
    {
        /// <summary>
        /// List of RawData
        /// </summary>
        public List<RawData> RawDatas = new List<RawData>();
        /// <summary>
        /// List of Exceptions
        /// </summary>
        public List<string> Exceptions = new List<string>();

        public ExceptionsArg(List<string> exceptions, List<RawData> data)
        {
            // The constructor replaces the field initializers with the caller's lists, so a null
            // argument leaves the field null rather than empty.
            RawDatas = data;
            Exceptions = exceptions;
        }
    }
}
