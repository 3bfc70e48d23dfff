/// <summary>
/// Registers the awaking storage TV as the static Inst before base setup.
/// </summary>
public class UIStorageTV : TVCommonTemplate
{
	public new static UIStorageTV Inst;

	protected override void Awake()
	{
		Inst = this;
		base.Awake();
	}
}
