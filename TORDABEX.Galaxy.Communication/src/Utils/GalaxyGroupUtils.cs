using System;
using TORDABEX.Galaxy.Common;
using TORDABEX.Galaxy.Common.Configurations;

namespace TORDABEX.Galaxy.Communication.Utils
{
   public class GalaxyGroupUtils
   {
      #region Public Methods

      /// <summary>
      /// Convert GroupID with format 'XY', where X has to be between [a,b,c,d] and Y has to be between [1,8] into a number [1,32]
      /// </summary>
      /// <param name="groupId">id of grup in format 'XY'</param>
      /// <returns></returns>
      public static string ConvertCharacterAndNumberToNumber(string groupId)
      {
         // A null or empty id yields an empty string rather than an error, so callers can pass an
         // unset group straight through.
         if (string.IsNullOrEmpty(groupId)) return "";
         // Only two-character ids are accepted: one letter for the bank of eight groups, then one
         // digit for the position in that bank.
         if (groupId.Length != 2) throw new ArgumentException($"GroupID {groupId} has to have only two characters [ABCD][1-8]");
         // Upper-casing makes the letter case-insensitive, so "b3" and "B3" map to the same
         // number.
         var charGroupId = groupId.ToUpper()[0];
         // The second character must be a digit, otherwise int.Parse throws a FormatException
         // rather than an ArgumentException.
         var intGroupId = int.Parse(groupId.ToUpper()[1].ToString());

         // Each letter adds a multiple of eight to the digit. For example, "A5" gives 5, "B3"
         // gives 11, "C1" gives 17 and "D8" gives 32.
         switch (charGroupId)
         {
            case 'A':
               return intGroupId.ToString();
            case 'B':
               return (8 + intGroupId).ToString();
            case 'C':
               return (16 + intGroupId).ToString();
            case 'D':
               return (24 + intGroupId).ToString();
            default:
               throw new ArgumentException($"GroupID {groupId} has to have [ABCD] as first character");
         }
      }

      /// <summary>
      /// Convert a integer (or  string) between range [1..32] to an ID in format XY, where X=[ABCD] and Y=[1..8]
      /// </summary>
      /// <param name="groupNumber"></param>
      /// <returns></returns>
      public static string ConvertNumberToCharacterAndNumber(string groupNumber)
      {
         // Unlike the reverse conversion, an empty value here is an error rather than an empty
         // result.
         if (string.IsNullOrEmpty(groupNumber)) throw new ArgumentException($"Group number {groupNumber} can't be empty");
         int intGroupNumber;
         if (!int.TryParse(groupNumber, out intGroupNumber)) throw new ArgumentException("Parameter is not numeric");
         // The parsed number is range-checked by the int overload, so "0" or "33" fails there.
         return ConvertNumberToCharacterAndNumber(intGroupNumber);
      }
      /// <summary>
      /// Convert a integer between range [1..32] to an ID in format XY, where X=[ABCD] and Y=[1..8]
      /// </summary>
      /// <param name="groupNumber"></param>
      /// <returns></returns>
      public static string ConvertNumberToCharacterAndNumber(int groupNumber)
      {
         // The valid range is 32 groups, four letters with eight positions each.
         if (groupNumber < 1 || groupNumber > 32) throw new ArgumentException("Parameter has to be between 1 and 32");
         // This is the inverse of ConvertCharacterAndNumberToNumber. For example, 11 gives "B3"
         // and 32 gives "D8".
         var charGroupNumber = 'A';
         if (groupNumber <= 8) charGroupNumber = 'A';
         else if (groupNumber <= 16) charGroupNumber = 'B';
         else if (groupNumber <= 24) charGroupNumber = 'C';
         else charGroupNumber = 'D';
         // Multiples of eight leave remainder 0 but belong to position 8 of their bank, so 16
         // gives "B8", not "B0".
         int intGroupNumber = groupNumber % 8;
         int position = intGroupNumber == 0 ? 8 : intGroupNumber;
         return $"{charGroupNumber}{position}";
      }
      #endregion Public Methods

   }
}
