// Stands in for the anti-cheat kit's obscured value types (CodeStage.AntiCheat.ObscuredTypes): ObscuredInt, ObscuredFloat,
// ObscuredDouble, ObscuredBool (structs) and ObscuredString (a class). Here they simply hold their value; each is its own
// type (callers tell them apart with `is`) and converts implicitly to and from its plain type.
// ObscuredString.GetEncrypted() gives an ASCII text (the value's UTF-8 bytes in Base64) and SetEncrypted reads it back.
// Through Newtonsoft every obscured value is written as its plain JSON value (number, bool or string) and read back from it.
using System;
using System.Globalization;
using System.Text;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        /// <summary>
        /// The int is kept as it is, with no key, unlike the anti-cheat kit's ObscuredInt, which
        /// keeps its value encrypted in memory; the float, double, bool and string types below do
        /// the same.
        /// </summary>
        private int _value;

        private ObscuredInt(int value) { _value = value; }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value._value;

        public static ObscuredInt operator ++(ObscuredInt v) => new ObscuredInt(v._value + 1);

        public bool Equals(ObscuredInt other) => _value == other._value;
        public override bool Equals(object obj) => obj is ObscuredInt o && Equals(o);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private float _value;

        private ObscuredFloat(float value) { _value = value; }

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat value) => value._value;

        public bool Equals(ObscuredFloat other) => _value.Equals(other._value);
        public override bool Equals(object obj) => obj is ObscuredFloat o && Equals(o);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredDouble : IEquatable<ObscuredDouble>
    {
        private double _value;

        private ObscuredDouble(double value) { _value = value; }

        public static implicit operator ObscuredDouble(double value) => new ObscuredDouble(value);
        public static implicit operator double(ObscuredDouble value) => value._value;

        public bool Equals(ObscuredDouble other) => _value.Equals(other._value);
        public override bool Equals(object obj) => obj is ObscuredDouble o && Equals(o);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool _value;

        private ObscuredBool(bool value) { _value = value; }

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value._value;

        public bool Equals(ObscuredBool other) => _value == other._value;
        public override bool Equals(object obj) => obj is ObscuredBool o && Equals(o);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }

    [JsonConverter(typeof(ObscuredJsonConverter))]
    public sealed class ObscuredString
    {
        /// <summary>
        /// The text is kept as it is, with no key, unlike the kit's ObscuredString, which keeps it
        /// encrypted in memory; what GetEncrypted gives here is plain Base64, not the kit's
        /// encrypted form.
        /// </summary>
        private string _value;

        private ObscuredString(string value) { _value = value; }

        /// <summary>A null string gives a null ObscuredString, as with the real type.</summary>
        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?._value;

        public string GetDecrypted() => _value;

        /// <summary>The value as ASCII text: its UTF-8 bytes in Base64. SetEncrypted takes it back.</summary>
        public string GetEncrypted() => Convert.ToBase64String(Encoding.UTF8.GetBytes(_value ?? string.Empty));

        public void SetEncrypted(string encrypted)
        {
            _value = Encoding.UTF8.GetString(Convert.FromBase64String(encrypted ?? string.Empty));
        }

        public static bool operator ==(ObscuredString a, ObscuredString b) => string.Equals((string)a, (string)b);
        public static bool operator !=(ObscuredString a, ObscuredString b) => !(a == b);
        public static bool operator ==(ObscuredString a, string b) => string.Equals((string)a, b);
        public static bool operator !=(ObscuredString a, string b) => !(a == b);
        public static bool operator ==(string a, ObscuredString b) => string.Equals(a, (string)b);
        public static bool operator !=(string a, ObscuredString b) => !(a == b);

        public override bool Equals(object obj) =>
            obj is ObscuredString o ? _value == o._value : obj is string s && _value == s;
        public override int GetHashCode() => _value == null ? 0 : _value.GetHashCode();
        public override string ToString() => _value;
    }

    /// <summary>Writes an obscured value as its plain JSON value and reads it back.</summary>
    public class ObscuredJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type t) =>
            t == typeof(ObscuredInt) || t == typeof(ObscuredFloat) || t == typeof(ObscuredDouble) ||
            t == typeof(ObscuredBool) || t == typeof(ObscuredString) ||
            t == typeof(ObscuredInt?) || t == typeof(ObscuredFloat?) || t == typeof(ObscuredDouble?) || t == typeof(ObscuredBool?);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            switch (value)
            {
                case null: writer.WriteNull(); break;
                case ObscuredInt i: writer.WriteValue((int)i); break;
                case ObscuredFloat f: writer.WriteValue((float)f); break;
                case ObscuredDouble d: writer.WriteValue((double)d); break;
                case ObscuredBool b: writer.WriteValue((bool)b); break;
                case ObscuredString s: writer.WriteValue((string)s); break;
                default: throw new JsonSerializationException("Not an obscured value: " + value.GetType());
            }
        }

        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            if (reader.TokenType == JsonToken.Null)
                return u == t && t.IsValueType ? Activator.CreateInstance(t) : null;
            object v = reader.Value;
            IFormatProvider inv = CultureInfo.InvariantCulture;
            if (u == typeof(ObscuredInt)) return (ObscuredInt)Convert.ToInt32(v, inv);
            if (u == typeof(ObscuredFloat)) return (ObscuredFloat)Convert.ToSingle(v, inv);
            if (u == typeof(ObscuredDouble)) return (ObscuredDouble)Convert.ToDouble(v, inv);
            if (u == typeof(ObscuredBool)) return (ObscuredBool)Convert.ToBoolean(v, inv);
            if (u == typeof(ObscuredString)) return (ObscuredString)Convert.ToString(v, inv);
            throw new JsonSerializationException("Not an obscured type: " + t);
        }
    }
}
