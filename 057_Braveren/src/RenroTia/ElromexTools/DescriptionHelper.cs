using System;
using System.Text;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Formats byte counts for display in localized units.
    /// </summary>
    public static class DescriptionHelper
    {
        /// <summary>
        /// Get the aggregate size based upon the consumer metric (Base 10).
        /// </summary>
        /// <param name="bytes">
        /// the aggregate size in bytes
        /// </param>
        /// <returns>
        /// the aggregate size as "xx.x SizeLabel", for example "15.3 MB"
        /// with a fractional limit of 1 digit after the decimal point.
        /// </returns>
        public static string GetMarketingSizeDescription(UInt64 bytes)
        {
            // Decimal units: 1,500,000 bytes gives "1.5 MB".
            UInt64 KByte = 1000;
            UInt64 MByte = KByte * KByte;
            UInt64 GByte = KByte * KByte * KByte;
            UInt64 TByte = KByte * KByte * KByte * KByte;
            return GetSizeDescription(bytes, KByte, MByte, GByte, TByte, true);
        }

        /// <summary>
        /// Get the aggregate size based upon the computer metric (Base 2).
        /// </summary>
        /// <param name="bytes">
        /// the aggregate size in bytes
        /// </param>
        /// <returns>
        /// the aggregate size as "xx.xx SizeLabel", for example "15.32 MB"
        /// with a fractional limit of 1 digit after the decimal point when
        /// truncated, 2 digits otherwise.
        /// </returns>
        public static string GetSizeDescription(UInt64 bytes, bool truncate)
        {
            // Binary units: 1,572,864 bytes gives "1.5 MB".
            UInt64 KByte = 1024;
            UInt64 MByte = KByte * KByte;
            UInt64 GByte = KByte * KByte * KByte;
            UInt64 TByte = KByte * KByte * KByte * KByte;
            return GetSizeDescription(bytes, KByte, MByte, GByte, TByte, truncate);
        }

        /// <summary>
        /// Get the aggregate size based upon the provided unit scalar
        /// metrics.
        /// </summary>
        /// <param name="bytes">
        /// the aggregate size in bytes
        /// </param>
        /// <param name="kbyte">
        /// the aggregate size of K
        /// </param>
        /// <param name="mbyte">
        /// the aggregate size of M
        /// </param>
        /// <param name="gbyte">
        /// the aggregate size of G
        /// </param>
        /// <param name="tbyte">
        /// the aggregate size of T
        /// </param>
        /// <param name="truncate">
        /// the truncate fractional digits or not
        /// </param>
        /// <returns>
        /// the aggregate size as "xx.xx SizeLabel", for example "15.32 MB"
        /// with a fractional limit of 1 digit after the decimal point when
        /// truncated, 2 digits otherwise.
        /// </returns>
        public static string GetSizeDescription(UInt64 bytes, UInt64 kbyte, UInt64 mbyte, UInt64 gbyte, UInt64 tbyte, bool truncate)
        {
            string sizeDescription;
            Double size = bytes;

            // Each unit is chosen while the value is still below the next unit. So a value just
            // under the next unit can round up, for example "1000 KB" in decimal.
            if (bytes < kbyte)
            {
                sizeDescription = StringTranslator.GetString( "ElromexTools.SizeDescription.Byte" );
            }
            else if (bytes < mbyte)
            {
                sizeDescription = StringTranslator.GetString( "ElromexTools.SizeDescription.KByte" );
                size = (Double)bytes / kbyte;
            }
            else if (bytes < gbyte)
            {
                sizeDescription = StringTranslator.GetString( "ElromexTools.SizeDescription.MByte" );
                size = (Double)bytes / mbyte;
            }
            else if (bytes < tbyte)
            {
                sizeDescription = StringTranslator.GetString( "ElromexTools.SizeDescription.GByte" );
                size = (Double)bytes / gbyte;
            }
            else
            {
                sizeDescription = StringTranslator.GetString( "ElromexTools.SizeDescription.TByte" );
                size = (Double)bytes / tbyte;
            }

            // The "#" digits round the value and drop trailing zeros, so 2.0 prints as "2".
            return String.Format(truncate ? "{0:0.#} {1}" : "{0:0.##} {1}", size, sizeDescription);
        }
    }
}
