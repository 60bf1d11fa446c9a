/*
 * Checks EnumHelperT lookups over an enum with gaps, a negative value and one Description
 * attribute. Also checks that PropertyHelper names only a plain member access.
 */
using System;
using System.ComponentModel;
using Xunit;

namespace RALRIZA.Common.Tests
{
    public class EnumAndPropertyTests
    {
        public enum Status
        {
            [Description("Waiting for payment")]
            Open = 1,
            Paid = 4,
            Closed = -2,
        }

        public class Customer
        {
            public string Name { get; set; }
        }

        [Fact]
        public void EnumHelperLooksUpIdsNamesAndDescriptions()
        {
            Assert.Equal(4, EnumHelperT<Status>.GetID("Paid"));
            // An unknown name gives -1, and IsExists matches names case-sensitively.
            Assert.Equal(-1, EnumHelperT<Status>.GetID("Lost"));
            Assert.True(EnumHelperT<Status>.IsExists("Closed"));
            Assert.False(EnumHelperT<Status>.IsExists("closed"));
            Assert.Equal("Waiting for payment", EnumHelperT<Status>.GetDescription(Status.Open));
            Assert.Equal("Paid", EnumHelperT<Status>.GetDescription((object)Status.Paid));
            // Without a Description attribute, the member name is returned, and a value that has
            // no member gives an empty string.
            Assert.Equal("", EnumHelperT<Status>.GetDescription((Status)9));
            Assert.Equal(Status.Closed, EnumHelperT<Status>.GetEnum(-2));
            // A number with no member gives the zero value, even though Status defines no member
            // 0.
            Assert.Equal((Status)0, EnumHelperT<Status>.GetEnum(9));
            // MaxValue is the largest value, 4, not the member count, 3.
            Assert.Equal(4, EnumHelperT<Status>.MaxValue);
            Assert.Equal(3, EnumHelperT<Status>.Count);
            Assert.Contains(-2, EnumHelperT<Status>.Values);
            Assert.Contains("Waiting for payment", EnumHelperT<Status>.Descriptions);
            Assert.Contains(Status.Paid, EnumHelperT<Status>.Enums);
        }

        [Fact]
        public void PropertyHelperNamesAMemberOnly()
        {
            Assert.Equal("Name", PropertyHelper<Customer>.GetName(x => x.Name));
            // A method call is not a member access, so GetName throws.
            Assert.Throws<InvalidOperationException>(() => PropertyHelper<Customer>.GetName(x => x.ToString()));
        }
    }
}
