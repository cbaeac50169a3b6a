/*
 * MT19937 random source seeded from Environment.TickCount. NextUInt returns the 624 state words
 * one at a time, refills all of them in one pass whenever mti reaches N, and scrambles each word
 * before returning it. The public methods turn those 32-bit words into ints, floats and doubles.
 */
using System;

/// <summary>
/// The MT19937 Mersenne Twister: a slower random source with a very long period.
/// </summary>
public class MersenneTwister : IRandom
{
    private const int N = 624;
    private const int M = 397;
    private const uint MatrixA = 0x9908b0dfU;
    private const uint UpperMask = 0x80000000U;
    private const uint LowerMask = 0x7fffffffU;

    private readonly uint[] mt = new uint[N];
    private int mti;

    public MersenneTwister()
    {
        // Two instances created with the same TickCount value produce the same sequence.
        mt[0] = (uint)Environment.TickCount;
        // The loop ends with mti equal to N, so the first NextUInt call refills the state before
        // returning.
        for (mti = 1; mti < N; mti++)
        {
            mt[mti] = 1812433253U * (mt[mti - 1] ^ (mt[mti - 1] >> 30)) + (uint)mti;
        }
    }

    private uint NextUInt()
    {
        uint y;
        if (mti >= N)
        {
            int kk;
            for (kk = 0; kk < N - M; kk++)
            {
                y = (mt[kk] & UpperMask) | (mt[kk + 1] & LowerMask);
                mt[kk] = mt[kk + M] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
            }
            // Here kk + M would run past the array's end, so kk + (M - N) wraps to its start.
            for (; kk < N - 1; kk++)
            {
                y = (mt[kk] & UpperMask) | (mt[kk + 1] & LowerMask);
                mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
            }
            y = (mt[N - 1] & UpperMask) | (mt[0] & LowerMask);
            mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ ((y & 1U) != 0 ? MatrixA : 0U);
            mti = 0;
        }
        y = mt[mti++];
        y ^= y >> 11;
        y ^= (y << 7) & 0x9d2c5680U;
        y ^= (y << 15) & 0xefc60000U;
        y ^= y >> 18;
        return y;
    }

    public int NextInt()
    {
        // The shift keeps 31 bits, giving [0, int.MaxValue].
        return (int)(NextUInt() >> 1);
    }

    public int NextInt(int upperBound)
    {
        return (int)(NextDouble() * upperBound);
    }

    public int NextInt(int lowerBound, int upperBound)
    {
        // The range is a long because int subtraction can overflow; bounds -2000000000 and
        // 2000000000 give 4000000000.
        long range = (long)upperBound - lowerBound;
        return lowerBound + (int)(NextDouble() * range);
    }

    public float NextFloat()
    {
        return (NextUInt() >> 8) * (1.0f / 16777216.0f);
    }

    public double NextDouble()
    {
        return NextUInt() * (1.0 / 4294967296.0);
    }
}
