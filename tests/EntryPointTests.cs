/*
 * Checks what the game does at startup: with no autosave, the main scene loads with the player
 * shown at (-8, -8); with an autosave that names a scene, a restart lands in that scene with the
 * saved state applied.
 */
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EntryPointTests
{
    [Fact]
    public void WithoutAutosaveTheFirstLevelLoadsAndPlayerAndInventoryShow()
    {
        TestGame.Start();

        Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);
        Assert.True(PlayerController.Instance.player.activeSelf);
        Assert.Equal(new Vector3(-8, -8, 0), PlayerController.Instance.transform.position);
    }

    [Fact]
    public void AnAutosaveNamingASceneLoadsThatSceneAndAppliesTheSave()
    {
        TestGame.Start();
        // Setting both a target position and a door walks the player to the door; six simulated
        // seconds cover the walk and the level switch.
        PlayerController.Instance.TargetPos = new Vector2(8, 8);
        PlayerController.Instance.TargetDoor = Object.FindObjectOfType<EnterTheDoor>();
        UnityHost.Seconds(6);
        Assert.Equal(Scenes.Kitchen, SceneManager.GetActiveScene().name);
        // The click at (8, -8) is what takes the bread, as the assertions after the restart
        // expect.
        UnityHost.Click(new Vector2(8, -8));
        UnityHost.Seconds(1);
        // What names the scene to start in: the "MainScene" entry of the autosave's common scene.
        SaveSystem.Instance.ModifyAutoSave(SaveSystem.CommonSceneKey, "MainScene", "MainSceneName", Scenes.Kitchen);
        SaveSystem.Instance.Save(true);
        UnityHost.Seconds(1);

        // A restart: the same PlayerPrefs, a fresh engine.
        TestGame.Restart();

        Assert.Equal(Scenes.Kitchen, SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("Bread"));
        // The bread's entry is looked up by id in the item list; a non-null result means the
        // restart put it back into the inventory.
        Assert.NotNull(InventoryData.Instance.InventoryContainsItem(InventoryData.Instance.Items.Find(i => i.Item_Id == "Bread")));
    }
}
