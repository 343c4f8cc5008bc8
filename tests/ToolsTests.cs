/*
 * Checks Tools' time parsing and formatting and ConvertGPS coordinate shifting.
 */
using System;
using Xunit;

namespace Tests
{
    public class ToolsTests
    {
        [Fact]
        public void ServerTimesReadAsLocalTime()
        {
            // The input is Unix seconds, which yield 2023-11-14 22:13:20 UTC, returned as local
            // time.
            DateTime time = Tools.StrToTime("1700000000");
            Assert.Equal(new DateTime(2023, 11, 14, 22, 13, 20, DateTimeKind.Utc).ToLocalTime(), time);
            // The same instant in milliseconds formats to the matching local time string.
            Assert.Equal(time.ToString("yyyy-MM-dd HH:mm:ss"), Tools.TimeMillToStrTime("1700000000000"));
        }

        [Fact]
        public void GpsConvertsInsideChinaOnly()
        {
            // This point shifts by about 0.0014 in latitude and 0.0062 in longitude.
            ConvertGPS.gps84_To_Gcj02(39.90611, 116.3911, out double lat, out double lon);
            Assert.Equal(39.9075, lat, 4);
            Assert.Equal(116.3973, lon, 4);
            // A point outside China comes back unchanged.
            ConvertGPS.gps84_To_Gcj02(35.6812, 139.7671, out lat, out lon);
            Assert.Equal((35.6812, 139.7671), (lat, lon));
        }
    }
}
