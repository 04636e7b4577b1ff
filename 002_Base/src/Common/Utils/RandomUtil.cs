/*
 * Mixes a counter into a non-negative int; the same counter always gives the same value.
 */
using System;

namespace GameCommon.Utils {
	public class RandomUtil {
		// カウンタごとに散らばった 0 以上の擬似乱数を返す
		public static int GetRandomNumber(int counter) {
			uint x = (uint)counter * 2654435761u + 0x9E3779B9u;
			x ^= x >> 16;
			x *= 0x85EBCA6Bu;
			x ^= x >> 13;
			x *= 0xC2B2AE35u;
			x ^= x >> 16;
			return (int)(x & 0x7FFFFFFF);
		}
	}
}
