/*
 * Tests Core's system lifecycle. Systems are loaded by type and log their Load at once, but log
 * OnReady only on the next engine frame; they then update and can be unloaded. Other tests load a
 * whole SystemGroup and check which systems outlive a change of scene. Each test starts Core on a
 * new scene object, moves time forward with Engine.RunFrame, and reads the log that GameTest
 * collects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CoreTests : GameTest
{
    [Fact]
    public void SystemIsReadyOnlyAfterItsAdditiveSceneThenUpdatesAndUnloads()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadSystem(typeof(System_Garage));
        Core.LoadSystem(typeof(Module_FastTimer));
        // LateSystem asks for execute order 5 while only two systems are loaded before it; the
        // assertion below shows it is loaded all the same.
        Core.LoadSystem(typeof(LateSystem));
        Assert.True(Core.IsSystemLoaded(typeof(LateSystem)));
        Assert.Contains("ISystem:Load:System_Garage frame=0", log);
        Assert.DoesNotContain(log, l => l.StartsWith("ISystem:OnReady"));

        Timers timers = new Timers();
        // A one-shot 0.01 s timer with id 7. One frame of about 1/60 s (0.0167 s) is longer than
        // 0.01 s, so it fires once within that frame.
        Module_FastTimer.Singleton.CreateTimer(timers, 7, false, 0.01f);
        Engine.RunFrame(); // the additive scene reports as loaded, then OnUpdate runs
        Assert.Contains("ISystem:OnReady:System_Garage frame=1", log);
        Assert.Contains("ISystem:OnReady:Module_FastTimer frame=1", log);
        Assert.Equal(new List<int> { 7 }, timers.fired);

        Core.UnloadSystem(typeof(System_Garage));
        Assert.Contains("ISystem:Unload:System_Garage", log);
        // Unloading a system clears its static singleton as well as its entry in Core.
        Assert.Null(System_Garage.singleton);
        Assert.False(Core.IsSystemLoaded(typeof(System_Garage)));
    }

    [Fact]
    public void LoadAllSystemsByGroupLoadsOnlyThatGroup()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadAllSystemsByGroup(SystemGroup.Engine);
        Assert.True(Core.IsSystemLoaded(typeof(Module_FastTimer)));
        Assert.True(Core.IsSystemLoaded(typeof(EventManager)));
        Assert.True(Core.IsSystemLoaded(typeof(System_SimplyData)));
        Assert.False(Core.IsSystemLoaded(typeof(System_Garage)));
    }

    [Fact]
    public void SceneChangeUnloadsSystemsNotSupportingIt()
    {
        Core.Start(new GameObject("Scene_Test"));
        Core.LoadSystem(typeof(System_SimplyData));
        Core.LoadSystem(typeof(Module_FastTimer));
        SceneManager.LoadScene("Other");
        Engine.RunFrame();
        // Core's own object goes away with the old scene. System_SimplyData stays loaded, while
        // Module_FastTimer is dropped.
        Assert.True(Core.singleton == null);
        Assert.True(Core.IsSystemLoaded(typeof(System_SimplyData)));
        Assert.False(Core.IsSystemLoaded(typeof(Module_FastTimer)));
    }

    // A system that asks to run fifth, loaded when fewer are.
    public class LateSystem : ISystem { public static int __executeOrder = 5; }

    class Timers : IFastTimerListener
    {
        public List<int> fired = new List<int>();
        public void OnFastTimer(int id) { fired.Add(id); }
    }
}
