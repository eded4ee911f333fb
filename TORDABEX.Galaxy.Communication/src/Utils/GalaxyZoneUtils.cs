/*
 * Maps an SP20 zone ID to its 1-based position in the model's zone list; an ID not found gives 0.
 */
using System;
using TORDABEX.Galaxy.Common.Configurations;

namespace TORDABEX.Galaxy.Communication.Utils
{
   internal class GalaxyZoneUtils
   {
      #region Internal Methods

      internal static int ConvertIdToNumber(string zoneId)
      {
         var zones = GalaxyModel.GetModel(GalaxyModelCodes.SP20).GetZones();
         var index = zones.IndexOf(zoneId);
         return index + 1;
      }

      #endregion Internal Methods

   }
}
