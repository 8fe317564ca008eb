/*
 * Converts between integers, strings and byte arrays in little-endian order, lowest byte first,
 * using plain arithmetic. Strings count as one byte per character: writing keeps the low 8 bits of
 * each char, and reading widens each byte straight to a char, with no text encoding. No method
 * checks ranges, so an array that is too short throws IndexOutOfRangeException from the runtime.
 */
using System;
using System.Text;

namespace Evberen.XO.Utility.Conversion
{
	public class BitConverterExtensions
	{
		public static void StringToBytes(string value, byte[] data, int start)
		{
			StringToBytes(value, data, start, value.Length);
		}

		/// <summary>
		/// Copies the first length characters of value into data, starting at start, each narrowed
		/// to its low byte. A length longer than value, or a write past the end of data, throws
		/// IndexOutOfRangeException.
		/// </summary>
		public static void StringToBytes(string value, byte[] data, int start, int length)
		{
			char[] charArray = value.ToCharArray();

			for (int i = 0; i < length; i++)
			{
				data[start + i] = (byte) (charArray[i]);
			}
		}

		public static string BytesToString(byte[] data)
		{
			return BytesToString(data, 0, data.Length);
		}

		public static string BytesToString(byte[] data, int start)
		{
			return BytesToString(data, start, data.Length - start);
		}

		/// <summary>
		/// Builds the string one char per byte, so byte 0xE9 becomes char U+00E9. A round trip
		/// through StringToBytes keeps the text only when every char is below 256.
		/// </summary>
		public static string BytesToString(byte[] data, int start, int length)
		{
			StringBuilder stringBuilder = new StringBuilder(length);

			for (int i = 0; i < length; i++)
			{
				stringBuilder.Append((char)(data[start + i]));
			}

			return stringBuilder.ToString();
		}

		[CLSCompliant(false)]
		public static uint OneByteToUint32(string value)
		{
			return value[0];
		}

		[CLSCompliant(false)]
		public static uint TwoBytesToUint32(string value)
		{
			// Little-endian: chars with codes 0x34 and 0x12 give 0x34 + 0x12*256 = 0x1234. Each
			// char is expected to be below 256, or it spills into the next byte's weight.
			return value[0] + value[1]*256U;
		}

		[CLSCompliant(false)]
		public static uint TwoBytesToUint32(byte[] byteArray, int start)
		{
			return byteArray[start] + byteArray[start + 1]*256U;
		}

		[CLSCompliant(false)]
		public static void UInt32ToFourBytes(uint value, byte[] byteArray, int start)
		{
			// Each byte is the value shifted down by whole bytes and cut to its low 8 bits, so
			// 0x12345678 is written as 78, 56, 34, 12.
			byteArray[start] = (byte) (value%256U);
			byteArray[start + 1] = (byte) (value/256U);
			byteArray[start + 2] = (byte) (value/256U/256U);
			byteArray[start + 3] = (byte) (value/256U/256U/256U);
		}

		[CLSCompliant(false)]
		public static void UInt32ToTwoBytes(uint value, byte[] byteArray, int start)
		{
			byteArray[start] = (byte) (value%256U);
			byteArray[start + 1] = (byte) (value/256U);
		}

		[CLSCompliant(false)]
		public static void UInt32ToOneByte(uint value, byte[] byteArray, int start)
		{
			byteArray[start] = (byte) (value%256U);
		}

		public static void Int32ToFourBytes(int value, byte[] byteArray, int start)
		{
			byteArray[start] = (byte)(value % 256);
			byteArray[start + 1] = (byte)(value >> 8);
			byteArray[start + 2] = (byte)(value >> 16);
			byteArray[start + 3] = (byte)(value >> 24);
		}

		public static void Int32ToTwoBytes(int value, byte[] byteArray, int start)
		{
			byteArray[start] = (byte)(value % 256);
			byteArray[start + 1] = (byte)(value >> 8);
		}

		public static void Int32ToOneByte(int value, byte[] byteArray, int start)
		{
			byteArray[start] = (byte)(value % 256);
		}

		[CLSCompliant(false)]
		public static uint FourBytesToUint32(string value)
		{
			return value[0] + value[1]*256U + value[2]*256U*256U +
			       value[3]*256U*256U*256U;
		}

		[CLSCompliant(false)]
		public static uint FourBytesToUint32(byte[] byteArray, int start)
		{
			return byteArray[start] + byteArray[start + 1]*256U + byteArray[start + 2]*256U*256U +
			       byteArray[start + 3]*256U*256U*256U;
		}

		[CLSCompliant(false)]
		public static uint OneByteToUint32(byte[] byteArray, int start)
		{
			return byteArray[start];
		}
	}
}
