/*
 * Drives the inventory through InventoryData's put calls and simulated clicks on cell positions,
 * then checks what the cells, the hand (InterfaceManager.CurrentlyDragged) and the saves hold.
 * Cell maps a one-based cell number onto GetInventoryContents, and ClickCell clicks at that cell's
 * transform position, so every test addresses cells by the numbers a player sees. Prototype and
 * AddPrototype look up or register item prefabs in InventoryData.Items, which is where
 * PutItemToInventory finds an item by id. Say fills a BoxWithStrings' private lists so an item has
 * a line to speak, and Phrase reads back the bubble text. Each test starts with TestGame.Start.
 */
using System.Collections.Generic;
using System.Linq;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The inventory's cells (issue 10), driven through InventoryData and clicks on the cells.
    /// </summary>
    public class InventoryTests
    {
        internal static InventoryCell Cell(int number)
        {
            // Numbers are one-based, so Cell(1) is ElementAt(0). The sequence spans every page:
            // after a second page is added it holds six cells, so Cell(4) is the first cell of
            // page two.
            return InventoryData.Instance.GetInventoryContents().ElementAt(number - 1);
        }

        internal static void ClickCell(int number, int button = 0)
        {
            // Button 0 is the default; the examine and poster tests pass 1 for a right click.
            UnityHost.Click(Cell(number).transform.position, button);
        }

        internal static ItemInteractive Prototype(string id)
        {
            // Find returns null for an unknown id, and callers use the result directly, so the id
            // must already be in Items.
            return InventoryData.Instance.Items.Find(item => item.Item_Id == id);
        }

        /// <summary>
        /// A new item prototype of type T in InventoryData's list, as a prefab.
        /// </summary>
        internal static T AddPrototype<T>(string id) where T : ItemInteractive
        {
            var prefab = UnityHost.CreatePrefab(id);
            prefab.AddComponent<BoxCollider2D>();
            var item = prefab.AddComponent<T>();
            item.Item_Id = id;
            // The sprite is named after the id so a test can tell which item a cell shows from its
            // Image's sprite name.
            item.InventoryItemSprite = new Sprite { name = id };
            // Registered in Items so PutItemToInventory and Prototype can find the new item by its
            // id.
            InventoryData.Instance.Items.Add(item);
            return item;
        }

        internal static void Say(GameObject go, string box, string keys)
        {
            // BoxWithStrings is not added here, so the object must already carry one; the egg
            // prototype does.
            var strings = go.GetComponent<BoxWithStrings>();
            // Both private lists are replaced with one entry each, so the object has exactly one
            // box id and one key string to speak.
            UnityHost.Set(strings, "_boxIds", new List<string> { box });
            UnityHost.Set(strings, "_keys", new List<string> { keys });
        }

        internal static string Phrase()
        {
            // Takes the last bubble FindObjectsOfType returns; the tests call it while a single
            // phrase is on screen.
            return Object.FindObjectsOfType<TextBubble>().Last().Text;
        }

        [Fact]
        public void PutFillsCellsInOrderAndStacksUpToTakeMax()
        {
            TestGame.Start();

            // Three breads stack in cell 1, so bread's take max here is 3.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal(PutToInventoryResult.Success, InventoryData.Instance.PutItemToInventory("Bread"));
            }
            // The fourth bread is refused with ItemMax, not placed in a new cell.
            Assert.Equal(PutToInventoryResult.ItemMax, InventoryData.Instance.PutItemToInventory("Bread"));
            // The knife still goes in after the bread was refused, so ItemMax concerns only that
            // item, not the whole inventory.
            Assert.Equal(PutToInventoryResult.Success, InventoryData.Instance.PutItemToInventory("Knife"));

            Assert.Equal("Bread", Cell(1).ItemId);
            Assert.Equal(3, Cell(1).Count);
            Assert.Equal("Knife", Cell(2).ItemId);
            Assert.Equal(1, Cell(2).Count);
            Assert.Null(Cell(3).Item);
            Assert.Equal("Bread", Cell(1).Image.sprite.name);
            // The count label is the private _count Text, and it shows the stack size.
            Assert.Equal("3", UnityHost.Get<UnityEngine.UI.Text>(Cell(1), "_count").text);

            // A put that flies in holds its cell at once, so the next put takes another.
            InventoryData.Instance.PutItemToInventory("Egg", true);
            InventoryData.Instance.PutItemToInventory("Sandwich", true);
            // Cells 1 and 2 are taken, so the egg lands in cell 3, the last cell of the first
            // page; the sandwich then goes to cell 4 on the page that filling cell 3 adds.
            Assert.Equal("Egg", Cell(3).ItemId);
            Assert.Equal("Sandwich", Cell(4).ItemId);
        }

        [Fact]
        public void FillingTheLastCellAddsAPageAndTheArrowsTurnIt()
        {
            TestGame.Start();
            // The page arrows are the private _arrows object.
            var arrows = UnityHost.Get<GameObject>(InventoryData.Instance, "_arrows");

            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Knife");
            Assert.Equal(3, InventoryData.Instance.GetInventoryContents().Count());
            // With only one page, the arrows stay hidden.
            Assert.False(arrows.activeSelf);

            InventoryData.Instance.PutItemToInventory("Egg");
            // Filling cell 3, the last one, grows the contents from 3 to 6 cells, which is one
            // more page of three, and shows the arrows.
            Assert.Equal(6, InventoryData.Instance.GetInventoryContents().Count());
            Assert.True(arrows.activeSelf);

            // The next item goes to the new page, which is shown.
            InventoryData.Instance.PutItemToInventory("Sandwich");
            Assert.Equal("Sandwich", Cell(4).ItemId);
            Assert.True(Cell(4).gameObject.activeInHierarchy);
            Assert.False(Cell(1).gameObject.activeInHierarchy);

            // A click on an arrow turns the page only: the player does not walk to the point under it.
            var target = PlayerController.Instance.TargetPos;
            // Clicks the arrow object's child named Left, which turns back to the first page.
            UnityHost.Click(arrows.transform.Find("Left").position);
            Assert.True(Cell(1).gameObject.activeInHierarchy);
            Assert.Equal(target, PlayerController.Instance.TargetPos);
        }

        [Fact]
        public void ARightClickOnACellExaminesItsItemOrOpensItsPoster()
        {
            TestGame.Start();
            // Gives the egg prototype an examine line under BaseItem's default examine box.
            Say(Prototype("Egg").gameObject, BaseItem.DefaultExamineStringBox, "Egg_Examine");
            var poster = AddPrototype<ItemPoster>("Map");
            // The poster prefab is set on the private Poster field; opening it is checked below by
            // the clone's name.
            UnityHost.Set(poster, "Poster", UnityHost.CreatePrefab("MapPoster"));
            InventoryData.Instance.PutItemToInventory("Egg");
            InventoryData.Instance.PutItemToInventory("Map");
            // One second of game time passes before any click.
            UnityHost.Seconds(1);

            // A right click on the egg (button 1) shows its examine line and leaves the hand
            // empty.
            ClickCell(1, 1);
            Assert.Equal(Localisation.GetString("Egg_Examine"), Phrase());
            Assert.Null(InterfaceManager.Instance.CurrentlyDragged);

            // The next click first skips the phrase shown, and is used up by that.
            ClickCell(2, 1);
            Assert.Empty(Object.FindObjectsOfType<TextBubble>());
            Assert.False(InterfaceManager.Instance.AnyPostersVisible);
            ClickCell(2, 1);
            Assert.True(InterfaceManager.Instance.AnyPostersVisible);
            Assert.NotNull(GameObject.Find("MapPoster(Clone)"));
            // Opening the poster leaves the map in its cell.
            Assert.Equal("Map", Cell(2).ItemId);
        }

        [Fact]
        public void ItemsThatCannotCombineShowTheirReactionOrSwap()
        {
            TestGame.Start();
            var egg = Prototype("Egg");
            Say(egg.gameObject, "CantCombine", "CantCombine");
            // The reaction list is private; this entry makes the egg answer the bread with the
            // CantCombine box given by Say just above.
            UnityHost.Get<List<CantCombineReactionData>>(egg, "_cantCombineReactions").Add(
                new CantCombineReactionData { Target = Prototype("Bread"), BoxIdToSay = "CantCombine" });
            // Salt has no reaction list entries, so dropping onto it takes the swap path.
            AddPrototype<ItemInteractive>("Salt");
            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Egg");
            InventoryData.Instance.PutItemToInventory("Salt");
            UnityHost.Seconds(1);

            // Bread onto the egg: the egg's reaction, and nothing moves.
            ClickCell(1);
            // A left click on an occupied cell while the hand is empty picks its item up.
            Assert.Equal("Bread", InterfaceManager.Instance.CurrentlyDragged.Item_Id);
            ClickCell(2);
            Assert.Equal(Localisation.GetString("CantCombine"), Phrase());
            // The target cell plays its animation while its item stays put, and the bread remains
            // in the hand.
            Assert.True(Cell(2).AnimationInProgress);
            Assert.Equal("Egg", Cell(2).ItemId);
            Assert.Equal("Bread", InterfaceManager.Instance.CurrentlyDragged.Item_Id);
            // The phrase is hidden and time passes so the next click is not used up skipping it,
            // as the right-click test shows a click first skips a shown phrase.
            TextBubbleManager.Instance.HideAll();
            UnityHost.Seconds(1);

            // Bread onto the salt: no reaction, so the two swap.
            ClickCell(3);
            // The swap puts the bread in cell 3 and the salt into the hand, with wasDragged set.
            Assert.Equal("Bread", Cell(3).ItemId);
            Assert.Equal("Salt", InterfaceManager.Instance.CurrentlyDragged.Item_Id);
            Assert.True(InterfaceManager.Instance.wasDragged);

            // Salt onto the egg: a reaction with only a scenario plays that scenario.
            var shown = ScenarioTests.Inactive("Shown");
            // One step that toggles the object named Shown with no delay; Inactive starts it
            // inactive, so activeSelf below shows the scenario ran.
            var reaction = ScenarioTests.Scenario(ScenarioTests.Step<ToggleObjectAction>("Shown", 0f));
            UnityHost.Get<List<CantCombineReactionData>>(egg, "_cantCombineReactions").Add(
                new CantCombineReactionData { Target = Prototype("Salt"), ScenarioToPlay = reaction });
            UnityHost.Seconds(1);
            ClickCell(2);
            Assert.True(shown.activeSelf);
            // As with the bread, a reaction leaves the dragged salt in the hand.
            Assert.Equal("Salt", InterfaceManager.Instance.CurrentlyDragged.Item_Id);
        }

        [Fact]
        public void TheInventoryIsSavedByCellAndLoadsBackIntoTheSameCells()
        {
            TestGame.Start();
            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Bread");
            InventoryData.Instance.PutItemToInventory("Knife");
            UnityHost.Seconds(1);
            // The knife moves from cell 2 to cell 3 through the hand.
            ClickCell(2);
            ClickCell(3);
            Assert.Null(InterfaceManager.Instance.CurrentlyDragged);

            // Save(true) is the form whose data is then read back from Autosave.
            SaveSystem.Instance.Save(true);
            UnityHost.Seconds(1);
            // Empty cells are saved too, with a null Item, so they are filtered out before
            // counting.
            var saved = SaveSystem.Instance.Autosave.Inventory.Where(data => data.Item != null).ToList();
            Assert.Equal(2, saved.Count);
            // Saved cell indices are zero-based, so cell 1 is 0 and cell 3 is 2.
            Assert.Contains(saved, data => data.Cell == 0 && data.Item == "Bread" && data.Count == 2);
            Assert.Contains(saved, data => data.Cell == 2 && data.Item == "Knife" && data.Count == 1);

            // A restart on the same PlayerPrefs.
            TestGame.Restart();

            Assert.Equal("Bread", Cell(1).ItemId);
            Assert.Equal(2, Cell(1).Count);
            // Cell 2 comes back empty rather than being filled from cell 3, so items are restored
            // to their saved cells and not packed together.
            Assert.Null(Cell(2).Item);
            Assert.Equal("Knife", Cell(3).ItemId);
            Assert.Equal(1, Cell(3).Count);
        }
    }
}
