/*
 * Pools ejected shell objects so they are reused instead of created each time. The constructor
 * creates 100 inactive shells from the WeaponManager prefab under its shellsParent, so
 * WeaponManager.Singleton must already be set. getNextShell returns the first inactive shell or
 * adds a new one to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyShell : MonoBehaviour
{
    public Rigidbody rb;
    public float timeout;

    // Update is called once per frame
    void Update()
    {
        // Once timeout drops below zero the object deactivates, and getNextShell can then hand it
        // out again.
        timeout -= Time.deltaTime;
        if (timeout < 0.0f )
        {
            this.gameObject.active = false;
        }
    }
}

public class MyShellPooler
{
    List<MyShell> shells = new List<MyShell>();

    public MyShellPooler()
    {
        for (int i = 0; i < 100; i++)
        {
            MyShell s = allocNextShell();
            s.gameObject.active = false;
        }
    }

    MyShell allocNextShell()
    {
        GameObject prefab = WeaponManager.Singleton.pfb_shell;
        GameObject go = UnityEngine.Object.Instantiate(prefab);
        var ms = go.AddComponent<MyShell>();
        ms.rb = go.AddComponent<Rigidbody>();
        go.transform.SetParent(WeaponManager.Singleton.shellsParent.transform);

        shells.Add(ms);
        return ms;
    }

    public MyShell getNextShell()
    {
        for (int i=0;i<shells.Count;i++)
        {
            if (shells[i].gameObject.active == false)
            {
                return shells[i];
            }
        }
        // A shell made here stays in the list, so the pool grows to its peak demand.
        return allocNextShell();
    }

}
