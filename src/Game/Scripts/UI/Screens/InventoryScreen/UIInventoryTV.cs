/// <summary>
/// TV effect that registers itself as static Inst before base Awake runs.
/// </summary>
public class UIInventoryTV : TVCommonTemplate
{
    public static UIInventoryTV Inst;

    protected override void Awake()
    {
        Inst = this;
        base.Awake();
    }
}
