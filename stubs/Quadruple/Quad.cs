// Stands in for the Quadruple library's Quad: a floating-point value type whose range goes far past double's.
// A value is sign * significand * 2^exponent with a 64-bit significand (top bit set) and a 64-bit binary exponent
// (kept within +-2^62; past that a result is an infinity or zero). Results are rounded to nearest, ties to even.
// Besides what the game calls, it exposes Log10 (for NumberFormatting).
// ToString is the save format: Parse(q.ToString()) gives back exactly q, in any culture. Within about 1e+-19700 the text
// is the shortest decimal that reads back exactly ("123", "0.25", "1.2345E+400"); beyond that it is the exact binary form
// "0x<16 hex digits of the significand>p<binary exponent>" (e.g. "0x8000000000000000p+99999937"). Parse reads both,
// plus "Infinity", "-Infinity", "NaN". Through Newtonsoft a Quad is written as that string (QuadJsonConverter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Text;
using Newtonsoft.Json;

namespace Quadruple
{
    /// <summary>
    /// Sums, products, quotients, exact powers and decimal text are rounded through Round or
    /// RoundBig, which cut a wide UInt128 or BigInteger significand to 64 bits with ties to even,
    /// and then Finite, which turns an exponent past the limits into an infinity or zero. ToString
    /// asks Digits for one, two, three and more digits and keeps the first string that FromDecimal
    /// reads back to the same value, taking the 21-digit string unchecked. Digits and FromDecimal
    /// share BigPow10, and Log10 uses Pow10; both caches are locked and cleared once they hold more
    /// than 4096 entries.
    /// </summary>
    [JsonConverter(typeof(QuadJsonConverter))]
    public struct Quad
    {
        // Finite non-zero: _sig has its top bit set. When _sig == 0, _exp tells zero (0), infinity (1) or NaN (2).
        private ulong _sig;
        private long _exp;
        private bool _neg;

        private const long MaxExp = 1L << 62;
        private const long MinExp = -(1L << 62);
        private const ulong TopBit = 1UL << 63;

        private static readonly Quad NaNValue = new Quad { _sig = 0, _exp = 2 };
        private static readonly Quad PosInf = new Quad { _sig = 0, _exp = 1 };
        private static readonly Quad NegInf = new Quad { _sig = 0, _exp = 1, _neg = true };
        private static readonly Quad OneValue = 1L;

        public static Quad Zero => default(Quad);

        private bool IsZeroV => _sig == 0 && _exp == 0;
        private bool IsInfV => _sig == 0 && _exp == 1;
        private bool IsNaNV => _sig == 0 && _exp == 2;
        private bool IsFinite => _sig != 0 || _exp == 0;

        private static Quad Inf(bool neg) => neg ? NegInf : PosInf;

        private static Quad Finite(bool neg, ulong sig, long exp)
        {
            if (exp > MaxExp) return Inf(neg);
            if (exp < MinExp) return Zero;
            return new Quad { _sig = sig, _exp = exp, _neg = neg };
        }

        // Rounds m * 2^e (plus, when sticky, something smaller than one unit of m's last bit) to a Quad.
        private static Quad Round(bool neg, UInt128 m, long e, bool sticky)
        {
            if (m == UInt128.Zero) return Zero;
            int bits = 128 - (int)UInt128.LeadingZeroCount(m);
            if (bits <= 64)
            {
                int up = 64 - bits;
                return Finite(neg, (ulong)m << up, e - up);
            }
            int shift = bits - 64;
            ulong top = (ulong)(m >> shift);
            UInt128 rem = m & ((UInt128.One << shift) - UInt128.One);
            UInt128 half = UInt128.One << (shift - 1);
            bool roundUp = rem > half || (rem == half && (sticky || (top & 1) == 1));
            e += shift;
            if (roundUp)
            {
                top++;
                if (top == 0) { top = TopBit; e++; }
            }
            return Finite(neg, top, e);
        }

        private static Quad RoundBig(bool neg, BigInteger m, long e, bool sticky)
        {
            if (m.IsZero) return Zero;
            long bits = (long)m.GetBitLength();
            if (bits <= 64)
            {
                int up = (int)(64 - bits);
                return Finite(neg, (ulong)m << up, e - up);
            }
            int shift = (int)(bits - 64);
            BigInteger topBig = m >> shift;
            BigInteger rem = m - (topBig << shift);
            BigInteger half = BigInteger.One << (shift - 1);
            int c = rem.CompareTo(half);
            ulong top = (ulong)topBig;
            bool roundUp = c > 0 || (c == 0 && (sticky || (top & 1) == 1));
            e += shift;
            if (roundUp)
            {
                top++;
                if (top == 0) { top = TopBit; e++; }
            }
            return Finite(neg, top, e);
        }

