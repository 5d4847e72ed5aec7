/*
 * Loads the real MainMenu and Play scenes and, after two frames, checks which Core systems are
 * loaded and which lines the log shows.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests : GameTest
{
    [Fact]
    public void MainMenuStartsCoreAndTheMenuSystems()
    {
        SceneManager.LoadScene("MainMenu");
        Engine.RunFrames(2);

        Assert.True(Core.singleton != null);
        foreach (Type t in new[] { typeof(System_Main), typeof(System_InputAction), typeof(System_Settings), typeof(System_Gold), typeof(System_MainMenu), typeof(System_Garage) })
            Assert.True(Core.IsSystemLoaded(t), t.Name);
        Assert.False(Core.IsSystemLoaded(typeof(System_MainPlay)));
        // The menu system reports ready on the second frame.
        Assert.Contains("ISystem:OnReady:System_MainMenu frame=2", log);
        Assert.True(iaps.singleton != null);
    }

    [Fact]
    public void PlayStartsThePlaySystemsAndAsksForTheRequestedMap()
    {
        // Set before loading, so the play scene requests the additive scene "Additive_Maze".
        Scene_Play.requestedMapName = "Maze";
        SceneManager.LoadScene("Play");
        Engine.RunFrames(2);

        foreach (Type t in new[] { typeof(System_Items), typeof(System_Crafting), typeof(System_Inventory), typeof(System_AI), typeof(System_HUD), typeof(System_MainPlay) })
            Assert.True(Core.IsSystemLoaded(t), t.Name);
        Assert.False(Core.IsSystemLoaded(typeof(System_MainMenu)));
        Assert.Contains("Scene Additive_Maze loaded frame=2", log);
        Assert.Contains("ISystem:OnReady:System_AI frame=2", log);
    }
}
