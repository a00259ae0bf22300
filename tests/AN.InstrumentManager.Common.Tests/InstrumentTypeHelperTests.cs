/*
 * Checks that every valid InstrumentType maps to a unique, non-empty display name that GetByName
 * maps back, and that unknown or null names fall back to None.
 */
using System;
using System.Linq;
using AN.InstrumentManager.Common.Enums;
using Xunit;

namespace AN.InstrumentManager.Common.Tests
{
    public class InstrumentTypeHelperTests
    {
        [Fact]
        public void EveryInstrumentType_GoesToItsDisplayNameAndBack()
        {
            // IsValid drops None, which has an empty name and could not round-trip.
            var types = Enum.GetValues(typeof(InstrumentType)).Cast<InstrumentType>().Where(t => t.IsValid()).ToList();

            foreach (var type in types)
            {
                Assert.NotEmpty(type.GetNameString());
                Assert.Equal(type, type.GetNameString().GetByName());
            }
            // Distinct names keep GetByName unambiguous.
            Assert.Equal(types.Count, types.Select(t => t.GetNameString()).Distinct().Count());
        }

        [Fact]
        public void UnknownName_IsNone_AndNoneHasNoName()
        {
            Assert.Equal(InstrumentType.None, "sartorius rennedor vision".GetByName());
            Assert.Equal(InstrumentType.None, InstrumentTypeHelper.GetByName(null));
            Assert.Equal(string.Empty, InstrumentType.None.GetNameString());
            Assert.False(InstrumentType.None.IsValid());
        }
    }
}
