/*
 * Reflection-based dispatcher. RegisterEventHandler stores an object together with its public
 * method of the given name. TriggerEvent invokes every stored method with that name, in
 * registration order, passing args.
 */
using System.Collections.Generic;
using System.Reflection;

public class EventManager : ISystem
{
    public static EventManager Singleton;

    private List<GameEventHandler> handlers = new List<GameEventHandler>();

    public EventManager()
    {
        Singleton = this;
    }

    public override void Load()
    {
    }

    public void RegisterEventHandler(object obj, string eventName)
    {
        GameEventHandler h = default(GameEventHandler);
        h.obj = obj;
        // Registering the same object and name twice makes the method run twice per trigger.
        h.methodInfo = obj.GetType().GetMethod(eventName);
        handlers.Add(h);
    }

    public void TriggerEvent(string eventName, params object[] args)
    {
        foreach (GameEventHandler h in handlers)
        {
            if (h.methodInfo.Name == eventName)
            {
                h.methodInfo.Invoke(h.obj, args);
            }
        }
    }

    public static SystemGroup __group = SystemGroup.Engine;
}
