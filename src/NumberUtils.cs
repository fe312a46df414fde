using System;

public static class NumberUtils
{

    public static string[] units;

    public static double[] divisors;

    /// <summary>
    /// units[i] is the suffix for 10^(3i): "", K, M, B, T, then two-letter codes Aa..Az, Ba..
    /// through Zz, 681 entries in all. Builds once; later calls return at once.
    /// </summary>
    public static void InitUnits()
    {
        if (units != null)
        {
            return;
        }

        int singleUnits = 5;
        int doubleUnits = 26 * 26;
        int total = singleUnits + doubleUnits;

        units = new string[total];
        units[0] = string.Empty;
        units[1] = "K";
        units[2] = "M";
        units[3] = "B";
        units[4] = "T";

        for (int i = 5; i < units.Length; ++i)
        {
            int input = i - singleUnits;
            int div = input / 26;
            int rem = input % 26;
            div += Convert.ToInt32('A');
            rem += Convert.ToInt32('a');
            units[i] = Convert.ToChar(div).ToString () + Convert.ToChar(rem).ToString ();
        }

        divisors = new double[units.Length];
        for (int i = 0; i < divisors.Length; ++i)
        {
            // Math.Pow overflows to +Infinity from i = 103 (10^309), so a finite double never
            // reaches a suffix beyond index 102.
            divisors[i] = Math.Pow(10.0, i * 3);
        }
    }


    public static string ToGameDisplayString(this double value)
    {
        // NaN is shown as "0".
        if (Double.IsNaN(value))
        {
            return "0";
        }
    
        if (units == null)
        {
            InitUnits();
        }

        int a = 0, b = divisors.Length - 1;

        if (Double.IsPositiveInfinity(value))
        {
            return Language.Get("ui_text_astronomical","Game");
        }

        if (Double.IsNaN(value) || Double.IsNegativeInfinity(value))
        {
            return value.ToString();
        }

        // divisors[0] is 1, so values below 1, negatives included, are printed unabbreviated.
        if (value < divisors[a])
        {
            //Already in bounds, just return the value
            return value.ToString();
        }

        if (value >= divisors[b])
        {
            return (value / divisors[b]).ToString("0.00") + units[b];
        }

        int h = (b + a) / 2;
        // Binary search keeping divisors[a] <= value < divisors[b], until divisors[h] <= value <
        // divisors[h+1]. 1,234,567 stops at h = 2 and shows "1.23M".
        while (!(value >= divisors[h] && value < divisors[h + 1]))
        {
            if(value < divisors[h])
            {
                b = h;
            }
            else if(value >= divisors[h + 1])
            {
                a = h + 1;
            }

            h = (b + a) / 2;
        }

        // Below 1000 the value is rounded to a whole number: 999.6 gives "1000".
        if (h == 0)
        {
			return value.ToString("0");
        }
		
		return (value / divisors[h]).ToString("0.00") + units[h];
    }

    public static string ToGameDisplayString(this BigNumber value)
    {
        if (units == null)
        {
            InitUnits();
        }
            
        // units_index picks the suffix and the remainder shifts the significand. Exponent 7 with
        // significand 1.5 gives 15 with "M", shown as "15.00M".
        int exponent = value.Exponent;
        int units_index = exponent / 3;
        int remainder_exponent = exponent % 3;

        // Must return before REMAINDER_EXPONENT_VALUE is indexed: % keeps the sign, so a negative
        // exponent gives a negative remainder.
        if (exponent < 0)
        {
            return value.ToString(4);
        }
        if (units_index == 0)
        {
            return (value.Significand * REMAINDER_EXPONENT_VALUE[remainder_exponent]).ToString("0");
        }
        else if (units_index > units.Length - 1)
        {
            return value.ToString(4);
        }
        return (value.Significand * REMAINDER_EXPONENT_VALUE[remainder_exponent]).ToString("0.00") + units [units_index];
    }

    /// <summary>
    /// Indexed by exponent % 3, which is 0..2 once negative exponents are excluded.
    /// </summary>
    private static float[] REMAINDER_EXPONENT_VALUE = new float[]
    {
        1.0f, 10.0f, 100.0f
    };
}
