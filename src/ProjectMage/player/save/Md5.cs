/*
 * Computes a 16-byte MD5 digest of a byte array. Compute pads the input to whole 64-byte blocks
 * and reads each block as sixteen little-endian words. It mixes those words through 64 steps into
 * four running words seeded from Md5InitializerConstant, then writes the words out low byte first.
 * The static constructor fills sine before any call.
 */
using System;

namespace ProjectMage.player.save
{
	/// <summary>
	/// MD5 (RFC 1321) digest of a character save, starting from the Md5InitializerConstant words.
	/// </summary>
	internal static class Md5
	{
		private static readonly int[] shift = {
			7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22, 7, 12, 17, 22,
			5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20, 5, 9, 14, 20,
			4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23, 4, 11, 16, 23,
			6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21, 6, 10, 15, 21
		};

		/// <summary>
		/// floor(abs(sin(i + 1)) * 2^32).
		/// </summary>
		private static readonly uint[] sine = new uint[64];

		static Md5()
		{
			for (int i = 0; i < 64; i++)
			{
				sine[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
			}
		}

		public static byte[] Compute(byte[] data)
		{
			// Padding: a 1 bit, zeros to 56 bytes mod 64, then the bit length, little-endian.
			int padded = ((data.Length + 8) / 64 + 1) * 64;
			byte[] msg = new byte[padded];
			// The new array is zero-filled, so the gap needs no writes.
			Array.Copy(data, msg, data.Length);
			msg[data.Length] = 0x80;
			ulong bits = (ulong)data.Length * 8;
			for (int i = 0; i < 8; i++)
			{
				msg[padded - 8 + i] = (byte)(bits >> (8 * i));
			}

			uint a0 = (uint)Md5InitializerConstant.A;
			uint b0 = (uint)Md5InitializerConstant.B;
			uint c0 = (uint)Md5InitializerConstant.C;
			uint d0 = (uint)Md5InitializerConstant.D;

			uint[] m = new uint[16];
			for (int block = 0; block < padded; block += 64)
			{
				for (int i = 0; i < 16; i++)
				{
					m[i] = BitConverter.ToUInt32(msg, block + i * 4);
					if (!BitConverter.IsLittleEndian)
					{
						// Swaps bytes on big-endian hosts so words always read little-endian.
						m[i] = (m[i] >> 24) | ((m[i] >> 8) & 0xff00) | ((m[i] << 8) & 0xff0000) | (m[i] << 24);
					}
				}
				uint a = a0, b = b0, c = c0, d = d0;
				for (int i = 0; i < 64; i++)
				{
					uint f;
					int g;
					if (i < 16)
					{
						f = (b & c) | (~b & d);
						g = i;
					}
					else if (i < 32)
					{
						f = (d & b) | (~d & c);
						// Each stage reads the words in its own order, e.g. i=32 gives
						// g=(96+5)%16=5.
						g = (5 * i + 1) % 16;
					}
					else if (i < 48)
					{
						f = b ^ c ^ d;
						g = (3 * i + 5) % 16;
					}
					else
					{
						f = c ^ (b | ~d);
						g = (7 * i) % 16;
					}
					f = f + a + sine[i] + m[g];
					a = d;
					d = c;
					c = b;
					// Rotates f left by shift[i]; uint sums wrap modulo 2^32.
					b = b + ((f << shift[i]) | (f >> (32 - shift[i])));
				}
				// Each block's result is added to the running state, so every block affects the
				// digest.
				a0 += a;
				b0 += b;
				c0 += c;
				d0 += d;
			}

			byte[] digest = new byte[16];
			uint[] words = { a0, b0, c0, d0 };
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					digest[i * 4 + j] = (byte)(words[i] >> (8 * j));
				}
			}
			return digest;
		}
	}
}
