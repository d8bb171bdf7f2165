/*
 * Converts byte arrays to and from strings for formatting by mapping each byte to the char with
 * the same code and back. The format needs no mask: Decode ignores its input and Encode returns an
 * empty string.
 */
using System;
using DalvoTra.Utils;

namespace DalvoTra.Data.Formating
{
	//-*************************************************************************************************	
	//-*************************************************************************************************	
	public class CxBinaryFormatInfo : CxAbstractFormatInfo
	//-*************************************************************************************************	
	{
		public override Type ConvertedType
		{
			get { return typeof(byte[]); }
		}

		//-----------------------------------------------------------------------------------------
		//-----------------------------------------------------------------------------------------
		public CxBinaryFormatInfo()
		{
		}

		//-----------------------------------------------------------------------------------------
		public override void Decode(string formatMask)
		{
		}
		//-----------------------------------------------------------------------------------------
		public override string Encode()
		{
			return "";
		}
		//-----------------------------------------------------------------------------------------
		public override string ConvertToString(object obj)
		{
			// Each byte becomes the char with the same code, for example {65, 66} gives "AB".
			byte[] b = (byte[])obj;
			char[] ch = new char[b.Length]; 
			for (int i = 0; i != b.Length;++i)
			{
				ch[i] = Convert.ToChar(b[i]);
			}
			return new string(ch);
		}
		//-----------------------------------------------------------------------------------------
		public override object ConvertToObject(string str, IxMessager messager)
		{
			// The reverse conversion: Convert.ToByte throws OverflowException for any char above
			// 255.
			byte[] b = new byte[str.Length]; 
			for (int i = 0; i != b.Length;++i)
			{
				b[i] = Convert.ToByte(str[i]);
			}
			return b;
		}
	}
}
