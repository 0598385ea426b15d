/*
 * Reaches the editor's MaskBinaryParsing type by reflection. It checks that Pack and Unpack
 * round-trip stroke data together with a version, and that Unpack refuses input without a valid
 * header, with the wrong length, or null.
 */
using System;
using System.Reflection;
using Xunit;

namespace Tests.Movie
{
    // The mask brush packs its stroke data with a header before it stores it in the mask effect,
    // and unpacks it when the mask is read back.
    public class MaskBinaryParsingTests
    {
        /// <summary>
        /// Passing true makes GetType throw when the class is loaded if it cannot be found, instead
        /// of returning a null that would fail later.
        /// </summary>
        private static readonly Type Parsing = Assembly.Load("X_MovieEditorComponents").GetType(
            "Braveren.RenroTia.EditorComponents.MovieEditorComponents.MaskBinaryParsing", true);

        private static byte[] Pack(byte[] data, int version)
        {
            return (byte[])Parsing.GetMethod("Pack").Invoke(null, new object[] { data, version });
        }

        private static byte[] Unpack(byte[] pack, out int version)
        {
            // Invoke writes the out parameter back into the argument array, so the version is read
            // from args[1] after the call.
            object[] args = { pack, 0 };
            byte[] data = (byte[])Parsing.GetMethod("Unpack").Invoke(null, args);
            version = (int)args[1];
            return data;
        }

        [Fact]
        public void PackedMaskDataUnpacksWithItsVersion()
        {
            byte[] pack = Pack(new byte[] { 1, 2, 3 }, 7);
            // Three data bytes pack into 15, so the header adds 12 bytes.
            Assert.Equal(15, pack.Length);

            int version;
            Assert.Equal(new byte[] { 1, 2, 3 }, Unpack(pack, out version));
            Assert.Equal(7, version);
        }

        [Fact]
        public void DataWithoutTheHeaderOrWithAWrongLengthIsRejected()
        {
            int version;
            // Thirteen bytes without the header give a null result, and Unpack reports the version
            // as -1.
            Assert.Null(Unpack(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, out version));
            Assert.Equal(-1, version);

            byte[] pack = Pack(new byte[] { 1, 2, 3 }, 7);
            // One byte added after a good pack makes the length wrong, so it is rejected too.
            Array.Resize(ref pack, pack.Length + 1);
            Assert.Null(Unpack(pack, out version));
            Assert.Null(Unpack(null, out version));
        }
    }
}
