// Stand-in for the prayer-data web service, which can't be had here: the computations behind
// its answers.
//
// Method. The sun's declination and the equation of time come from the day of the year through
// the fractional-year series of the NOAA solar calculator, evaluated at the hour of each event
// (three passes). Solar noon (UTC minutes) = 720 - 4 * longitude - equation of time. An event at
// sun altitude h is noon -/+ 4 * H minutes, with cos H = (sin h - sin lat sin decl) /
// (cos lat cos decl).
//   Imsak (fajr)  sun 18 degrees below the horizon, morning
//   Gunes         sunrise, altitude -0.833 degrees (refraction and the sun's radius); also GunesDogus
//   Ogle (dhuhr)  solar noon
//   Ikindi (asr)  shadow = 1 x object + noon shadow: h = atan(1 / (1 + tan|lat - decl|))
//   Aksam         sunset, altitude -0.833 degrees; also GunesBatis
//   Yatsi (isha)  sun 17 degrees below the horizon, evening
// Where the sun never gets 18 or 17 degrees below the horizon (high latitudes in summer), Imsak
// is sunrise less a seventh of the night and Yatsi sunset plus a seventh of the night.
// Times are given in the district's local time (its fixed UTC offset), rounded to the minute.
using System.Globalization;

namespace PrayerDataServer
{
    public static class SunCalculator
    {
        private const double KaabaLat = 21.4225, KaabaLon = 39.8262, EarthRadiusKm = 6371;
        private static readonly HijriCalendar hijri = new HijriCalendar();

        private static double Rad(double deg) { return deg * Math.PI / 180; }
        private static double Deg(double rad) { return rad * 180 / Math.PI; }

        /// <summary>Initial great-circle bearing from the place to the Kaaba, whole degrees 0-359.</summary>
        public static int QiblaBearing(double lat, double lon)
        {
            double p1 = Rad(lat), p2 = Rad(KaabaLat), dl = Rad(KaabaLon - lon);
            double bearing = Deg(Math.Atan2(Math.Sin(dl) * Math.Cos(p2), Math.Cos(p1) * Math.Sin(p2) - Math.Sin(p1) * Math.Cos(p2) * Math.Cos(dl)));
            return (int)Math.Round((bearing + 360) % 360) % 360;
        }

        /// <summary>Great-circle (haversine) distance to the Kaaba in whole km.</summary>
        public static int KaabaDistanceKm(double lat, double lon)
        {
            double dp = Rad(KaabaLat - lat), dl = Rad(KaabaLon - lon);
            double a = Math.Pow(Math.Sin(dp / 2), 2) + Math.Cos(Rad(lat)) * Math.Cos(Rad(KaabaLat)) * Math.Pow(Math.Sin(dl / 2), 2);
            return (int)Math.Round(2 * EarthRadiusKm * Math.Asin(Math.Sqrt(a)));
        }

        /// <summary>Declination (radians) and equation of time (minutes) at an hour (UTC) of a day of the year.</summary>
        private static (double decl, double eqTime) Sun(int dayOfYear, double hourUtc)
        {
            double g = 2 * Math.PI / 365 * (dayOfYear - 1 + (hourUtc - 12) / 24);
            double eqTime = 229.18 * (0.000075 + 0.001868 * Math.Cos(g) - 0.032077 * Math.Sin(g)
                - 0.014615 * Math.Cos(2 * g) - 0.040849 * Math.Sin(2 * g));
            double decl = 0.006918 - 0.399912 * Math.Cos(g) + 0.070257 * Math.Sin(g) - 0.006758 * Math.Cos(2 * g)
                + 0.000907 * Math.Sin(2 * g) - 0.002697 * Math.Cos(3 * g) + 0.00148 * Math.Sin(3 * g);
            return (decl, eqTime);
        }

        /// <summary>
        /// UTC minutes of the day when the sun is at the altitude (degrees, from the declination)
        /// before noon (side -1), after it (+1), or solar noon (0); null if it never gets there.
        /// </summary>
        private static double? EventUtc(int dayOfYear, double lat, double lon, Func<double, double> altitude, int side)
        {
            double t = 720 - 4 * lon;
            for (int pass = 0; pass < 3; pass++)
            {
                (double decl, double eqTime) = Sun(dayOfYear, t / 60);
                double noon = 720 - 4 * lon - eqTime;
                double hourAngle = 0;
                if (side != 0)
                {
                    double cosH = (Math.Sin(Rad(altitude(decl))) - Math.Sin(Rad(lat)) * Math.Sin(decl)) / (Math.Cos(Rad(lat)) * Math.Cos(decl));
                    if (cosH < -1 || cosH > 1)
                    {
                        return null;
                    }
                    hourAngle = Deg(Math.Acos(cosH));
                }
                t = noon + side * 4 * hourAngle;
            }
            return t;
        }

        private static string Clock(double utcMinutes, double utcOffsetHours)
        {
            int m = (((int)Math.Round(utcMinutes + utcOffsetHours * 60)) % 1440 + 1440) % 1440;
            return (m / 60).ToString("00") + ":" + (m % 60).ToString("00");
        }

        /// <summary>One day's entry of the vakit answer for a place.</summary>
        public static object Day(DateTime date, double lat, double lon, double utcOffset)
        {
            int doy = date.DayOfYear;
            double sunrise = EventUtc(doy, lat, lon, d => -0.833, -1).Value;
            double sunset = EventUtc(doy, lat, lon, d => -0.833, 1).Value;
            double night = sunrise + 1440 - sunset;
            double fajr = EventUtc(doy, lat, lon, d => -18, -1) ?? sunrise - night / 7;
            double isha = EventUtc(doy, lat, lon, d => -17, 1) ?? sunset + night / 7;
            double dhuhr = EventUtc(doy, lat, lon, d => 0, 0).Value;
            double asr = EventUtc(doy, lat, lon, d => Deg(Math.Atan(1 / (1 + Math.Tan(Math.Abs(Rad(lat) - d))))), 1).Value;
            return new
            {
                Imsak = Clock(fajr, utcOffset),
                Gunes = Clock(sunrise, utcOffset),
                Ogle = Clock(dhuhr, utcOffset),
                Ikindi = Clock(asr, utcOffset),
                Aksam = Clock(sunset, utcOffset),
                Yatsi = Clock(isha, utcOffset),
                GunesDogus = Clock(sunrise, utcOffset),
                GunesBatis = Clock(sunset, utcOffset),
                HicriTarih = hijri.GetDayOfMonth(date) + "." + hijri.GetMonth(date) + "." + hijri.GetYear(date),
                MiladiTarih = date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture)
            };
        }
    }
}