        // ---- conversions ----

        public static implicit operator Quad(long v)
        {
            if (v == 0) return Zero;
            bool neg = v < 0;
            ulong m = neg ? (ulong)(-(v + 1)) + 1UL : (ulong)v;
            int lz = BitOperations.LeadingZeroCount(m);
            return new Quad { _sig = m << lz, _exp = -lz, _neg = neg };
        }

        public static implicit operator Quad(int v) => (long)v;

        public static implicit operator Quad(float v) => (double)v;

        public static implicit operator Quad(double d)
        {
            if (double.IsNaN(d)) return NaNValue;
            if (double.IsInfinity(d)) return Inf(d < 0);
            if (d == 0) return Zero;
            long bits = BitConverter.DoubleToInt64Bits(d);
            bool neg = bits < 0;
            int biased = (int)((bits >> 52) & 0x7FF);
            ulong frac = (ulong)bits & ((1UL << 52) - 1);
            ulong m;
            long e;
            if (biased == 0) { m = frac; e = -1074; }
            else { m = frac | (1UL << 52); e = biased - 1075; }
            int lz = BitOperations.LeadingZeroCount(m);
            return new Quad { _sig = m << lz, _exp = e - lz, _neg = neg };
        }

        public static explicit operator double(Quad q)
        {
            if (q.IsNaNV) return double.NaN;
            if (q.IsInfV) return q._neg ? double.NegativeInfinity : double.PositiveInfinity;
            if (q.IsZeroV) return 0.0;
            double r = Math.ScaleB((double)q._sig, (int)Math.Clamp(q._exp, -3000L, 3000L));
            return q._neg ? -r : r;
        }

        public static explicit operator float(Quad q) => (float)(double)q;

        public static explicit operator long(Quad q)
        {
            if (q.IsNaNV || q.IsZeroV) return 0;
            if (q.IsInfV || q._exp >= 0) return q._neg ? long.MinValue : long.MaxValue;
            if (q._exp <= -64) return 0;
            ulong mag = q._sig >> (int)(-q._exp);
            return q._neg ? -(long)mag : (long)mag;
        }

        public static explicit operator int(Quad q)
        {
            long l = (long)q;
            if (l > int.MaxValue) return int.MaxValue;
            if (l < int.MinValue) return int.MinValue;
            return (int)l;
        }

        // ---- arithmetic ----

        public static Quad operator -(Quad a)
        {
            if (a.IsNaNV || a.IsZeroV) return a;
            a._neg = !a._neg;
            return a;
        }

        public static Quad operator --(Quad a) => a - OneValue;

        // Compares magnitudes of two finite non-zero values.
        private static int CompareMag(Quad a, Quad b)
        {
            if (a._exp != b._exp) return a._exp < b._exp ? -1 : 1;
            return a._sig.CompareTo(b._sig);
        }

        public static Quad operator +(Quad a, Quad b)
        {
            if (a.IsNaNV || b.IsNaNV) return NaNValue;
            if (a.IsInfV || b.IsInfV)
            {
                if (a.IsInfV && b.IsInfV) return a._neg == b._neg ? a : NaNValue;
                return a.IsInfV ? a : b;
            }
            if (a.IsZeroV) return b;
            if (b.IsZeroV) return a;
            if (CompareMag(a, b) < 0) { Quad t = a; a = b; b = t; }
            // a has the larger magnitude, so a._exp >= b._exp.
            long d = a._exp - b._exp;
            UInt128 A = (UInt128)a._sig << 62;
            UInt128 B;
            if (d >= 126) B = UInt128.One; // all of b lies below the guard bits: only its stickiness counts
            else
            {
                UInt128 bs = (UInt128)b._sig << 62;
                B = bs >> (int)d;
                if ((B << (int)d) != bs) B |= UInt128.One;
            }
            UInt128 m = a._neg == b._neg ? A + B : A - B;
            return Round(a._neg, m, a._exp - 62, false);
        }

