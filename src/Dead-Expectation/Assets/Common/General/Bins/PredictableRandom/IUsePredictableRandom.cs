/// <summary>
/// Contract for objects that set up their predictable random source via InitRandom.
/// </summary>
public interface IUsePredictableRandom
{
    void InitRandom();
}
