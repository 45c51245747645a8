/*
 * Reads values from a stream of little-endian bytes: integers assembled byte by byte, floats and
 * doubles reinterpreted from raw bytes, NUL-padded strings, packed airport flag bits, and
 * count-prefixed arrays and lists. Every array and list reader first calls Int for a 32-bit
 * element count and then consumes that many elements. No method seeks or checks position, so
 * callers must invoke these readers in exactly the order the values were written. CoordArray
 * passes each element to COORDINATE.Deserialize, which calls Int in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace ALRITRA
{
	// utility deserialization methods for the little-endian binary database format
	internal struct CDeserialize
	{
		static public AFLAGS AirportFlags(BufferedStream inp)
		{
			// construct an AFLAGS instance
			AFLAGS af = new AFLAGS();

			// The record is four bytes. The first byte holds military in bits 0-1 and single-bit
			// flags in bits 2-6, with bit 7 as the lowest bit of rwydir.
			byte abyte = (byte)inp.ReadByte();
			af.military = (byte)(abyte & 3);
			af.beacon = (byte)((abyte & 4) > 0 ? 1 : 0);
			af.fuel = (byte)((abyte & 8) > 0 ? 1 : 0);
			af.lights = (byte)((abyte & 16) > 0 ? 1 : 0);
			af.hardsurface = (byte)((abyte & 32) > 0 ? 1 : 0);
			af.suplement = (byte)((abyte & 64) > 0 ? 1 : 0);
			af.rwydir = (byte)((abyte & 128) > 0 ? 1 : 0);
			
			abyte = (byte)inp.ReadByte(); // that was one byte
			int i = abyte & 3;
			// Bits 0-1 of the second byte become rwydir bits 1-2, so a first byte of 0x80 and a
			// second byte of 0x03 give rwydir 1 | 6 = 7.
			af.rwydir |= (byte)((i << 1)); // further rwy dir bits above the first
			af.supgerman = (byte)((abyte & 4) > 0 ? 1 : 0);
			af.prefrwy = (byte)(((abyte & 56) >> 3));
			// the two top bits, 6 and 7
			af.type = (byte)(((abyte & 192) >> 6));
			// Consuming the unused bytes keeps the stream aligned on whatever follows the record.
			inp.ReadByte(); inp.ReadByte(); // skip the two remaining bytes
			return af;
		}

		static public int Int(BufferedStream inp)
		{
			int v0 = inp.ReadByte();
			int v1 = inp.ReadByte();
			int v2 = inp.ReadByte();
			int v3 = inp.ReadByte();
			// The least significant byte comes first: bytes 0x01 0x02 0x00 0x00 give 0x0201 = 513.
			// A last byte of 0x80 or more lands in the sign bit and gives a negative result.
			return (v3 << 24) + (v2 << 16) + (v1 << 8) + v0;
		}

		static public short Short(BufferedStream inp)
		{
			int v0 = inp.ReadByte();
			int v1 = inp.ReadByte();
			// The sum is narrowed to 16 bits, so bytes 0xFF 0xFF give 65535, which wraps to -1.
			return (short)((v1 << 8) + v0);
		}

		static public string Str(int len, BufferedStream inp)
		{
			// read len bytes as characters and trim trailing zeros
			char[] chars = new char[len];
			// Each byte maps straight to the char with the same code, 0 to 255, with no text
			// decoding.
			for (int i = 0; i < len; i++)
				chars[i] = (char)inp.ReadByte();

			string str = new string(chars);
			// Only trailing NULs are stripped: AB followed by two zero bytes gives AB, while a
			// zero byte between other characters stays.
			return str.TrimEnd(new char[] { '\x0' });
		}

		unsafe static public float Float(BufferedStream inp)
		{
			Byte[] b = new Byte[4];
			for (int i = 0; i < 4; i++)
			{
				b[i] = (byte)inp.ReadByte();
			}

			// Pinning the array lets its four bytes be read as a float in the machine's native
			// byte order, which matches the stream on a little-endian host.
			fixed (Byte* bytPtr = b)
			{
				float flt = *(float*)bytPtr;
				return flt;
			}
		}

		unsafe static public double Double(BufferedStream inp)
		{
			Byte[] b = new Byte[8];
			for (int i = 0; i < 8; i++)
			{
				b[i] = (byte)inp.ReadByte();
			}

			fixed (Byte* bytPtr = b)
			{
				double flt = *(double*)bytPtr;
				return flt;
			}
		}

		/// <summary>
		/// Fills exactly buf.Length bytes, so the caller sizes the array beforehand. The result is
		/// true in every case.
		/// </summary>
		static public bool ByteBuffer(sbyte[] buf, BufferedStream inp)
		{
			// buf already resized
			// load the byte array
			for (int i = 0; i < buf.Length; i++)
				buf[i] = (sbyte)inp.ReadByte();
			return true;
		}

		static public List<string> StringList(BufferedStream inp)
		{
			int len = CDeserialize.Int(inp);
			List<string> lstr = new List<string>();
			// Presizing with the count avoids regrowth. A negative count makes the Capacity setter
			// throw ArgumentOutOfRangeException.
			lstr.Capacity = len;
			for (int i = 0; i < len; i++) // null strings are len=0
			{
				// Each entry carries a 16-bit length. A length of zero or less adds a null entry
				// and reads no characters, so the following entries stay aligned.
				int slen = CDeserialize.Short(inp);
				if (slen > 0)
					lstr.Add(CDeserialize.Str(slen, inp));
				else
					lstr.Add(null);
			}
			return lstr;
		}

		static public short[] ShortArray(BufferedStream inp)
		{
			int len = CDeserialize.Int(inp);
			short[] vec = new short[len];
			for (int i = 0; i < len; i++)
			{
				int lowbyte = inp.ReadByte();
				int highbyte = inp.ReadByte();
				// Uses the same low-byte-first order as Short, repeated for each element.
				vec[i] = (short)(((highbyte) << 8) + lowbyte);
			}
			return vec;
		}

		static public ushort[] UShortArray(BufferedStream inp)
		{
			int len = CDeserialize.Int(inp);
			ushort[] vec = new ushort[len];
			for (int i = 0; i < len; i++)
			{
				int lowbyte = inp.ReadByte();
				int highbyte = inp.ReadByte();
				vec[i] = (ushort)(((highbyte) << 8) + lowbyte);
			}
			return vec;
		}

		static public int[] IntArray(BufferedStream inp)
		{
			int len = CDeserialize.Int(inp);
			int[] vec = new int[len];
			for (int i = 0; i < len; i++)
			{
				int v0 = inp.ReadByte();
				int v1 = inp.ReadByte();
				int v2 = inp.ReadByte();
				int v3 = inp.ReadByte();
				vec[i] = (v3 << 24) + (v2 << 16) + (v1 << 8) + v0;
			}
			return vec;
		}

		static public long[] LongArray(BufferedStream inp)
		{
			int len = CDeserialize.Int(inp);
			long[] ls = new long[len];
			for (int i = 0; i < len; i++)
			{
				int lowerhalf_v0 = inp.ReadByte();
				int lowerhalf_v1 = inp.ReadByte();
				int lowerhalf_v2 = inp.ReadByte();
				int lowerhalf_v3 = inp.ReadByte();

				int higherhalf_v0 = inp.ReadByte();
				int higherhalf_v1 = inp.ReadByte();
				int higherhalf_v2 = inp.ReadByte();
				int higherhalf_v3 = inp.ReadByte();
				ls[i] = (lowerhalf_v3 << 24) + (lowerhalf_v2 << 16) + (lowerhalf_v1 << 8) + lowerhalf_v0;
			}
			return ls;
		}

		static public COORDINATE[] CoordArray(BufferedStream inp)
		{
			int len = CDeserialize.Int(inp);
			COORDINATE[] vec = new COORDINATE[len];
			for (int i = 0; i < len; i++)
				vec[i].Deserialize(inp);
			return vec;
		}
	}

} // ALRITRA
