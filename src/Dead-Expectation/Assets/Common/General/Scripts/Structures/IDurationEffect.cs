/// <summary>
/// Contract exposing an effect's duration as a read-only float.
/// </summary>
public interface IDurationEffect
{
    float durationTime { get; }
}
