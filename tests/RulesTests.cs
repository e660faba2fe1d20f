using meldenex.data;
using meldenex.data.location;
using meldenex.utils;
using Xunit;

namespace Tests
{
    public class RulesTests
    {
        [Fact]
        public void NumbersShowWholeBelowAMillionThenByWordSuffix()
        {
            Assert.Equal("999999 ", 999999.9.FormatNumber());
            Assert.Equal("1.5 Million", 1500000d.FormatNumber());
            Assert.Equal("25 Million", 25000000d.FormatNumber());
            Assert.Equal("10.15 Million", 10150000d.FormatNumber()); // 1.015 times 10, shown to 15 digits
            Assert.Equal("250 Billion", 250e9.FormatNumber());
        }

        [Fact]
        public void TimesShowTheirTwoLargestUnits()
        {
            Assert.Equal("1h 02m", 3725d.FormatTime());
            Assert.Equal("2m 05s", 125L.FormatTime());
            Assert.Equal("05s", 5d.FormatTime());
            Assert.Equal("2h", 7200d.FormatTimeSingle());
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 0)]
        [InlineData(-1, 3)]
        public void AHexNeighbourLeadsBackByTheOppositeDirection(int row, int col)
        {
            foreach (Direction d in new[] { Direction.E, Direction.NE, Direction.SE, Direction.W, Direction.SW, Direction.NW })
            {
                int r = row, c = col;
                Coords.Neighboor(ref r, ref c, d);
                Coords.Neighboor(ref r, ref c, TypeUtil.OppositeDirection(d));
                Assert.Equal((row, col), (r, c));
            }
        }

        [Fact]
        public void RowsAreStaggeredSoNorthEastDependsOnTheRow()
        {
            int r = 0, c = 0;
            Coords.Neighboor(ref r, ref c, Direction.NE);
            Assert.Equal((1, 0), (r, c));
            r = 1; c = 0;
            Coords.Neighboor(ref r, ref c, Direction.NE);
            Assert.Equal((2, 1), (r, c));
        }
    }
}
