/// <summary>
/// Contract with a single InitRat initialisation call.
/// </summary>
public interface IRat
{
    void InitRat();
}
