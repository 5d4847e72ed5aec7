/*
 * Base class for systems managed by Core, which calls Load on creation, OnReady once no additive
 * load is pending, OnUpdate each Core frame, OnCoreDestroy when Core is destroyed, and Unload on
 * removal.
 */
using UnityEngine;

public class ISystem
{

    public virtual void Load() {
        Debug.Log("ISystem:Load:" + GetType()+" frame="+Time.frameCount);
    }

    public virtual void Start() { }
    public virtual void OnReady() {
        Debug.Log("ISystem:OnReady:" + GetType() + " frame=" + Time.frameCount);
    }
    public virtual void OnUpdate() { }

    public virtual void OnCoreDestroy() { }

    public virtual void Unload()
    {
        Core.DebugLog("ISystem:Unload:" + GetType());
        Debug.Log("ISystem:Unload:" + GetType());
    }
}
