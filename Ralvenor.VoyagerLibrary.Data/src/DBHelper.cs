using System;
using System.Globalization;
using Ralvenor.VoyagerLibrary.Data.Base;

namespace Ralvenor.VoyagerLibrary.Data
{
	/// <summary>
	/// Converts between the values of data rows and .NET values: DBNull becomes the type's default on
	/// reading, null becomes DBNull on writing. Also formats dates and escapes text for SQL strings.
	/// </summary>
	public static class DBHelper
	{
		#region Reading

		private static bool isNull(object value)
		{
			return value == null || value is DBNull;
		}

		public static void ReadField(out string target, object value)
		{
			target = isNull(value) ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Reads a text; DBNull gives <paramref name="fallBack"/>.</summary>
		public static void ReadField(out string target, object value, string fallBack)
		{
			target = isNull(value) ? fallBack : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out int target, object value)
		{
			target = isNull(value) ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out long target, object value)
		{
			target = isNull(value) ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out short target, object value)
		{
			target = isNull(value) ? (short)0 : Convert.ToInt16(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out byte target, object value)
		{
			target = isNull(value) ? (byte)0 : Convert.ToByte(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out bool target, object value)
		{
			target = !isNull(value) && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out double target, object value)
		{
			target = isNull(value) ? 0d : Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out float target, object value)
		{
			target = isNull(value) ? 0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out decimal target, object value)
		{
			target = isNull(value) ? 0m : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out DateTime target, object value)
		{
			target = isNull(value) ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out TimeSpan target, object value)
		{
			target = isNull(value) ? TimeSpan.Zero : value is TimeSpan ? (TimeSpan)value : TimeSpan.FromTicks(Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}

		public static void ReadField(out Guid target, object value)
		{
			target = isNull(value) ? Guid.Empty : value is Guid ? (Guid)value : new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		public static void ReadField(out byte[] target, object value)
		{
			target = isNull(value) ? null : (byte[])value;
		}

		public static void ReadField(out object target, object value)
		{
			target = isNull(value) ? null : value;
		}

		public static void ReadField(out int? target, object value)
		{
			target = isNull(value) ? null : Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out long? target, object value)
		{
			target = isNull(value) ? null : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out bool? target, object value)
		{
			target = isNull(value) ? null : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out double? target, object value)
		{
			target = isNull(value) ? null : Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out DateTime? target, object value)
		{
			target = isNull(value) ? null : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
		}

		public static void ReadField(out Guid? target, object value)
		{
			Guid guid;
			ReadField(out guid, value);
			target = isNull(value) ? null : guid;
		}

		/// <summary>Reads an enum stored as its number or as its name.</summary>
		public static void ReadField<T>(out T target, object value) where T : struct, Enum
		{
			target = ReadFieldEnum<T>(value);
		}

		public static string ReadFieldString(this object value)
		{
			string result;
			ReadField(out result, value);
			return result;
		}

		public static int ReadFieldInteger(this object value)
		{
			int result;
			ReadField(out result, value);
			return result;
		}

		public static bool ReadFieldBoolean(object value)
		{
			bool result;
			ReadField(out result, value);
			return result;
		}

		public static DateTime ReadFieldDateTime(object value)
		{
			DateTime result;
			ReadField(out result, value);
			return result;
		}

		public static T ReadFieldEnum<T>(object value) where T : struct, Enum
		{
			if (isNull(value))
				return default(T);
			var text = value as string;
			if (text != null)
				return (T)Enum.Parse(typeof(T), text, true);
			return (T)Enum.ToObject(typeof(T), Convert.ToInt64(value, CultureInfo.InvariantCulture));
		}

		/// <summary>Reads an enum; <see cref="EnumMode.String"/> takes the stored text for its name, the other modes its number.</summary>
		public static T ReadFieldEnum<T>(object value, EnumMode enumMode) where T : struct, Enum
		{
			if (enumMode == EnumMode.String && !isNull(value))
				return (T)Enum.Parse(typeof(T), Convert.ToString(value, CultureInfo.InvariantCulture), true);
			return ReadFieldEnum<T>(value);
		}

		/// <summary>Reads an enum; DBNull gives <paramref name="defaultValue"/>.</summary>
		public static T ReadFieldEnum<T>(object value, T defaultValue) where T : struct, Enum
		{
			return isNull(value) ? defaultValue : ReadFieldEnum<T>(value);
		}

		#endregion

		#region Writing

		/// <summary>The value to store in a data row: null becomes DBNull.</summary>
		public static object WriteField(this object value)
		{
			return WriteField(value, NullBehaviour.ConvertNullToDBNull);
		}

		public static object WriteField(object value, NullBehaviour nullBehaviour)
		{
			return AdoNetBaseParameterCollection<System.Data.SqlClient.SqlParameter>.ApplyNullBehaviourToValue(value, nullBehaviour) ?? DBNull.Value;
		}

		public static object WriteFieldInteger(int value)
		{
			return value;
		}

		/// <summary>An integer to store; <paramref name="nullValue"/> is stored as <paramref name="nullReplacement"/>, e.g. 0 as DBNull.</summary>
		public static object WriteFieldInteger(int value, int nullValue, object nullReplacement)
		{
			return value == nullValue ? nullReplacement : value;
		}

		#endregion

		#region SQL text

		/// <summary>Doubles the single quotes, so that the text can stand inside a SQL string literal.</summary>
		public static string EscapeSql(string text)
		{
			return text == null ? null : text.Replace("'", "''");
		}

		public static string FormatSqlServerDateAndTime(DateTime date)
		{
			return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
		}

		public static string FormatSqlServerDateOnly(DateTime date)
		{
			return "'" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
		}

		public static string FormatSqlServerTimeOnly(DateTime date)
		{
			return "'" + date.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + "'";
		}

		#endregion
	}
}