        public static Quad operator -(Quad a, Quad b) => a + (-b);

        public static Quad operator *(Quad a, Quad b)
        {
            if (a.IsNaNV || b.IsNaNV) return NaNValue;
            bool neg = a._neg != b._neg;
            if (a.IsInfV || b.IsInfV)
            {
                if (a.IsZeroV || b.IsZeroV) return NaNValue;
                return Inf(neg);
            }
            if (a.IsZeroV || b.IsZeroV) return Zero;
            UInt128 m = (UInt128)a._sig * b._sig;
            return Round(neg, m, a._exp + b._exp, false);
        }

        public static Quad operator /(Quad a, Quad b)
        {
            if (a.IsNaNV || b.IsNaNV) return NaNValue;
            bool neg = a._neg != b._neg;
            if (a.IsInfV)
                return b.IsInfV ? NaNValue : Inf(neg);
            if (b.IsInfV) return Zero;
            if (b.IsZeroV)
                return a.IsZeroV ? NaNValue : Inf(neg);
            if (a.IsZeroV) return Zero;
            UInt128 n = (UInt128)a._sig << 64;
            UInt128 q = n / b._sig;
            UInt128 r = n % b._sig;
            // two more quotient bits, so the quotient always has more than 64 bits before rounding
            UInt128 r4 = r << 2;
            q = (q << 2) | (r4 / b._sig);
            r = r4 % b._sig;
            return Round(neg, q, a._exp - b._exp - 66, r != UInt128.Zero);
        }

        /// <summary>Adds other to this value in place.</summary>
        public void Add(Quad other)
        {
            this = this + other;
        }

        // ---- comparison ----

        // Order of two non-NaN values.
        private static int Cmp(Quad a, Quad b)
        {
            int sa = a.Sign(), sb = b.Sign();
            if (sa != sb) return sa < sb ? -1 : 1;
            if (sa == 0) return 0;
            int c;
            if (a.IsInfV || b.IsInfV) c = a.IsInfV == b.IsInfV ? 0 : (a.IsInfV ? 1 : -1);
            else c = CompareMag(a, b);
            return sa > 0 ? c : -c;
        }

        private int Sign() => IsZeroV ? 0 : (_neg ? -1 : 1);

        public static bool operator ==(Quad a, Quad b) => !a.IsNaNV && !b.IsNaNV && Cmp(a, b) == 0;
        public static bool operator !=(Quad a, Quad b) => !(a == b);
        public static bool operator <(Quad a, Quad b) => !a.IsNaNV && !b.IsNaNV && Cmp(a, b) < 0;
        public static bool operator >(Quad a, Quad b) => !a.IsNaNV && !b.IsNaNV && Cmp(a, b) > 0;
        public static bool operator <=(Quad a, Quad b) => !a.IsNaNV && !b.IsNaNV && Cmp(a, b) <= 0;
        public static bool operator >=(Quad a, Quad b) => !a.IsNaNV && !b.IsNaNV && Cmp(a, b) >= 0;

        public override bool Equals(object obj)
        {
            if (!(obj is Quad)) return false;
            Quad o = (Quad)obj;
            return (IsNaNV && o.IsNaNV) || this == o;
        }

        public override int GetHashCode() => HashCode.Combine(_sig, _exp, _neg);

        // ---- functions ----

        public static Quad Min(Quad a, Quad b)
        {
            if (a.IsNaNV || b.IsNaNV) return NaNValue;
            return a <= b ? a : b;
        }

        public static Quad Max(Quad a, Quad b)
        {
            if (a.IsNaNV || b.IsNaNV) return NaNValue;
            return a >= b ? a : b;
        }

        public static Quad Abs(Quad q)
        {
            q._neg = false;
            return q;
        }

        public static bool IsInfinity(Quad q) => q.IsInfV;

        public static Quad Floor(Quad q)
        {
            if (!q.IsFinite || q.IsZeroV || q._exp >= 0) return q;
            if (q._exp <= -64) return q._neg ? -OneValue : Zero;
            int fracBits = (int)(-q._exp);
            ulong mask = (1UL << fracBits) - 1;
            bool hasFrac = (q._sig & mask) != 0;
            Quad t = q;
            t._sig &= ~mask;
            if (t._sig == 0) t = Zero; // only for fracBits == 64, excluded above; kept for safety
            if (q._neg && hasFrac) return t - OneValue;
            return t;
        }

