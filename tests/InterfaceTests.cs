/*
 * Drives the game's interface through simulated clicks, key presses and direct button invocations
 * on the example scenes, then checks the player's position, the inventory cells, the active scene,
 * the main menu and the overlays. Each test starts from TestGame.Start, which the assertions take
 * as the main scene with the player at (-8, -8); the egg at (-8, 8) and the kitchen door at (8, 8)
 * are the layout every click relies on. Time moves only through UnityHost.Frame and Seconds, so
 * all waits are in simulated time. Cell, Phrase, ClickCell and the prototype helpers come from
 * InventoryTests.
 */
using System.Linq;
using LostInBardo;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GameTests.InventoryTests;

namespace GameTests
{
    /// <summary>
    /// The interface (issue 9): the player's clicks and keys, the hand, the menu and the overlays,
    /// on the example's scenes.
    /// </summary>
    public class InterfaceTests
    {
        private static void Key(KeyCode key)
        {
            // Down and up fall in separate frames, so code checking for the key going down sees it
            // held, and the release lands in a later frame.
            UnityHost.KeyDown(key);
            UnityHost.Frame();
            UnityHost.KeyUp(key);
            UnityHost.Frame();
        }

        /// <summary>
        /// A click on the shown button of that name, as the event system sends it.
        /// </summary>
        private static void Press(string name)
        {
            // Single throws when no active button, or more than one, has the name, so a press
            // cannot miss or hit the wrong button.
            Object.FindObjectsOfType<UnityEngine.UI.Button>().Single(button => button.name == name).onClick.Invoke();
        }

        private static Vector2 PlayerPosition()
        {
            return PlayerController.Instance.transform.position;
        }

        /// <summary>
        /// From the main scene through the kitchen door by clicking it.
        /// </summary>
        private static void GoToKitchen()
        {
            // Six seconds cover the walk from the start position to the door and the level switch,
            // as in the far-door test.
            UnityHost.Click(new Vector2(8, 8));
            UnityHost.Seconds(6);
            Assert.Equal(Scenes.Kitchen, SceneManager.GetActiveScene().name);
        }

