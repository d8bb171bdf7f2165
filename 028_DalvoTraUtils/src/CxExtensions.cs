/*
 * Each method forwards its argument unchanged to the CxUtils method of the same name, so results,
 * including on null, are whatever CxUtils gives. Because extension methods can be called on a null
 * reference, calls such as s.Nvl() or o.IsEmpty() are legal when s or o is null.
 */
using System;

namespace DalvoTra.Utils
{
	/// <summary>
	/// Extension forms of CxUtils methods.
	/// </summary>
	public static class CxExtensions
	{
		public static bool GetBool(this NxBoolEx value, bool initialValue)
		{
			return CxUtils.GetBool(value, initialValue);
		}

		public static bool GetBool(this NxBoolEx value)
		{
			return CxUtils.GetBool(value);
		}

		public static Exception GetOriginalException(this Exception e)
		{
			return CxUtils.GetOriginalException(e);
		}

		public static bool IsEmpty(this object o)
		{
			return CxUtils.IsEmpty(o);
		}

		public static bool NotEmpty(this string s)
		{
			return CxUtils.NotEmpty(s);
		}

		public static string Nvl(this string s)
		{
			return CxUtils.Nvl(s);
		}

		public static string Nvl(this string s, string defaultValue)
		{
			return CxUtils.Nvl(s, defaultValue);
		}

		public static bool IsNumber(this Type type)
		{
			return CxUtils.IsNumber(type);
		}

		public static bool IsString(this Type type)
		{
			return CxUtils.IsString(type);
		}

		public static bool ParseBool(this string s)
		{
			return CxUtils.ParseBool(s);
		}

		public static string QuoteString(this string s)
		{
			return CxUtils.QuoteString(s);
		}
	}
}
