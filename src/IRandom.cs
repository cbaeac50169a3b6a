/// <summary>
/// A random number source. Upper bounds are exclusive; NextFloat and NextDouble give [0, 1).
/// </summary>
public interface IRandom
{
    /// <summary>A number in [0, int.MaxValue].</summary>
    int NextInt();

    /// <summary>A number in [0, upperBound).</summary>
    int NextInt(int upperBound);

    /// <summary>A number in [lowerBound, upperBound).</summary>
    int NextInt(int lowerBound, int upperBound);

    float NextFloat();

    double NextDouble();
}
