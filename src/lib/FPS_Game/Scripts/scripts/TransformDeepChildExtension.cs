/*
 * Extension method that finds a descendant Transform by name: it checks direct children first,
 * then searches depth-first, returning the first match or null.
 */
using UnityEngine;

public static class TransformDeepChildExtension {

    public static Transform FindDeepChild(this Transform aParent, string aName) {
        Transform result = aParent.Find(aName);
        if(result != null) {
            return result;
        }
        foreach(Transform child in aParent) {
            result = FindDeepChild(child, aName);
            if(result != null) {
                return result;
            }
        }
        return null;
    }
}
