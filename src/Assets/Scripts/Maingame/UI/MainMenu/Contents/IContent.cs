/*
 * Base for menu pages, with OnShow and OnHide hooks that subclasses override.
 */
using UnityEngine;

public class IContent : MonoBehaviour {
    public IContent() {
    }

    public virtual void OnShow() {
    }

    public virtual void OnHide() {
    }
}