        public static Quad Ceil(Quad q) => -Floor(-q);

        public static Quad Pow(Quad b, double exponent)
        {
            if (b.IsNaNV || double.IsNaN(exponent)) return NaNValue;
            if (exponent == 0) return OneValue;
            bool isInt = Math.Floor(exponent) == exponent && !double.IsInfinity(exponent);
            bool odd = isInt && Math.Abs(exponent) < 9.007199254740992E15 && Math.Abs(exponent) % 2 == 1;
            bool negResult = b._neg && odd;
            if (b._neg && !b.IsZeroV && !isInt) return NaNValue;
            if (b.IsZeroV) return exponent > 0 ? Zero : PosInf;
            if (b.IsInfV) return exponent > 0 ? Inf(negResult) : Zero;
            Quad mag = Abs(b);
            if (mag == OneValue) return negResult ? -OneValue : OneValue;
            if (double.IsInfinity(exponent))
            {
                bool grows = (mag > OneValue) == (exponent > 0);
                return grows ? PosInf : Zero;
            }
            Quad r;
            if (isInt && TryExactPow(mag, exponent, out r))
            {
            }
            else if (isInt && Math.Abs(exponent) <= 9.2e18)
            {
                ulong n = (ulong)Math.Abs(exponent);
                r = OneValue;
                Quad p = mag;
                while (true)
                {
                    if ((n & 1) != 0) r *= p;
                    n >>= 1;
                    if (n == 0 || r.IsInfV || r.IsZeroV) break;
                    p *= p;
                }
                if (exponent < 0) r = OneValue / r;
            }
            else
            {
                double l = exponent * Log2Mag(mag);
                if (l > MaxExp) return Inf(negResult);
                if (l < MinExp) return Zero;
                double whole = Math.Floor(l);
                r = Math.Pow(2, l - whole);
                r = Finite(false, r._sig, r._exp + (long)whole);
            }
            return negResult ? -r : r;
        }

        // mag^n correctly rounded, for a whole n whose result needs no more than about 20000 bits of working precision
        private static bool TryExactPow(Quad mag, double n, out Quad r)
        {
            r = Zero;
            int tz = BitOperations.TrailingZeroCount(mag._sig);
            ulong odd = mag._sig >> tz;
            long exp2 = mag._exp + tz;
            int bits = 64 - BitOperations.LeadingZeroCount(odd);
            double abs = Math.Abs(n);
            if (abs * bits > 20000 || Math.Abs(exp2 * abs) > MaxExp) return false;
            int k = (int)abs;
            BigInteger p = BigInteger.Pow(odd, k);
            long e = exp2 * k;
            if (n > 0)
            {
                r = RoundBig(false, p, e, false);
                return true;
            }
            // 1 / (p * 2^e)
            long s = 66 + (long)p.GetBitLength();
            BigInteger q = BigInteger.DivRem(BigInteger.One << (int)s, p, out BigInteger rem);
            r = RoundBig(false, q, -s - e, !rem.IsZero);
            return true;
        }

        // log2 of a finite positive value
        private static double Log2Mag(Quad q) => Math.Log2((double)q._sig) + q._exp;

        private static readonly double Log10Of2 = Math.Log10(2);

        /// <summary>Base-10 logarithm, as Math.Log10 does for double. Exact powers of ten give whole numbers, and
        /// Math.Floor(Log10(q)) is the decimal exponent of q.</summary>
        public static double Log10(Quad q)
        {
            if (q.IsNaNV || (q._neg && !q.IsZeroV)) return double.NaN;
            if (q.IsZeroV) return double.NegativeInfinity;
            if (q.IsInfV) return double.PositiveInfinity;
            double l;
            if (q._exp + 63 < 1000 && q._exp + 63 > -1000) l = Math.Log10((double)q);
            else l = Math.Log10((double)q._sig) + q._exp * Log10Of2;
            double k = Math.Round(l);
            if (Math.Abs(l - k) < 1e-9 && Math.Abs(k) < 1e15)
            {
                // keep Floor(Log10(q)) consistent with comparing q to the power of ten
                Quad p = Pow10((long)k);
                bool atOrAbove = q >= p;
                if (q == p) l = k;
                else if (atOrAbove && l < k) l = k;
                else if (!atOrAbove && l >= k) l = Math.BitDecrement(k);
            }
            return l;
        }

        // ---- text ----

