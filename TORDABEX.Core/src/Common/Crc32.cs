/*
 * Computes the standard reflected CRC-32 (polynomial 0xEDB88320) over a sequence of
 * byte-convertible values. The constructor precomputes a 256-entry lookup table, and Get folds
 * each byte through that table, starting from all ones and inverting the result at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TORDABEX.Common
{
    public class Crc32
    {
        const uint s_generator = 0xEDB88320;
        readonly uint[] m_checksumTable;
        public Crc32()
        {
            m_checksumTable = Enumerable.Range(0, 256).Select(i =>
            {
                var tableEntry = (uint)i;
                for (int j = 0; j < 8; ++j)
                {
                    tableEntry = ((tableEntry & 1) != 0) ? (s_generator ^ (tableEntry >> 1)) : (tableEntry >> 1);
                }
                return tableEntry;
            }).ToArray();
        }
        public uint Get<T>(IEnumerable<T> byteStream)
        {
            unchecked
            {
                try
                {
                    // An empty sequence leaves the seed untouched, so the result is ~0xFFFFFFFF =
                    // 0. Any element that Convert.ToByte rejects sends control to the catch.
                    return ~byteStream.Aggregate(0xFFFFFFFF, (checksumRegister, currentByte) =>
                      (m_checksumTable[(checksumRegister & 0xFF) ^ Convert.ToByte(currentByte)] ^ (checksumRegister >> 8)));
                }
                catch (Exception)
                {
                    return 0xFFFFFFFF;
                }
            }
        }
    }
}
