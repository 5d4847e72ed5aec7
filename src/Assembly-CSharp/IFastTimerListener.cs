/// <summary>
/// Called back with an integer id when a fast timer fires.
/// </summary>
public interface IFastTimerListener
{
    void OnFastTimer(int id);
}
