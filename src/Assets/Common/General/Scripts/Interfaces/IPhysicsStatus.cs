/// <summary>
/// Contract reporting whether physics is enabled on the implementing object.
/// </summary>
public interface IPhysicsStatus
{
    bool isEnablePhysics { get; }
}
