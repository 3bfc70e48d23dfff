/// <summary>
/// Contract to switch an object into a given UnitState.
/// </summary>
public interface IChangeState
{
    void ChangeState(UnitState state);
}
