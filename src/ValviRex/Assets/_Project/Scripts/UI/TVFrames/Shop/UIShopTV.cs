/// <summary>
/// Registers the awaking shop TV as the static Inst before base setup.
/// </summary>
public class UIShopTV : TVCommonTemplate
{
	public new static UIShopTV Inst;

	protected override void Awake()
	{
		Inst = this;
		base.Awake();
	}
}