        private const long ExactBinaryLimit = 65536;    // |binary exponent| up to which ToString writes decimal
        private const long ExactDecimalLimit = 40000;   // |decimal exponent| up to which Parse rounds exactly

        private static readonly Dictionary<long, BigInteger> PowersOfTen = new Dictionary<long, BigInteger>();
        private static readonly Dictionary<long, Quad> Pow10Cache = new Dictionary<long, Quad>();

        private static BigInteger BigPow10(long n)
        {
            lock (PowersOfTen)
            {
                if (!PowersOfTen.TryGetValue(n, out BigInteger p))
                {
                    p = BigInteger.Pow(10, (int)n);
                    if (PowersOfTen.Count > 4096) PowersOfTen.Clear();
                    PowersOfTen[n] = p;
                }
                return p;
            }
        }

        // 10^n rounded to a Quad
        private static Quad Pow10(long n)
        {
            lock (Pow10Cache)
            {
                if (Pow10Cache.TryGetValue(n, out Quad q)) return q;
            }
            Quad r = FromDecimal(false, BigInteger.One, n);
            lock (Pow10Cache)
            {
                if (Pow10Cache.Count > 4096) Pow10Cache.Clear();
                Pow10Cache[n] = r;
            }
            return r;
        }

        // Rounds d * 10^e to a Quad.
        private static Quad FromDecimal(bool neg, BigInteger d, long e)
        {
            if (d.IsZero) return Zero;
            long digits = (long)Math.Ceiling((double)d.GetBitLength() * Log10Of2);
            if (Math.Abs(e) > ExactDecimalLimit)
            {
                // Far outside what ToString writes in decimal: computed, not exactly rounded.
                if (e + digits > 2 * (MaxExp / 3)) return Inf(neg);
                if (e + digits < 2 * (MinExp / 3)) return Zero;
                Quad m = RoundBig(neg, d, 0, false);
                Quad p = Pow(10L, Math.Abs((double)e));
                return e > 0 ? m * p : m / p;
            }
            if (e >= 0) return RoundBig(neg, d * BigPow10(e), 0, false);
            BigInteger den = BigPow10(-e);
            long s = Math.Max(0, 66 + (long)den.GetBitLength() - (long)d.GetBitLength());
            BigInteger q = BigInteger.DivRem(d << (int)s, den, out BigInteger r);
            return RoundBig(neg, q, -s, !r.IsZero);
        }

        // The n-digit decimal nearest |this|: D (n digits) and k, with |this| ~ D * 10^(k - n + 1).
        private void Digits(int n, out BigInteger D, out long k)
        {
            k = (long)Math.Floor(Math.Log10((double)_sig) + _exp * Log10Of2);
            for (int guard = 0; ; guard++)
            {
                long p = n - 1 - k;
                BigInteger num = _sig, den = BigInteger.One;
                if (_exp > 0) num <<= (int)_exp; else den <<= (int)(-_exp);
                if (p > 0) num *= BigPow10(p); else if (p < 0) den *= BigPow10(-p);
                D = BigInteger.DivRem(num, den, out BigInteger r);
                BigInteger lower = BigPow10(n - 1), upper = lower * 10;
                if (guard < 4 && D < lower) { k--; continue; }
                if (guard < 4 && D >= upper) { k++; continue; }
                int c = (r * 2).CompareTo(den);
                if (c > 0 || (c == 0 && !D.IsEven)) D += 1;
                if (D == upper) { D = lower; k++; }
                return;
            }
        }

        public override string ToString()
        {
            if (IsNaNV) return "NaN";
            if (IsInfV) return _neg ? "-Infinity" : "Infinity";
            if (IsZeroV) return "0";
            string sign = _neg ? "-" : "";
            if (Math.Abs(_exp) > ExactBinaryLimit)
                return sign + "0x" + _sig.ToString("X16", CultureInfo.InvariantCulture) + "p" +
                       (_exp >= 0 ? "+" : "-") + Math.Abs(_exp).ToString(CultureInfo.InvariantCulture);
            Quad mag = Abs(this);
            for (int n = 1; ; n++)
            {
                mag.Digits(n, out BigInteger D, out long k);
                if (n < 21 && FromDecimal(false, D, k - n + 1) != mag) continue;
                string s = D.ToString(CultureInfo.InvariantCulture).TrimEnd('0');
                if (s.Length == 0) s = "0";
                return sign + Layout(s, k);
            }
        }

