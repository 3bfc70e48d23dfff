/// <summary>
/// Contract to kill a parasite and to ask whether it is jumping.
/// </summary>
public interface IParasite
{
    void Kill();
    bool isJumping { get; }
}
