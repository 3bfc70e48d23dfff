/// <summary>
/// Arguments of the comics window (UIScreenName.Dialogues).
/// </summary>
public class ComicsScreenArgs : UIScreenArgs
{
    public bool canSkipComics;
}
