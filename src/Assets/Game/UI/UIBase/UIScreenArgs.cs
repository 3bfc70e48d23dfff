/// <summary>
/// Base of the arguments handed to a screen when it is shown (UIScreenManager.Show -> UIScreenTemplate.OnShow).
/// Each screen that needs data derives its own arguments from it (UIRequestArgs, UIShopScreenArgs...).
/// </summary>
public class UIScreenArgs
{
}
