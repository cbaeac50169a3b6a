using System;

/// <summary>
/// A quick seeded random source (Marsaglia's xorshift128). The same seed always gives the same
/// sequence, so a drop or a pick rolled from a stored seed can be repeated.
/// </summary>
public class FastRandom : IRandom
{
    private const double IntToUnit = 1.0 / (int.MaxValue + 1.0);
    private const float UIntToUnitFloat = 1.0f / 16777216.0f;

    private uint x, y, z, w;

    public FastRandom() : this(Environment.TickCount)
    {
    }

    public FastRandom(long seed) : this((int)(seed ^ (seed >> 32)))
    {
    }

    public FastRandom(int seed)
    {
        x = (uint)seed;
        y = 362436069;
        z = 521288629;
        w = 88675123;
    }

    private uint NextUInt()
    {
        uint t = x ^ (x << 11);
        x = y;
        y = z;
        z = w;
        w = w ^ (w >> 19) ^ (t ^ (t >> 8));
        return w;
    }

    public int NextInt()
    {
        return (int)(NextUInt() & 0x7FFFFFFF);
    }

    public int NextInt(int upperBound)
    {
        return (int)(NextDouble() * upperBound);
    }

    public int NextInt(int lowerBound, int upperBound)
    {
        long range = (long)upperBound - lowerBound;
        return lowerBound + (int)(NextDouble() * range);
    }

    /// <summary>
    /// As System.Random.Next(minValue, maxValue): a number in [lowerBound, upperBound).
    /// </summary>
    public int Next(int lowerBound, int upperBound)
    {
        return NextInt(lowerBound, upperBound);
    }

    public float NextFloat()
    {
        return (NextUInt() >> 8) * UIntToUnitFloat;
    }

    public double NextDouble()
    {
        return IntToUnit * NextInt();
    }
}
