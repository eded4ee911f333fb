/*
 * Empty reply body for unhold; it defines no fields.
 */
using Newtonsoft.Json;
using System;

namespace TORDABEX.Intercom.API.Entities
{
    [Serializable]
    public class UnholdResponseBase
    {
    }
}
