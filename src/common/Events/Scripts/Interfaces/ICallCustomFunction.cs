/*
 * Contract to call a custom function by index, defaulting to 0.
 */
namespace GamePlayEvents
{
    public interface ICallCustomFunction
    {
        void CallCustomFunction(int functionIdx = 0);
    }
}