        private static void AssertNear(Vector2 expected, Vector2 actual)
        {
            // Positions within 0.01 units count as equal; the message shows both vectors on
            // failure.
            Assert.True(Vector2.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void AClickOnTheFloorWalksThePlayerThere()
        {
            TestGame.Start();

            UnityHost.Click(new Vector2(-8, 3));
            // The target is set by the click itself, before any frame of walking.
            AssertNear(new Vector2(-8, 3), PlayerController.Instance.TargetPos);
            // Two seconds cover the 11-unit walk from (-8, -8) to (-8, 3).
            UnityHost.Seconds(2);

            AssertNear(new Vector2(-8, 3), PlayerPosition());
        }

        [Fact]
        public void ATakeableItemGoesIntoTheInventoryWithItsPhraseAndLeavesTheScene()
        {
            TestGame.Start();

            UnityHost.Click(new Vector2(-8, 8));
            UnityHost.Seconds(1);

            Assert.Equal("Egg", Cell(1).ItemId);
            Assert.Equal(Localisation.GetString("OnTaken"), Phrase());
            Assert.Null(GameObject.Find("Egg"));
            // A click on an item is not a click on the floor.
            AssertNear(new Vector2(-8, -8), PlayerPosition());
        }

        [Fact]
        public void TakingLowersHowManyAndPastTakeMaxSaysSo()
        {
            TestGame.Start();
            var egg = GameObject.Find("Egg").GetComponent<ItemInteractive>();
            // With HowMany at 2, one take leaves one on the scene and the object stays active.
            egg.HowMany = 2;

            InterfaceManager.Instance.MoveToInventory(egg);
            Assert.Equal(1, egg.HowMany);
            Assert.True(egg.gameObject.activeSelf);

            // Two more eggs put straight into the inventory make three held, so the next take is
            // refused with the TakeMax phrase, HowMany stays at 1 and cell 1 still counts 3.
            InventoryData.Instance.PutItemToInventory("Egg");
            InventoryData.Instance.PutItemToInventory("Egg");
            InterfaceManager.Instance.MoveToInventory(egg);
            // The phrase is checked only after a frame has passed.
            UnityHost.Frame();
            Assert.Equal(Localisation.GetString("TakeMax"), Phrase());
            Assert.Equal(1, egg.HowMany);
            Assert.Equal(3, Cell(1).Count);
        }

        [Fact]
        public void AClickThatSkipsIsUsedUpAndLockedInputDoesNotWalk()
        {
            TestGame.Start();
            // With a phrase on screen the next click only skips it: the bubble is gone at once and
            // the player stays put.
            TextBubbleManager.Instance.ShowMainCharacterPhrase("Hello there");
            UnityHost.Frame();

            UnityHost.Click(new Vector2(-8, 3));
            Assert.Empty(Object.FindObjectsOfType<TextBubble>());
            UnityHost.Seconds(1);
            AssertNear(new Vector2(-8, -8), PlayerPosition());

            // Any object serves as the key; while it is registered clicks do not walk, and
            // removing the same key frees the input.
            var key = new object();
            InterfaceManager.Instance.AddEventInProgress(key);
            UnityHost.Click(new Vector2(-8, 3));
            UnityHost.Seconds(1);
            AssertNear(new Vector2(-8, -8), PlayerPosition());

            InterfaceManager.Instance.RemoveEventInProgress(key);
            UnityHost.Click(new Vector2(-8, 3));
            UnityHost.Seconds(2);
            AssertNear(new Vector2(-8, 3), PlayerPosition());
        }

        [Fact]
        public void AnItemFromACellClickedOntoItsPartnerMakesTheCraftedItem()
        {
            TestGame.Start();
            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Knife");
            UnityHost.Seconds(1);

            // Clicking cell 1 lifts the whole stack of two breads into the hand and empties the
            // cell; clicking the knife's cell then crafts.
            ClickCell(1);
            Assert.Equal("Bread", InterfaceManager.Instance.CurrentlyDragged.Item_Id);
            Assert.Equal(2, InterfaceManager.Instance.CurrentlyDraggedCount);
            Assert.Null(Cell(1).Item);
            ClickCell(2);

            // One of the stack is used up; the rest stays in hand until it is dropped.
            Assert.Equal("Sandwich", Cell(2).ItemId);
            Assert.Equal(1, InterfaceManager.Instance.CurrentlyDraggedCount);
            Assert.True(InterfaceManager.Instance.DraggedObjectImage.gameObject.activeSelf);
            // Clicking the emptied cell drops the leftover bread back into it and hides the
            // dragged image, without walking the player.
            ClickCell(1);
            Assert.Null(InterfaceManager.Instance.CurrentlyDragged);
            Assert.False(InterfaceManager.Instance.DraggedObjectImage.gameObject.activeSelf);
            AssertNear(new Vector2(-8, -8), PlayerPosition());

            // A stack that keeps the rest sends the result to a free cell; on another page, that page is shown.
            AddPrototype<ItemInteractive>("Wheat");
            Cell(2).RemoveItem();
            // The bread joins the one back in cell 1, making two, and the egg and the wheat take
            // cells 2 and 3, so the sandwich can only land in cell 4.
            foreach (var id in new[] { "Bread", "Egg", "Wheat" })
            {
                InventoryData.Instance.PutItemToInventory(id);
            }
            UnityHost.Seconds(1);
            InterfaceManager.Instance.AddItemInHand(Prototype("Knife"));
            ClickCell(1);
            Assert.Equal(1, Cell(1).Count);
            Assert.Equal("Sandwich", Cell(4).ItemId);
            Assert.True(Cell(4).gameObject.activeInHierarchy);
        }

        [Fact]
        public void AClickOnAFarDoorWalksToItAndSwitchesLevelOnArrival()
        {
            TestGame.Start();
            var door = Object.FindObjectOfType<EnterTheDoor>();

            UnityHost.Click(new Vector2(8, 8));
            Assert.Equal(door, PlayerController.Instance.TargetDoor);
            // After one second the player is still walking and the scene has not changed; the
            // switch happens only on arrival.
            UnityHost.Seconds(1);
            Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);
            UnityHost.Seconds(5);

            Assert.Equal(Scenes.Kitchen, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void EscapeOpensTheMainMenuAndPausesTime()
        {
            TestGame.Start();

            // The menu sets the time scale to 0, which the second Escape brings back to 1.
            Key(KeyCode.Escape);
            Assert.True(InterfaceManager.Instance.MainMenu);
            Assert.Equal(0f, Time.timeScale);
            // Clicks on the floor do nothing under the menu.
            UnityHost.Click(new Vector2(-8, 3));
            UnityHost.Seconds(1);
            AssertNear(new Vector2(-8, -8), PlayerPosition());

            Key(KeyCode.Escape);
            Assert.False(InterfaceManager.Instance.MainMenu);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void NewGameWipesTheAutosaveAndTheVariablesAndLoadsTheFirstLevel()
        {
            TestGame.Start();
            // Taking the egg and visiting the kitchen leave state that the new game must undo: the
            // egg back in the main scene, the variable at 0 and no kitchen entry in the autosave.
            UnityHost.Click(new Vector2(-8, 8));
            // A click while the phrase is shown would only skip it.
            UnityHost.Seconds(3);
            GoToKitchen();
            StateItemVariables.Instance.SetValue("BreadCut", 1);

            Key(KeyCode.Escape);
            Object.FindObjectOfType<MainMenuView>().OnNewGame();
            UnityHost.Seconds(2);

            Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);
            Assert.Equal(0, StateItemVariables.Instance.GetValue("BreadCut"));
            Assert.NotNull(GameObject.Find("Egg"));
            Assert.DoesNotContain(Scenes.Kitchen, SaveSystem.Instance.Autosave.Scenes.Keys);
            Assert.False(InterfaceManager.Instance.MainMenu);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AfterADoorThePlayerStandsAtTheSpawnPointAndTheSceneScenariosRun()
        {
            TestGame.Start();
            // Subscribed before the door is used, so it runs when the kitchen loads and swaps the
            // scene settings' setup and start scenarios for ones that hide Bread and Knife; other
            // scenes are ignored.
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                if (scene.name != Scenes.Kitchen)
                {
                    return;
                }
                var setup = ScenarioTests.Step<ToggleObjectAction>("Bread", 0);
                UnityHost.Set(setup, "_enable", false);
                var start = ScenarioTests.Step<ToggleObjectAction>("Knife", 0);
                UnityHost.Set(start, "_enable", false);
                var settings = Object.FindObjectOfType<SceneSettings>();
                UnityHost.Set(settings, "_setupScenario", ScenarioTests.Scenario(setup));
                UnityHost.Set(settings, "_startScenario", ScenarioTests.Scenario(start));
            };

            // Taking the egg plays a sound, whose source the door's fade-out mutes.
            UnityHost.Click(new Vector2(-8, 8));
            UnityHost.Seconds(2);
            GoToKitchen();

            // (-7, -7) is where the kitchen's spawn point puts the player, not where the door was
            // clicked.
            AssertNear(new Vector2(-7, -7), PlayerPosition());
            // Both objects are gone, so both replaced scenarios ran on arrival.
            Assert.Null(GameObject.Find("Bread"));
            Assert.Null(GameObject.Find("Knife"));
            // The screen comes back out of the fade, and sounds are heard again.
            Assert.Equal(0f, InterfaceManager.Instance.Fade.Alpha);
            SoundDispatcher.Instance.PlaySound("Inventory_NewItem");
            Assert.All(SoundDispatcher.Instance.GetComponents<AudioSource>(), source => Assert.False(source.mute));
        }

        [Fact]
        public void SaveLoadViewSavesSlotOneAndLoadsItBack()
        {
            TestGame.Start();
            GoToKitchen();
            // The click at (8, -8) takes the bread; three seconds let its phrase pass, so the next
            // click walks the player to (0, -8).
            UnityHost.Click(new Vector2(8, -8));
            UnityHost.Seconds(3);
            UnityHost.Click(new Vector2(0, -8));
            UnityHost.Seconds(2);
            PlayerController.Instance.ChangeOutfit("Apron");

            Key(KeyCode.Escape);
            Press("Save");
            Press("Slot1");
            UnityHost.Seconds(1);
            // No event left in progress means the save to slot 1 has finished.
            Assert.False(InterfaceManager.Instance.EventInProgress);
            Key(KeyCode.Escape);

            // Elsewhere, in other clothes.
            PlayerController.Instance.ChangeOutfit("Default");
            PlayerController.Instance.TargetPos = new Vector2(-8, -8);
            // The door in the kitchen leads back to the main scene, where the player walks in
            // different clothes before loading.
            PlayerController.Instance.TargetDoor = Object.FindObjectOfType<EnterTheDoor>();
            UnityHost.Seconds(4);
            Assert.Equal(Scenes.MainScene, SceneManager.GetActiveScene().name);

            Key(KeyCode.Escape);
            Press("Load");
            Press("Slot1");
            // Loading slot 1 must bring back the kitchen, the position, the outfit and which items
            // are present.
            UnityHost.Seconds(3);

            Assert.False(InterfaceManager.Instance.MainMenu);
            Assert.Equal(Scenes.Kitchen, SceneManager.GetActiveScene().name);
            AssertNear(new Vector2(0, -8), PlayerPosition());
            Assert.Equal("Apron", PlayerController.Instance.LastOutfit);
            Assert.Null(GameObject.Find("Bread"));
            Assert.NotNull(GameObject.Find("Knife"));
        }

        [Fact]
        public void AnItemBookOpensItsBookAndAClickOnTheNextAreaTurnsThePage()
        {
            TestGame.Start();
            // The book is built in code: page one with a Next area three units to its right and a
            // 2 by 2 collider, page two inactive until the page is turned.
            var book = UnityHost.CreatePrefab("Book");
            var first = Scenes.Obj("Page1", book.transform);
            var next = Scenes.Obj("Next", first.transform, 3, 0);
            next.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            UnityHost.Set(first.AddComponent<ItemBookPage>(), "_nextPage", next);
            var second = Scenes.Obj("Page2", book.transform);
            second.AddComponent<ItemBookPage>();
            second.SetActive(false);
            UnityHost.Set(book.AddComponent<ItemBookController>(), "_pages", new[] { first, second });
            // The item stays inactive until its Book field is set, so its enable-time code already
            // sees the book.
            var go = ScenarioTests.Inactive("Recipes", -8, 3);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            UnityHost.Set(go.AddComponent<ItemBook>(), "Book", book);
            go.SetActive(true);

            UnityHost.Click(new Vector2(-8, 3));
            var controller = Object.FindObjectOfType<ItemBookController>();
            Assert.NotNull(controller);
            // With the book open the interface is busy, so the next click goes to the book and not
            // to the floor.
            Assert.True(InterfaceManager.Instance.IsBusy);
            var pages = UnityHost.Get<GameObject[]>(controller, "_pages");
            UnityHost.Seconds(1);
            // The click falls on the Next area's world position, which turns to page two.
            UnityHost.Click(pages[0].transform.GetChild(0).position);

            Assert.False(pages[0].activeSelf);
            Assert.True(pages[1].activeSelf);
            // Under the book the click did not walk the player.
            AssertNear(new Vector2(-8, -8), PlayerPosition());
        }

        [Fact]
        public void AnItemPosterShowsItsPosterAndEscapeClosesIt()
        {
            TestGame.Start();
            // Built like the book item: inactive until its Poster field holds the prefab, then
            // activated.
            var go = ScenarioTests.Inactive("Notice", -8, 3);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            UnityHost.Set(go.AddComponent<ItemPoster>(), "Poster", UnityHost.CreatePrefab("NoticePoster"));
            go.SetActive(true);

            UnityHost.Click(new Vector2(-8, 3));
            Assert.True(InterfaceManager.Instance.AnyPostersVisible);
            Assert.NotNull(GameObject.Find("NoticePoster(Clone)"));

            // With a poster shown, Escape closes it and leaves the main menu shut.
            Key(KeyCode.Escape);
            Assert.False(InterfaceManager.Instance.AnyPostersVisible);
            Assert.Null(GameObject.Find("NoticePoster(Clone)"));
            Assert.False(InterfaceManager.Instance.MainMenu);
        }
    }
}
