/*
 * Checks Md5.Compute against known digests, from empty input up to an 80-byte string that spans
 * more than one 64-byte block.
 */
using System;
using System.Text;

using ProjectMage.player.save;
using Xunit;

namespace ProjectMage.Tests.Player
{
	public class Md5Tests
	{
		[Fact]
		public void ComputeMatchesRfc1321Vectors()
		{
			Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Hex(""));
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Hex("abc"));
			Assert.Equal("d174ab98d277d9f5a5611c2c9f419d9f", Hex("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789"));
			Assert.Equal("57edf4a22be3c955ac49da2e2107b67a", Hex("12345678901234567890123456789012345678901234567890123456789012345678901234567890"));
		}

		private static string Hex(string s)
		{
			// Convert.ToHexString gives uppercase, so the result is lowered to match.
			return Convert.ToHexString(Md5.Compute(Encoding.ASCII.GetBytes(s))).ToLowerInvariant();
		}
	}
}
