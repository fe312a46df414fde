/*
 * Idle-game number: Significand × 10^Exponent, with |Significand| in [1, 10) or 0, so values go
 * far beyond double's range. default(BigNumber) is zero. Saved in JSON as its two fields.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Options;

[Serializable]
public struct BigNumber : IComparable<BigNumber>
{
    public static readonly BigNumber ZERO = new BigNumber(0);
    public static readonly BigNumber ONE = new BigNumber(1);

    // Beyond this many powers of ten apart, the smaller number is lost in the larger one's digits.
    private const int PRECISION_EXPONENT = 17;

    /// <summary>
    /// With the magnitude kept in [1, 10), each non-zero value has one form, which lets CompareTo
    /// order numbers by exponent first.
    /// </summary>
    public double Significand;
    public int Exponent;

    public BigNumber(double value) : this(value, 0)
    {
    }

    /// <summary>
    /// Any double is normalized here. For example, (2500, 3) gives shift 3, significand 2.5 and
    /// exponent 6.
    /// </summary>
    public BigNumber(double significand, int exponent)
    {
        Significand = 0;
        Exponent = 0;
        if (significand == 0)
        {
            // Zero returns early because Log10(0) is negative infinity; both fields stay 0.
            return;
        }
        int shift = (int)Math.Floor(Math.Log10(Math.Abs(significand)));
        significand /= Math.Pow(10, shift);
        // Log10 can be off by one ulp at exact powers of ten.
        if (Math.Abs(significand) >= 10)
        {
            significand /= 10;
            shift++;
        }
        else if (Math.Abs(significand) < 1)
        {
            significand *= 10;
            shift--;
        }
        Significand = significand;
        Exponent = exponent + shift;
    }

    public BigNumber(BigNumber value)
    {
        this = value;
    }

    public static implicit operator BigNumber(double value)
    {
        return new BigNumber(value);
    }

    public static BigNumber operator -(BigNumber a)
    {
        // Only the sign flips, on a copy. The normalized magnitude and the exponent are unchanged.
        a.Significand = -a.Significand;
        return a;
    }

    public static BigNumber operator +(BigNumber a, BigNumber b)
    {
        // How many powers of ten b's exponent lies above a's.
        int shift = b.Exponent - a.Exponent;
        // A zero a, or a b more than 17 powers of ten larger, returns b unchanged. For example,
        // 1e20 + 1e40 gives 1e40.
        if (a.Significand == 0 || (b.Significand != 0 && shift > PRECISION_EXPONENT))
        {
            return b;
        }
        // In the same way, a zero b or a b more than 17 powers of ten smaller leaves a as it is.
        if (b.Significand == 0 || shift < -PRECISION_EXPONENT)
        {
            return a;
        }
        // b is scaled to a's exponent and the constructor renormalizes the sum. For example, 9e3 +
        // 2e3 gives 11 at exponent 3, which becomes 1.1e4, and 5e3 + 2e1 gives 5.02e3.
        return new BigNumber(a.Significand + b.Significand * Math.Pow(10, shift), a.Exponent);
    }

    public static BigNumber operator -(BigNumber a, BigNumber b)
    {
        return a + -b;
    }

    public static BigNumber operator *(BigNumber a, BigNumber b)
    {
        // Significands multiply into [1, 100) and exponents add, and the constructor moves any
        // carry. For example, 5e2 × 4e3 gives 20 at exponent 5, which becomes 2e6.
        return new BigNumber(a.Significand * b.Significand, a.Exponent + b.Exponent);
    }

    public static BigNumber operator /(BigNumber a, BigNumber b)
    {
        // The quotient of two normalized significands lies in (0.1, 10). For example, 2e5 / 4e2
        // gives 0.5 at exponent 3, which becomes 5e2.
        return new BigNumber(a.Significand / b.Significand, a.Exponent - b.Exponent);
    }

    public int CompareTo(BigNumber other)
    {
        int sign = Math.Sign(Significand);
        int otherSign = Math.Sign(other.Significand);
        // Different signs, or both zero, are decided by sign alone, so zero sorts below any
        // positive and above any negative.
        if (sign != otherSign || sign == 0)
        {
            return sign.CompareTo(otherSign);
        }
        if (Exponent != other.Exponent)
        {
            // For positives the larger exponent wins, and for negatives the order reverses. For
            // example, -1e5 is less than -1e3.
            return Exponent.CompareTo(other.Exponent) * sign;
        }
        // With equal exponents the significands decide, and they already carry the sign.
        return Significand.CompareTo(other.Significand);
    }

    public static bool operator <(BigNumber a, BigNumber b) { return a.CompareTo(b) < 0; }
    public static bool operator >(BigNumber a, BigNumber b) { return a.CompareTo(b) > 0; }
    public static bool operator <=(BigNumber a, BigNumber b) { return a.CompareTo(b) <= 0; }
    public static bool operator >=(BigNumber a, BigNumber b) { return a.CompareTo(b) >= 0; }
    public static bool operator ==(BigNumber a, BigNumber b) { return a.CompareTo(b) == 0; }
    public static bool operator !=(BigNumber a, BigNumber b) { return a.CompareTo(b) != 0; }

    public override bool Equals(object obj)
    {
        return obj is BigNumber && this == (BigNumber)obj;
    }

    public override int GetHashCode()
    {
        return Significand.GetHashCode() ^ Exponent;
    }

    public static BigNumber Round(BigNumber value)
    {
        return RoundWith(value, Math.Round);
    }

    public static BigNumber Floor(BigNumber value)
    {
        return RoundWith(value, Math.Floor);
    }

    /// <summary>
    /// From 10^16 up every digit a double holds is already a whole number.
    /// </summary>
    private static BigNumber RoundWith(BigNumber value, Func<double, double> round)
    {
        // Values with exponent 15 or lower round through double. For example, 1.2345e2 rounds to
        // 123 and is normalized to 1.23e2.
        return value.Exponent > 15 ? value : new BigNumber(round(value.ToDouble()));
    }

    public static BigNumber Max(BigNumber a, BigNumber b)
    {
        return a >= b ? a : b;
    }

    public static BigNumber Min(BigNumber a, BigNumber b)
    {
        return a <= b ? a : b;
    }

    /// <summary>
    /// Beyond double's range this is an infinity.
    /// </summary>
    public double ToDouble()
    {
        // Very negative exponents collapse to 0. For example, 2.5e3 gives 2500.
        return Significand * Math.Pow(10, Exponent);
    }

    public float ToFloat()
    {
        return (float)ToDouble();
    }

    public int ToInt32()
    {
        return (int)ToDouble();
    }

    /// <summary>
    /// Scientific notation with the given number of decimals, e.g. ToString(4) of 1.23e406 gives
    /// "1.2300e406".
    /// </summary>
    public string ToString(int decimals)
    {
        // Formatting rounds the significand, so 9.996e3 with 2 decimals prints "10.00e3".
        return Significand.ToString("F" + decimals) + "e" + Exponent;
    }

    public override string ToString()
    {
        return ToString(2);
    }

    /// <summary>
    /// Lets DOTween run a tween between two BigNumbers.
    /// </summary>
    public class TweenPlugin : ABSTweenPlugin<BigNumber, BigNumber, NoOptions>
    {
        public override BigNumber ConvertToStartValue(TweenerCore<BigNumber, BigNumber, NoOptions> t, BigNumber value)
        {
            return value;
        }

        public override void SetRelativeEndValue(TweenerCore<BigNumber, BigNumber, NoOptions> t)
        {
            // A relative tween's end value is the start plus the given offset.
            t.endValue = t.startValue + t.endValue;
        }

        public override void SetChangeValue(TweenerCore<BigNumber, BigNumber, NoOptions> t)
        {
            t.changeValue = t.endValue - t.startValue;
        }

        public override float GetSpeedBasedDuration(NoOptions options, float unitsXSecond, BigNumber changeValue)
        {
            // The duration is the size of the change, as a float, divided by the units per second.
            // For example, a change of 300 at 100 per second lasts 3 seconds.
            return Math.Abs(changeValue.ToFloat()) / unitsXSecond;
        }

        public override void EvaluateAndApply(NoOptions options, Tween t, bool isRelative, DOGetter<BigNumber> getter, DOSetter<BigNumber> setter, float elapsed, BigNumber startValue, BigNumber changeValue, float duration)
        {
            // Linear interpolation: halfway through, a start of 100 and a change of 50 give 125.
            setter(startValue + changeValue * (elapsed / duration));
        }
    }
}
