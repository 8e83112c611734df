using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools
{
    /// <summary>
    /// A value with a unit, held as a double, limited to the Int16 range (-32768..32767) by every
    /// checking constructor and by parsing.
    /// </summary>
    [Serializable()]
	public class Number
	{
		#region Fields

		internal const int MaxValueInt = Int16.MaxValue;
		internal const int MinValueInt = Int16.MinValue;

		internal const double MaxValueDouble = Int16.MaxValue;
		internal const double MinValueDouble = Int16.MinValue;
		
		UnitType _type;
		double _value;
		#endregion

		#region Constructors

		public Number(string value, UnitType unit)
		{
			_value = double.Parse(value, CultureInfo.InvariantCulture);
			_type = unit;
		}

		public Number (int value)
		{
            if (value < MinValueInt || value > MaxValueInt)
                throw new ArgumentOutOfRangeException(nameof(value));

            _value = value;
			_type  = UnitType.None;
		}

		public Number(double value)
		{
            if (value < MinValueDouble || value > MaxValueDouble)
                throw new ArgumentOutOfRangeException(nameof(value));

            _value = value;
			_type  = UnitType.None;
		}

		public Number(double value, UnitType type)
		{
            if (value < MinValueDouble || value > MaxValueDouble)
                throw new ArgumentOutOfRangeException(nameof(value));

            _value = value;
			_type  = type;
		}

		public Number(string value) : this(value, CultureInfo.InvariantCulture, UnitType.None)
		{
		}

		public Number(string value, CultureInfo culture) : this(value, culture, UnitType.None)
		{
		}
		
		/// <summary>
		/// Text that does not parse leaves an empty number (value 0, UnitType.None) and does not
		/// throw, so Parse never fails on bad input.
		/// </summary>
		internal Number(string value, CultureInfo culture, UnitType defaultType) 
		{
            Number number;
			bool parsed;
			try
			{
				parsed = doTryParseNumber (out number, value, culture, defaultType);
			}
			catch (ArgumentOutOfRangeException)
			{
				number = null;
				parsed = false;
			}
			if (parsed) 
			{
                _type = number._type;
                _value = number._value;
			}
			else 
			{
				_type = UnitType.None;
				_value = 0;
			}
		}

		/// <summary>
		/// Constructor for creating an empty instance of a Number.
		/// </summary>
		private Number()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// IsEmpty only tests the unit, so a plain number such as 5 with no unit also counts as
		/// empty and prints as an empty string.
		/// </summary>
		public bool IsEmpty
		{
			// type None should be treated same as IsEmpty -> UnitType.None!
			get { return  _type == UnitType.None; }
		}

      public UnitType Type => IsEmpty ? UnitType.None : _type;

      [ComVisible(false)]
		public double Value => _value;

      #endregion

		#region Methods

		/// <summary>
		/// Returns true for null or empty text, giving 0 with no unit. It may throw
		/// ArgumentOutOfRangeException for an unknown unit suffix, which TryParse catches.
		/// </summary>
		internal static bool doTryParseNumber (out Number number, string value, CultureInfo culture, UnitType defaultType)
		{
            number = new Number();
			
			if (string.IsNullOrEmpty (value)) 
			{
                number._value = 0;
                number._type = UnitType.None;
				return true;
			}

			if (culture == null) 
			{
				culture = CultureInfo.InvariantCulture;
			}

			string tmp = value.Trim().ToLower(CultureInfo.InvariantCulture);

			int tmpLength = tmp.Length;
			int unitIndexMin = -1;

			// Scans the digits and sign, point and comma characters at the front. unitIndexMin
			// ends on the last of them, so "12.5px" splits into "12.5" and "px".
			for (int i = 0; i < tmpLength; ++i) 
			{
			  char cha = tmp[i];

			  if (cha < '0' || cha > '9') 
			  {
				 if (cha != '-' && cha != '+' && cha != '.' && cha != ',') 
				 {
					break;
				 }
			  }
			  unitIndexMin = i;
			}

			// No leading numeric character at all, as in "px" or "auto", means there is no number
			// to read.
			if (unitIndexMin == -1) 
			{
				return false; // can't parse value
			}

         // Set the type
         number._type = unitIndexMin < (tmpLength - 1) ? GetTypeFromString(tmp.Substring(unitIndexMin + 1).Trim()) : defaultType;

         // Parse string as a decimal
         if (float.TryParse(tmp.Substring(0, unitIndexMin + 1), NumberStyles.Float, culture, out float result))
         {
            number._value = result;
         }
         else
         {
            return false;
         }

			// Check limits and invalid values
			return !(number._value < MinValueDouble) && !(number._value > MaxValueDouble);
		}

		/// <summary>
		/// Converts the string representation of a number, that specifies a length, to its 
		/// Number equivalent.
		/// </summary>
		internal static bool TryParse(out Number result, string value)
		{
			return TryParse (out result, value, CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Converts the string representation of a number, that specifies a length, to its 
		/// Number equivalent in a given culture.
		/// </summary>
		internal static bool TryParse(out Number result, string value, CultureInfo culture)
		{
			return TryParse (out result, value, culture, UnitType.None);
		}

		/// <summary>
		/// Converts the string representation of a number to its Number equivalent representation in a given culture 
		/// and using the given default unit type.
		/// </summary>
		static bool TryParse(out Number result, string value, CultureInfo culture, UnitType defaultType)
		{
			if (!isSaneString(value))
			{
                result = new Number();
                return false;
			}

			try
			{
				// On failure the result is reset to a new empty Number, so callers never get a
				// half-filled instance.
				return doTryParseNumber(out result, value, culture, defaultType) ? true : (result = new Number(), false).Item2;
			}
			catch (FormatException)
			{
                result = new Number();
                return false;
			}
			catch (ArgumentOutOfRangeException)
			{
                result = new Number();
                return false;
			}
		}
		
		/// <summary>
		/// Any upper-case letter, space or comma fails the regex, so "10PX", "10 px" and "1,5" are
		/// rejected here before any parsing.
		/// </summary>
		static bool isSaneString(string value)
		{
			// Perform some quick check here so that we don't waste time by let 
			// the Number class throw exceptions. Making sure that exceptions is not 
			// thrown for malformed CSS is important for resource optimization 
			// in the rendering phase of an application.

			if (string.IsNullOrEmpty (value) || value.StartsWith ("@"))
			{
				return false;
			}

			return !Regex.IsMatch(value, @"[^a-z0-9.\-+%]");
		}

		/// <summary>
		/// Need to override this because we overrided equals and == operator.
		/// </summary>
		public override int GetHashCode()
		{
			return CombineHashCodes (_type.GetHashCode (), _value.GetHashCode ());
		}

		static int CombineHashCodes(int h1, int h2) 
		{
			return (((h1 << 5) + h1) ^ h2);
		}

		/// <summary>
		/// Values within 0.001 of each other are equal, but GetHashCode hashes the exact value. Two
		/// equal numbers can therefore hash differently.
		/// </summary>
		public override bool Equals(object obj)
		{
         if (!(obj is Number other)) return false;

         return other._type == _type && Math.Abs(other._value - _value) < 0.001;
      }

		public static bool operator ==(Number left, Number right)
		{
			// If both are null, return true.
			if (((object)left == null) && ((object)right == null))
				return true;

			// If one is null, but not both, return false.
			if (((object)left == null) || ((object)right == null))
				return false;

			// Return true if the fields match:
			return left._type == right._type && Math.Abs(left._value - right._value) < 0.001;
		}

		public static bool operator !=(Number left, Number right)
		{
			// If both are null, return false
			if (((object)left == null) && ((object)right == null))
				return false;

			// If one is null, but not both, return true
			if (((object)left == null) || ((object)right == null))
				return true;

			// Return false if all fields match
			return left._type != right._type || Math.Abs(left._value - right._value) > 0.001;
		}

		static string GetStringFromType(UnitType type)
		{
			// strings should be small chunks of text. no need for constants
			switch (type)
			{
				case UnitType.None:
					return string.Empty;
				case UnitType.Pixel:
					return "px";
				case UnitType.Point:
					return "pt";
				case UnitType.Pica:
					return "pc";
				case UnitType.Inch:
					return "in";
				case UnitType.Mm:
					return "mm";
				case UnitType.Cm:
					return "cm";
				case UnitType.Percentage:
					return "%";
				case UnitType.Em: 
					return "em";
				case UnitType.Ex:
					return "ex";
				case UnitType.Deg:
					return "deg";
            default:
					return string.Empty;
			}
		}

		static UnitType GetTypeFromString(string value)
		{
			if(string.IsNullOrEmpty(value))
				return UnitType.None;
			switch (value)
			{
				case "px":
					return UnitType.Pixel;
				case "pt":
					return UnitType.Point;
				case "%":
					return UnitType.Percentage;
				case "pc":
					return UnitType.Pica;
				case "in":
					return UnitType.Inch;
				case "mm":
					return UnitType.Mm;
				case "cm":
					return UnitType.Cm;
				case "em":
					return UnitType.Em;
				case "ex":
					return UnitType.Ex;
				case "deg":
					return UnitType.Deg;
				default:
					throw new ArgumentOutOfRangeException(nameof(value));
			}
		}

		public static Number Parse (string s)
		{
			return new Number(s, CultureInfo.InvariantCulture);
		}

		public static Number Parse (string s, CultureInfo culture)
		{
			return new Number(s, culture);
		}
		
		public static Number Percentage (double n)
		{
			return new Number(n, UnitType.Percentage);
		}

		public static Number Pixel (int n)
		{
			return new Number(n, UnitType.Pixel);
		}

		public static Number Point (int n)
		{
			return new Number(n, UnitType.Point);
		}

		public override string ToString()
		{
			return ToString(CultureInfo.InvariantCulture);
		}

		public string ToString(CultureInfo culture)
		{
			return ToString((IFormatProvider)culture);
		}

		public string ToString(IFormatProvider formatProvider)
		{
			if (IsEmpty)
				return string.Empty;

			string ret;

			// Pixel and point values are truncated toward zero when printed, so 2.7px prints as
			// "2px". Other units print as float in the given culture.
			switch (_type) 
			{
				case UnitType.Pixel:
				case UnitType.Point:
					ret = ((int)_value).ToString(formatProvider);
					break;
				
				default:
					ret = ((float)_value).ToString(formatProvider);
					break;
			}

			return ret + GetStringFromType(_type);
		}
		
		/// <summary>
		/// The implicit int conversion goes through Pixel, so 5 becomes 5px.
		/// </summary>
		public static implicit operator Number (int n)
		{
			return Pixel(n);
		}

		public RgbColor ToColor()
		{
			return new RgbColor(new[] { Value, Value, Value }, 1.0);
		}

		/// <summary>
		/// Percent and degrees scale to max. For example 50% gives 0.5 with max 1, and 90deg with
		/// max 1 gives 0.25.
		/// </summary>
		public double ToNumber(double max = 1.0)
		{
			switch (Type)
			{
				case UnitType.Percentage:
					return Value * max / 100.0;
				case UnitType.Deg:
					return Value * max / 360.0;
				default:
					return Value;
			}
		}

		/// <summary>
		/// Negating -32768 gives 32768, which is outside the range, so the constructor throws.
		/// </summary>
		public static Number operator -(Number n)
		{
			return new Number(-n.Value, n.Type);
		}
		#endregion
	}
}
