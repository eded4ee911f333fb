using System;
using System.Linq;
using TORDABEX.Galaxy.Common.Configurations;

namespace TORDABEX.Galaxy.Communication.Utils
{
   /// <summary>
   /// Outputs are numbered by their position in the SP20 model's output list, whatever model the
   /// panel actually is.
   /// </summary>
   internal class GalaxyOutputUtils
   {
      #region Internal Methods

      internal static int ConvertIdToNumber(string id)
      {
         // A number is the 1-based position of the id in the list. An unknown id gives IndexOf -1,
         // so the result is 0.
         var outputs = GalaxyModel.GetModel(GalaxyModelCodes.SP20).GetOutputs();
         var index = outputs.IndexOf(id);
         return index + 1;
      }

      /// <summary>
      /// This returns the entry at 1-based position number in the SP20 output list, the inverse of
      /// ConvertIdToNumber.
      /// </summary>
      internal static string ConvertNumberToId(int number)
      {
         var outputs = GalaxyModel.GetModel(GalaxyModelCodes.SP20).GetOutputs();
         var count = outputs.Count();
         for (var i = 0; i < count; i++)
         {
            if (i + 1 == number)
               return outputs[i];
         }

         // Any number outside 1 to count ends up here.
         throw new ArgumentException($"Can't find output number {number}");
      }

      #endregion Internal Methods

   }
}
