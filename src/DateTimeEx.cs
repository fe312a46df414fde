using UnityEngine;

/// <summary>
/// Set of helper methods that format time spans as text.
/// </summary>
public static class DateTimeEx
{
    /// <summary>
    /// Convert seconds to minutes and seconds.
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static string SecondsToMinutesString(float seconds)
    {
        // Minutes are not wrapped into hours. 125.7 gives "2:05", 3700 gives "61:40".
        int minutes = Mathf.FloorToInt(seconds/60);
        int remainingSeconds = Mathf.FloorToInt(seconds-minutes*60);
        return string.Format("{0:0}:{1:00}",minutes,remainingSeconds);
    }

    /// <summary>
    /// Convert seconds to a string format of "hh:mm:ss"
    /// </summary>
    /// <param name="seconds">Seconds.</param>
    public static string SecondsToHourMinutesString(float seconds)
    {
        // 3725 seconds gives "1:02:05". Fractions of a second are floored.
        int hours = Mathf.FloorToInt(seconds / (60 * 60));
        int minutes = Mathf.FloorToInt((seconds - (hours * 3600f)) / 60);
        int remainingSeconds = Mathf.FloorToInt(seconds - (hours * 3600f) - (minutes * 60));
        return string.Format("{0:0}:{1:00}:{2:00}", hours, minutes, remainingSeconds);
    }

    public static string SecondsToHourMinutesString(double seconds)
    {
        double days = System.Math.Floor(seconds / (60 * 60 * 24));
        // These are total hours, not hours past the last full day. Below 3 days they can reach 71,
        // for example 200000 seconds gives "55:33:20".
        double hours = System.Math.Floor(seconds / (60 * 60));
        double minutes = System.Math.Floor((seconds - (hours * 3600)) / 60);
        double remainingSeconds = System.Math.Floor(seconds - (hours * 3600) - (minutes * 60));

        // From 3 days on the text switches to localized days and hours. 300000 seconds gives 3
        // days and 11 hours.
        if(days >= 3)
        {
            string daysText = string.Format(Language.Get("ui_textformat_days", "Game"), days);


            string hoursText = string.Format(Language.Get("ui_textformat_hour", "Game"), hours);
            double remainingHours = hours - (days * 24);
            if(remainingHours < 0)
            {
                remainingHours = 0;
            }
            else
            {
                hoursText = string.Format(Language.Get("ui_textformat_hour", "Game"), remainingHours);
            }

            return string.Format("{0} {1}", daysText, hoursText);
        }
        else
        {
            return string.Format("{0:0}:{1:00}:{2:00}", hours, minutes, remainingSeconds);
        }
    }
}
