using System;
using System.Linq;

namespace Cyrofen.MyDVDApp.Models
{
    /// <summary>
    /// Static capacity lookups per disc type; it holds no state.
    /// </summary>
    public class DiscMgr
    {
        /// <summary> "cry out loud" = 1,000, the value of CAMT_CRYMIL from MyDVD 2.2, some of code still using it.
        /// </summary>
        public const UInt32 UINT_CONVERT = 1000;
        /// <summary> "value" = 2,  rounding up to increase compatibility when dealing with different media size
        /// </summary>
        public const UInt16 DECIMAL_DIGITS = 2;
        /// <summary>
        /// This method acts as a lookup table, given a disc type it cannot burn a movie exceeding particular size in DVD
        /// </summary>
        /// <param name="type">DiscType </param>
        /// <returns>the capacity of a given disc type in GB loosly</returns>
        public static double CapacityInGB(DiscType type)
        {
            // Decimal gigabytes (10^9 bytes), matching CapacityInBytes. Any other type returns 0,
            // which callers must treat as unknown.
            if (type == DiscType.DVD14) return 1.4;
            if (type == DiscType.DVD47) return 4.7;
            if (type == DiscType.DVD85) return 8.5;
            if (type == DiscType.BD25) return 25;
            if (type == DiscType.BD50) return 50;
            if (type == DiscType.UHDBD25) return 25;
            if (type == DiscType.UHDBD50) return 50;
            if (type == DiscType.UHDBD100) return 100;
            if (type == DiscType.UHDBD128) return 128;
            return 0;
        }
        
        /// <summary>
        /// The same table in bytes. Example: DVD47 gives 4.7 × 10^9. Keep both tables in step.
        /// </summary>
        public static double CapacityInBytes(DiscType type)
        {
            if (type == DiscType.DVD47) return 4.7e+9;
            if (type == DiscType.DVD85) return 8.5e+9;
            if (type == DiscType.DVD14) return 1.4e+9;
            if (type == DiscType.BD25) return 2.5e+10;
            if (type == DiscType.BD50) return 5.0e+10;
            if (type == DiscType.UHDBD25) return 2.5e+10;
            if (type == DiscType.UHDBD50) return 5.0e+10;
            if (type == DiscType.UHDBD100) return 1.0e+11;
            if (type == DiscType.UHDBD128) return 1.28e+11;
            return 0;
        }
        
    }

}
