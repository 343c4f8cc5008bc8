/*
 * Shifts WGS-84 coordinates to GCJ-02, returning them unchanged outside a box around China. Both
 * offsets are polynomial-plus-sine functions of the distance from longitude 105 and latitude 35.
 * The offsets are then scaled to degrees using the latitude's sine and the constants a and ee.
 */
using System;

/// <summary>
/// WGS-84 坐标转 GCJ-02（火星坐标），中国境外不变
/// </summary>
public static class ConvertGPS
{
    private const double pi = 3.1415926535897932384626;
    private const double a = 6378245.0;
    private const double ee = 0.00669342162296594323;

    public static void gps84_To_Gcj02(double lat, double lon, out double lat_out, out double lon_out)
    {
        // For example, lat 40, lon 0 has lon < 72.004, so it is returned as given.
        if (OutOfChina(lat, lon))
        {
            lat_out = lat;
            lon_out = lon;
            return;
        }
        // Both transforms take x = longitude offset and y = latitude offset, in that order.
        double dLat = TransformLat(lon - 105.0, lat - 35.0);
        double dLon = TransformLon(lon - 105.0, lat - 35.0);
        double radLat = lat / 180.0 * pi;
        double magic = Math.Sin(radLat);
        magic = 1 - ee * magic * magic;
        double sqrtMagic = Math.Sqrt(magic);
        // The offsets are scaled by latitude-dependent factors built from a and ee, so the same
        // raw offset yields different degree shifts at different latitudes.
        dLat = (dLat * 180.0) / ((a * (1 - ee)) / (magic * sqrtMagic) * pi);
        dLon = (dLon * 180.0) / (a / sqrtMagic * Math.Cos(radLat) * pi);
        lat_out = lat + dLat;
        lon_out = lon + dLon;
    }

    private static bool OutOfChina(double lat, double lon)
    {
        // A plain rectangle test on both axes, so every point inside that box is shifted.
        return lon < 72.004 || lon > 137.8347 || lat < 0.8293 || lat > 55.8271;
    }

    private static double TransformLat(double x, double y)
    {
        double ret = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x));
        ret += (20.0 * Math.Sin(6.0 * x * pi) + 20.0 * Math.Sin(2.0 * x * pi)) * 2.0 / 3.0;
        ret += (20.0 * Math.Sin(y * pi) + 40.0 * Math.Sin(y / 3.0 * pi)) * 2.0 / 3.0;
        ret += (160.0 * Math.Sin(y / 12.0 * pi) + 320 * Math.Sin(y * pi / 30.0)) * 2.0 / 3.0;
        return ret;
    }

    private static double TransformLon(double x, double y)
    {
        double ret = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x));
        ret += (20.0 * Math.Sin(6.0 * x * pi) + 20.0 * Math.Sin(2.0 * x * pi)) * 2.0 / 3.0;
        ret += (20.0 * Math.Sin(x * pi) + 40.0 * Math.Sin(x / 3.0 * pi)) * 2.0 / 3.0;
        ret += (150.0 * Math.Sin(x / 12.0 * pi) + 300.0 * Math.Sin(x / 30.0 * pi)) * 2.0 / 3.0;
        return ret;
    }
}
