/*
 * Wraps one boxed cell value from ExecuteQuery and converts it back through explicit casts.
 * Implicit conversions from bool, short, int, long, float and string build the wrapper. The
 * explicit casts call the As methods, which go through Convert, so any numeric box can be read as
 * any numeric type.
 */
using System;

namespace PrayerTime.HelperTools
{
	public class RawValue
	{
		readonly object value;
		public RawValue(object value)
		{
			this.value = value;
		}

		/// <summary>
		/// True only for a value equal to 1; 2 or -1 gives false.
		/// </summary>
		public bool AsBoolean()
		{
			if (value == null) return false;
			// Converted rather than unboxed, so a value boxed as bool, int or long reads alike.
			return Convert.ToInt64(value) == 1;
		}

		public int AsInt()
		{
			// Null, or a value whose text is empty, gives 0. Convert rounds a float to the nearest
			// integer, so a stored 3.7 reads as 4.
			if (value == null || string.IsNullOrEmpty(value.ToString())) return 0;
			return Convert.ToInt32(value);
		}

		public long AsLong()
		{
			if (value == null || string.IsNullOrEmpty(value.ToString())) return 0;
			return Convert.ToInt64(value);
		}

		public short AsShort()
		{
			if (value == null || string.IsNullOrEmpty(value.ToString())) return 0;
			return Convert.ToInt16(value);
		}

		public float AsFloat()
		{
			if (value == null || string.IsNullOrEmpty(value.ToString())) return 0;
			return (float)Convert.ToDouble(value);
		}

		/// <summary>
		/// This is a direct cast: null gives null, and a boxed number throws InvalidCastException
		/// instead of converting.
		/// </summary>
		public string AsString()
		{
			return (string)value;
		}

		public static explicit operator bool(RawValue value)
		{
			return value.AsBoolean();
		}

		public static explicit operator int(RawValue value)
		{
			return value.AsInt();
		}

		public static explicit operator short(RawValue value)
		{
			return value.AsShort();
		}

		public static explicit operator long(RawValue value)
		{
			return value.AsLong();
		}

		public static explicit operator float(RawValue value)
		{
			return value.AsFloat();
		}

		public static explicit operator string(RawValue value)
		{
			return value.AsString();
		}

		public static implicit operator RawValue(bool value)
		{
			return new RawValue(value);
		}

		public static implicit operator RawValue(short value)
		{
			return new RawValue(value);
		}

		public static implicit operator RawValue(int value)
		{
			return new RawValue(value);
		}

		public static implicit operator RawValue(long value)
		{
			return new RawValue(value);
		}

		public static implicit operator RawValue(string value)
		{
			return new RawValue(value);
		}

		public static implicit operator RawValue(float value)
		{
			return new RawValue(value);
		}
	}
}
