/// <summary>
/// Contract for screens that begin showing via StartShow.
/// </summary>
public interface IScreenShow
{
    void StartShow();
}
