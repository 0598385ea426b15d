/*
 * Checks that an enum marked with EnumLocalizationConverter gets that converter from
 * TypeDescriptor and reads invariant strings as XAML writes them, including a comma-separated
 * combination of flags.
 */
using System;
using System.ComponentModel;
using Braveren.LocalizationTools;
using Xunit;

namespace Tests.AppFramework
{
    public class EnumLocalizationConverterTests
    {
        /// <summary>
        /// Flags lets "First, Second" combine to 1 | 2, which is 3.
        /// </summary>
        [Flags]
        [TypeConverter(typeof(EnumLocalizationConverter))]
        public enum Sample
        {
            None = 0,
            First = 1,
            Second = 2,
        }

        [Fact]
        public void ReadsMemberNamesBackAsXamlWritesThem()
        {
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Sample));

            Assert.IsType<EnumLocalizationConverter>(converter);
            Assert.Equal(Sample.Second, converter.ConvertFromInvariantString("Second"));
            Assert.Equal(Sample.First | Sample.Second, converter.ConvertFromInvariantString("First, Second"));
        }
    }
}
