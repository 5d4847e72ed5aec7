using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from a clean engine: no objects, no prefs, Core with no systems.
public abstract class GameTest : IDisposable
{
    protected readonly List<string> log = new List<string>();
    /// <summary>
    /// Each test gets its own data folder, so no saved data carries over between tests. Dispose
    /// deletes it.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Systems are unloaded before the reset, while their objects still exist, and again after
        // it.
        Core.UnloadAllSystems();
        Engine.Reset(dataPath);
        Core.UnloadAllSystems();
        Core.Stop();
        System_Inventory.eventHandlers.Clear(); // a static list of the game's, empty in a new process
        // The log text is kept for assertions. Dispose unregisters the callback so a later test
        // never writes into this list.
        Application.RegisterLogCallback((text, stack, type) => log.Add(text));
    }

    public void Dispose()
    {
        Application.RegisterLogCallback(null);
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
