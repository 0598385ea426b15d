/*
 * NumberId is a minimal ID: number 0 is invalid, equality goes by number, and its parent is always
 * InvalidId. Through it the tests check that ID's == and != go through Equals and accept null on
 * either side, and that an id used as a condition is false when invalid. OperatorId is checked for
 * equality by its three guids and for reading back from its own XML.
 */
using System;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
    /// <summary>
    /// Object ids compared and tested as the callers do: ==, != and "if (id)".
    /// </summary>
    public class IdTests
    {
        private class NumberId : ID
        {
            private readonly uint _number;

            public NumberId(uint number) { _number = number; }

            public override bool IsInvalid() { return _number == 0; }

            public override bool Equals(object obj) { return obj is NumberId && ((NumberId)obj)._number == _number; }

            public override int GetHashCode() { return (int)_number; }

            public override ID GetParentID() { return InvalidId; }
        }

        [Fact]
        public void EqualityGoesThroughValueAndHandlesNull()
        {
            ID a = new NumberId(7), b = new NumberId(7);
            Assert.True(a == b);
            Assert.False(a != b);
            Assert.True(a != new NumberId(8));
            Assert.False(a == null);
            Assert.True(null != a);
            Assert.True((ID)null == null);
        }

        [Fact]
        public void InvalidIdsTestFalse()
        {
            // InvalidId is its own parent, so walking up the parents ends on it.
            Assert.True(ID.InvalidId == ID.InvalidId.GetParentID());
            Assert.False(ID.InvalidId);
            Assert.False(new NumberId(0));
            Assert.True(new NumberId(3));
            // Both ids are invalid but not equal, so == compares values and not validity.
            Assert.False(ID.InvalidId == new NumberId(0));
        }

        [Fact]
        public void OperatorIdsAreEqualByTheirThreeGuidsAndReadBackFromXml()
        {
            OperatorId id = new OperatorId(Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
            Assert.Equal(id, new OperatorId(id.XML.DocumentElement));
            // Swapping the UI and operator guids gives a different id: each guid counts by its
            // position.
            Assert.True(id != new OperatorId(id.Engine, id.UI, id.Operator));
            Assert.True(OperatorId.Empty.IsEmpty);
        }
    }
}