        // digits s = d0 d1 d2 ..., value d0.d1d2... * 10^k
        private static string Layout(string s, long k)
        {
            var sb = new StringBuilder();
            if (k >= -5 && k < 21)
            {
                if (k >= s.Length - 1)
                {
                    sb.Append(s).Append('0', (int)(k - s.Length + 1));
                }
                else if (k >= 0)
                {
                    sb.Append(s, 0, (int)k + 1).Append('.').Append(s, (int)k + 1, s.Length - (int)k - 1);
                }
                else
                {
                    sb.Append("0.").Append('0', (int)(-k - 1)).Append(s);
                }
                return sb.ToString();
            }
            sb.Append(s[0]);
            if (s.Length > 1) sb.Append('.').Append(s, 1, s.Length - 1);
            sb.Append('E').Append(k >= 0 ? '+' : '-').Append(Math.Abs(k).ToString(CultureInfo.InvariantCulture));
            return sb.ToString();
        }

        /// <summary>Reads the text ToString writes, and plain decimal numbers ("12", "1.5", "2e30"), in any culture.</summary>
        public static Quad Parse(string s)
        {
            if (s == null) throw new ArgumentNullException(nameof(s));
            string t = s.Trim();
            int i = 0;
            bool neg = false;
            if (i < t.Length && (t[i] == '-' || t[i] == '+')) { neg = t[i] == '-'; i++; }
            string rest = t.Substring(i);
            if (rest == "Infinity" || rest == "\u221E") return Inf(neg);
            if (rest == "NaN" && i == 0) return NaNValue;
            if (rest.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) return ParseBinary(neg, rest, s);

            BigInteger d = BigInteger.Zero;
            long e = 0;
            int digits = 0;
            bool point = false;
            var chunk = new StringBuilder();
            for (; i < t.Length; i++)
            {
                char c = t[i];
                if (c >= '0' && c <= '9')
                {
                    chunk.Append(c);
                    digits++;
                    if (point) e--;
                }
                else if (c == '.' && !point) point = true;
                else break;
            }
            if (digits == 0) throw new FormatException("Not a number: \"" + s + "\"");
            d = BigInteger.Parse(chunk.ToString(), NumberStyles.None, CultureInfo.InvariantCulture);
            if (i < t.Length && (t[i] == 'e' || t[i] == 'E'))
            {
                i++;
                bool eneg = false;
                if (i < t.Length && (t[i] == '-' || t[i] == '+')) { eneg = t[i] == '-'; i++; }
                int start = i;
                long ev = 0;
                for (; i < t.Length && t[i] >= '0' && t[i] <= '9'; i++)
                    ev = ev < 1_000_000_000_000_000L ? ev * 10 + (t[i] - '0') : ev;
                if (i == start) throw new FormatException("Not a number: \"" + s + "\"");
                e += eneg ? -ev : ev;
            }
            if (i != t.Length) throw new FormatException("Not a number: \"" + s + "\"");
            return FromDecimal(neg, d, e);
        }

        private static Quad ParseBinary(bool neg, string rest, string original)
        {
            int p = rest.IndexOfAny(new[] { 'p', 'P' });
            if (p < 3) throw new FormatException("Not a number: \"" + original + "\"");
            if (!ulong.TryParse(rest.Substring(2, p - 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong sig) ||
                !long.TryParse(rest.Substring(p + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long exp))
                throw new FormatException("Not a number: \"" + original + "\"");
            if (sig == 0) return Zero;
            int lz = BitOperations.LeadingZeroCount(sig);
            return Finite(neg, sig << lz, exp - lz);
        }
    }

    /// <summary>Writes a Quad as its ToString text and reads it back with Parse (numbers are read too).</summary>
    public class QuadJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType) => objectType == typeof(Quad) || objectType == typeof(Quad?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null) writer.WriteNull();
            else writer.WriteValue(((Quad)value).ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.Null:
                    return objectType == typeof(Quad) ? (object)Quad.Zero : null;
                case JsonToken.String:
                    return Quad.Parse((string)reader.Value);
                case JsonToken.Integer:
                    return Quad.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.Float:
                    return reader.Value is double dv ? (Quad)dv : Quad.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture));
                default:
                    throw new JsonSerializationException("Unexpected token for a Quad: " + reader.TokenType);
            }
        }
    }
}
