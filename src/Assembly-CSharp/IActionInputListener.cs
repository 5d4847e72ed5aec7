/// <summary>
/// Receives an action input with its input type, action name and float value.
/// </summary>
public interface IActionInputListener
{
    void OnInputAction(TypeActionInput actionInputType, string actionName, float value);
}
