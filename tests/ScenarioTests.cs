/*
 * Drives scenario timelines, and the game objects that play them, through the test host one frame
 * at a time. Helpers build steps and scenarios as ScriptableObject instances and fill their
 * serialized private fields by name through UnityHost.Set. They build scene objects inactive, so
 * each object's scripts wake only after those fields are set. Each test first resets the host,
 * either with UnityHost.Reset and a scene built by LoadScene or with TestGame.Start, which loads
 * the first level. It then advances time with Frame, Frames or Seconds and checks positions,
 * variables and flags between steps.
 */
using System.Collections.Generic;
using System.Linq;
using LostInBardo;
using PolyNav2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// Scenarios (issue 8): steps on one timeline, driven frame by frame by the game's runner.
    /// </summary>
    public class ScenarioTests
    {
        /// <summary>
        /// A step of type T on actor, starting at start; a duration below 0 keeps the step's own.
        /// </summary>
        internal static T Step<T>(string actor, float start, float duration = -1f) where T : EventAction
        {
            // The step is created with CreateInstance, as ScriptableObjects must be. The actor is
            // given only as a name, so an object with that name has to exist in the scene when the
            // scenario plays; a null name is used for steps that need no actor.
            var step = ScriptableObject.CreateInstance<T>();
            UnityHost.Set(step, "_actor", new WeakGameObject { Name = actor });
            UnityHost.Set(step, "_startTime", start);
            // A negative duration leaves _duration untouched, so the step keeps its type's
            // default; 0 is a real duration and is written.
            if (duration >= 0f)
            {
                UnityHost.Set(step, "_duration", duration);
            }

            return step;
        }

        internal static ScenarioData Scenario(params EventAction[] steps)
        {
            var scenario = ScriptableObject.CreateInstance<ScenarioData>();
            // The steps are stored in the order given, but list order does not decide when a step
            // runs: the first test lists the toggle (start 0.5 s) before the variable step (start
            // 0.25 s) and still sees the variable set first.
            UnityHost.Set(scenario, "_actions", steps.ToList());
            return scenario;
        }

        internal static void LoadScene(System.Action build)
        {
            // Loads a scene whose contents are whatever build creates, registered with the host
            // under the name "Test".
            UnityHost.RegisterScene("Test", build);
            SceneManager.LoadScene("Test");
        }

        /// <summary>
        /// An object made inactive, so that its scripts wake once fields are set, as from a scene file.
        /// </summary>
        internal static GameObject Inactive(string name, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, y, 0f);
            // Deactivated before any component is added, so later components do not wake until
            // SetActive(true), after the caller has set their fields.
            go.SetActive(false);
            return go;
        }

        internal static ItemInteractive Item(string id, float x = 0f, float y = 0f)
        {
            var go = Inactive(id, x, y);
            // A 1 by 1 collider gives the item an area to be clicked at its position.
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            var item = go.AddComponent<ItemInteractive>();
            // Item_Id is set while the object is still inactive, so the item's wake-up code
            // already sees it.
            item.Item_Id = id;
            go.SetActive(true);
            return item;
        }

        internal static StateItemVariables Variables(params string[] names)
        {
            var variables = new GameObject("Variables").AddComponent<StateItemVariables>();
            // These names are the variables that StateItemVariables.Instance reads and sets in the
            // test; the second test reads an untouched one as 0.
            UnityHost.Set(variables, "_variables", names);
            return variables;
        }

        internal static void AssertNear(Vector3 expected, Vector3 actual)
        {
            // Compares by straight-line distance with a 0.0001 tolerance, because interpolated
            // positions come out of float arithmetic.
            Assert.True(Vector3.Distance(expected, actual) < 1e-4f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void StepsMoveToggleAndSetVariableAndFinishOnce()
        {
            UnityHost.Reset();
            LoadScene(() =>
            {
                new GameObject("Actor");
                new GameObject("Target").transform.position = new Vector3(4f, 2f, 0f);
                new GameObject("Lamp");
                Variables("LampOff");
            });

            // The actor moves from the origin to (4, 2) over 1 s, so each 0.25 s frame should
            // cover a quarter of the way: (1, 0.5), (2, 1), (3, 1.5), then (4, 2).
            var move = Step<SimpleTranspositionEvent>("Actor", 0f, 1f);
            UnityHost.Set(move, "_posTo", new WeakGameObject { Name = "Target" });
            var toggle = Step<ToggleObjectAction>("Lamp", 0.5f);
            UnityHost.Set(toggle, "_enable", false);
            // A null actor, because the variable step touches no scene object.
            var setVariable = Step<SetVariableAction>(null, 0.25f);
            UnityHost.Set(setVariable, "_variables", new[] { "LampOff" });
            UnityHost.Set(setVariable, "_values", new[] { 1 });
            var scenario = Scenario(toggle, setVariable, move);

            var finished = 0;
            // Counting the calls lets the test check that the completion callback fires once, at
            // the end, and never again in later frames.
            scenario.Execute(() => finished++, false);
            var actor = GameObject.Find("Actor").transform;
            var lamp = GameObject.Find("Lamp");

            // At 0.25 s the variable step (start 0.25) has run but the toggle (start 0.5) has not.
            UnityHost.Frame(0.25f);
            AssertNear(new Vector3(1f, 0.5f, 0f), actor.position);
            Assert.Equal(1, StateItemVariables.Instance.GetValue("LampOff"));
            Assert.True(lamp.activeSelf);

            UnityHost.Frame(0.25f);
            AssertNear(new Vector3(2f, 1f, 0f), actor.position);
            Assert.False(lamp.activeSelf);

            // At 0.75 s every step has started but the 1 s move is still running, so the scenario
            // stays in progress.
            UnityHost.Frame(0.25f);
            Assert.True(scenario.InProgress);
            Assert.Equal(0, finished);

            // At 1 s the move ends, and only then does the scenario finish.
            UnityHost.Frame(0.25f);
            AssertNear(new Vector3(4f, 2f, 0f), actor.position);
            Assert.False(scenario.InProgress);
            Assert.Equal(1, finished);

            // Ten more frames must not call the completion callback again.
            UnityHost.Frames(10);
            Assert.Equal(1, finished);
        }

        [Fact]
        public void CharacterMoveHoldsTheTimelineUntilTheWalkEnds()
        {
            UnityHost.Reset();
            LoadScene(() =>
            {
                // The scene needs a PolyNav2D object for the walker to find its path on.
                new GameObject("Navigation").AddComponent<PolyNav2D.PolyNav2D>();
                new GameObject("Walker").AddComponent<AnimatedCharacter>();
                new GameObject("Goal").transform.position = new Vector3(7f, 0f, 0f);
                Variables("Arrived");
            });
            // A 20 by 20 square around the origin with no holes, so the path from the walker's
            // start at (0, 0) to (7, 0) is a straight line.
            PolyNav2D.PolyNav2D.current.SetCustomMap(new PolyMap(new Polygon(new[]
            {
                new Vector2(-10f, -10f), new Vector2(10f, -10f), new Vector2(10f, 10f), new Vector2(-10f, 10f)
            }), new Polygon[0]));

            // No duration is given, so the walk keeps its own, which the comment below gives as
            // 0.1 s.
            var walk = Step<CharacterMoveEvent>("Walker", 0f);
            UnityHost.Set(walk, "_targetPos", new WeakGameObject { Name = "Goal" });
            var arrived = Step<SetVariableAction>(null, 0.5f);
            UnityHost.Set(arrived, "_variables", new[] { "Arrived" });
            UnityHost.Set(arrived, "_values", new[] { 1 });
            var scenario = Scenario(walk, arrived);
            var walker = GameObject.Find("Walker").GetComponent<AnimatedCharacter>();

            scenario.Execute(null, false);
            // 3.5 units a second: the 7 units take 2 s, far past the step's own 0.1 s and the
            // next step's start at 0.5 s.
            UnityHost.Frames(6, 0.25f);
            // After 1.5 s the walker has covered about 5.25 of the 7 units, and the variable step
            // due at 0.5 s is still held back.
            Assert.False(walker.TargetReached);
            Assert.Equal(0, StateItemVariables.Instance.GetValue("Arrived"));
            Assert.True(scenario.InProgress);

            // Six more frames bring the total to 3 s, past the 2 s walk, so the walker arrives,
            // the variable step runs and the scenario ends.
            UnityHost.Frames(6, 0.25f);
            AssertNear(new Vector3(7f, 0f, 0f), walker.transform.position);
            Assert.Equal(1, StateItemVariables.Instance.GetValue("Arrived"));
            Assert.False(scenario.InProgress);
        }

        [Fact]
        public void AClickSkipsTheSkippableStepsAtOnceAndLeavesTheOthers()
        {
            // This test runs in the first level, where the player exists and clicks go through the
            // game's input handling.
            TestGame.Start();
            new GameObject("Actor");
            new GameObject("Other");
            new GameObject("Target").transform.position = new Vector3(4f, 0f, 0f);
            var move = Step<SimpleTranspositionEvent>("Actor", 0f, 10f);
            UnityHost.Set(move, "_posTo", new WeakGameObject { Name = "Target" });
            var held = Step<SimpleTranspositionEvent>("Other", 0f, 10f);
            UnityHost.Set(held, "_posTo", new WeakGameObject { Name = "Target" });
            // Marks this step as not skippable, so a click leaves it running.
            UnityHost.Set(held, "_skipable", false);
            var scenario = Scenario(held);
            // Two separate scenarios run at once, one step each, so the skip can be checked on
            // each of them.
            Scenario(move).Execute(null, false);
            scenario.Execute(null, false);
            // After 0.5 s both movers are a twentieth of the way along their 4 units, near x =
            // 0.2.
            UnityHost.Frame(0.5f);

            // The click goes to the skip, not to the floor.
            UnityHost.Click(new Vector2(-8f, 0f));
            AssertNear(new Vector3(4f, 0f, 0f), GameObject.Find("Actor").transform.position);
            // The held mover is still near x = 0.2, so the click did not end it.
            Assert.InRange(GameObject.Find("Other").transform.position.x, 0.2f, 0.3f);
            Assert.True(scenario.InProgress);
            // A second later the player is still at (-8, -8), so the click at (-8, 0) was not
            // taken as a walk order.
            UnityHost.Seconds(1f);
            Assert.Equal(new Vector2(-8f, -8f), (Vector2)PlayerController.Instance.transform.position);
        }

        [Fact]
        public void KuritoGivenWheatPlaysItsScenarioAndThenPlantsTheEgg()
        {
            TestGame.Start();
            // The items are placed at y = -20, away from the clicks at Kurito.
            var wheat = Item("Wheat", 0f, -20f);
            var locator = new GameObject("EggLocator");
            locator.transform.position = new Vector3(3f, -7f, 0f);
            var eggPrefab = UnityHost.CreatePrefab("KuritoEgg");
            eggPrefab.AddComponent<BoxCollider2D>();

            // Kurito is built inactive so that all its fields, set below through UnityHost.Set,
            // are in place before it wakes on SetActive(true).
            var go = Inactive("Kurito", 3f, -8f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            var animator = go.AddComponent<Animator>();
            go.AddComponent<BoxWithStrings>();
            InventoryTests.Say(go, "DragonDescription", "DragonDescription");
            var kurito = go.AddComponent<KuritoNPC>();
            // The wheat scenario shifts Kurito up one unit over 1 s, from (3, -8) to (3, -7),
            // which is also the locator's position.
            var walk = Step<ShiftEvent>("Kurito", 0f, 1f);
            UnityHost.Set(walk, "_shift", new Vector2(0f, 1f));
            UnityHost.Set(kurito, "Wheat", wheat);
            UnityHost.Set(kurito, "ScenarioPlaceWheat", Scenario(walk));
            var pepperedWheat = Item("PepperedWheat", 2f, -20f);
            UnityHost.Set(kurito, "PepperedWheat", pepperedWheat);
            UnityHost.Set(kurito, "ScenarioPlacePepperedWheat", Scenario(Step<ShiftEvent>("Kurito", 0f, 1f)));
            UnityHost.Set(kurito, "EggPrefab", eggPrefab);
            UnityHost.Set(kurito, "EggLocator", locator.transform);
            go.SetActive(true);

            InterfaceManager.Instance.AddItemInHand(wheat);
            // With the wheat in hand, a click on Kurito at (3, -8) gives it the wheat.
            UnityHost.Click(new Vector2(3f, -8f));

            // Right after the click the wheat has left the hand and the scenario is running, but
            // no egg is under the locator yet.
            Assert.Null(InterfaceManager.Instance.CurrentlyDragged);
            Assert.True(InterfaceManager.Instance.EventInProgress);
            Assert.Equal(0, locator.transform.childCount);
            Assert.True(kurito.WaitingForWheats);

            // After the 1 s scenario Kurito stands at (3, -7), one egg is parented to the locator,
            // the animator flag is set, the event is over and an analytics event has been
            // recorded.
            UnityHost.Seconds(1f);
            AssertNear(new Vector3(3f, -7f, 0f), go.transform.position);
            Assert.Equal(1, locator.transform.childCount);
            Assert.False(kurito.WaitingForWheats);
            Assert.True(animator.GetBool("EggPlanted"));
            Assert.False(InterfaceManager.Instance.EventInProgress);
            Assert.Contains(UnityEngine.Analytics.Analytics.Events, e => e.Name == "kurito_egg");

            // The peppered wheat makes a dragon of the hen until its scenario ends.
            InterfaceManager.Instance.AddItemInHand(pepperedWheat);
            // The click targets (3, -7) because Kurito moved there during the wheat scenario.
            UnityHost.Click(new Vector2(3f, -7f));
            Assert.Equal("DragonDescription", kurito.ItemDescriptionTag);
            // Once its 1 s scenario is over, the override tag is cleared again.
            UnityHost.Seconds(1f);
            Assert.Null(kurito.ItemDescriptionOverrideTag);
        }

        [Fact]
        public void BoilerCooksTheFirstRecipeThatCanCookAndTheHandleEmptiesIt()
        {
            TestGame.Start();
            var carrot = Item("Carrot", 0f, -20f);
            var potato = Item("Potato", 2f, -20f);
            var bowl = Item("Bowl", 4f, -20f);
            var stewBowl = Item("StewBowl", 6f, -20f);
            var soupBowl = Item("SoupBowl", 8f, -20f);

            var stew = ScriptableObject.CreateInstance<StandardReceipt>();
            // The stew needs a carrot and a potato, and it turns a bowl into a stew bowl.
            stew.Ingridients = new List<ItemInteractive> { carrot, potato };
            stew.DescriptionString = "Stew";
            stew._actions.Add(bowl, new ItemInteractiveAction { GetIt = stewBowl, SayIt = "" });
            // The mash needs two of the same ingredient and has no action for any container.
            var mash = ScriptableObject.CreateInstance<IngredientsSameReceipt>();
            mash.Type = ReceiptTypes.IngredientsSame;
            mash.Count = 2;
            mash.DescriptionString = "Mash";
            var soup = ScriptableObject.CreateInstance<IngredientsCountReceipt>();
            soup.Type = ReceiptTypes.IngredientsCount;
            // The soup matches from one ingredient upward, and it turns a bowl into a soup bowl.
            soup.CountFrom = 1;
            soup.DescriptionString = "Soup";
            soup._actions.Add(bowl, new ItemInteractiveAction { GetIt = soupBowl, SayIt = "" });
            // List order decides: the stew and mash come before the soup that takes any count.
            var boiler = Boiler(new[] { carrot, potato }, new[] { bowl }, stew, mash, soup);

            var handleObject = Inactive("BoilerHandle", 2f, -15f);
            handleObject.AddComponent<BoxCollider2D>();
            Strings(handleObject, "ClearBoiler", "ClearBoiler");
            var handle = handleObject.AddComponent<BoilerHandle>();
            UnityHost.Set(handle, "_boiler", boiler);
            handleObject.SetActive(true);

            // The first ingredient plays its scenario first and goes in when it is over.
            boiler.Interact(carrot);
            // GameObject.Find sees only active objects, so it finds the fire only after the 0.5 s
            // scenario has switched it on; until then no recipe is shown.
            Assert.False(GameObject.Find("BoilerFire"));
            Assert.Null(boiler.ItemDescriptionOverrideTag);
            UnityHost.Seconds(0.5f);
            Assert.True(GameObject.Find("BoilerFire"));
            // The carrot alone: the stew lacks the potato and the mash needs two of the same, so
            // the soup is the first match.
            Assert.Equal("Soup", boiler.ItemDescriptionOverrideTag);

            boiler.Interact(potato);
            // Carrot plus potato now matches the stew, which is listed before the soup.
            Assert.Equal("Stew", boiler.ItemDescriptionOverrideTag);
            InterfaceManager.Instance.AddItemInHand(bowl);
            boiler.Interact(bowl);
            // The bowl used on the boiler comes back into the hand as the stew bowl.
            Assert.Equal(stewBowl, InterfaceManager.Instance.CurrentlyDragged);

            // The handle empties the boiler, which clears the recipe tag.
            handle.Interact(null);
            Assert.Null(boiler.ItemDescriptionOverrideTag);
            boiler.Interact(potato);
            boiler.Interact(potato);
            // Two of the same make the mash, which never counts as cooked.
            Assert.Equal("SomethingNotReady", boiler.ItemDescriptionOverrideTag);
            InterfaceManager.Instance.AddItemInHand(bowl);
            boiler.Interact(bowl);
            // The mash has no action for the bowl, so the same bowl stays in the hand.
            Assert.Equal(bowl, InterfaceManager.Instance.CurrentlyDragged);
        }

        [Fact]
        public void BoilerEmptiedHalfWayThroughAFadeEndsInItsDefaultColour()
        {
            TestGame.Start();
            var carrot = Item("Carrot", 0f, -20f);
            var soup = ScriptableObject.CreateInstance<IngredientsCountReceipt>();
            soup.Type = ReceiptTypes.IngredientsCount;
            soup.CountFrom = 1;
            soup.SoupColor = new Color(0f, 1f, 0f, 1f);
            // The boiler takes only the carrot and no containers, and the soup colours any single
            // ingredient green.
            var boiler = Boiler(new[] { carrot }, new ItemInteractive[0], soup);

            // Half a second of the first ingredient's scenario, then half of the 2 s fade to green.
            boiler.Interact(carrot);
            UnityHost.Seconds(1f);
            // Emptying the boiler halfway through the fade to green.
            boiler.ClearBoiler();
            // 3 s is longer than the whole 2 s fade, so any fade still running has finished before
            // the colour is read.
            UnityHost.Seconds(3f);

            AssertColour(BoilerGrey, boiler.Water.GetComponent<SpriteRenderer>().color);
        }

        /// <summary>
        /// The default soup colour given to every test boiler through _defaultSoupColor.
        /// </summary>
        private static readonly Color BoilerGrey = new Color(0.5f, 0.5f, 0.5f, 1f);

        private static void AssertColour(Color expected, Color actual)
        {
            // Sums the absolute red, green and blue differences and compares the total with 0.05;
            // alpha is ignored.
            Assert.True(Mathf.Abs(expected.r - actual.r) + Mathf.Abs(expected.g - actual.g) + Mathf.Abs(expected.b - actual.b) < 0.05f, "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// A grey boiler that takes the given ingredients and containers and knows the recipes in
        /// that order; its first ingredient lights "BoilerFire" in half a second.
        /// </summary>
        private static Boiler Boiler(ItemInteractive[] ingredients, ItemInteractive[] containers, params BoilerReceipt[] receipts)
        {
            // Created inactive before the boiler, so the first-ingredient scenario has a
            // BoilerFire to switch on and the tests can see through GameObject.Find when it does.
            new GameObject("BoilerFire").SetActive(false);
            var go = Inactive("Boiler", 0f, -15f);
            go.AddComponent<BoxCollider2D>();
            go.AddComponent<Rigidbody2D>();
            Strings(go, "CantTakeIt", "CantTakeIt");
            var boiler = go.AddComponent<Boiler>();
            // Each visual part is a child object carrying a SpriteRenderer and a ParticleSystem;
            // the GameObject fields take the object and the ParticleSystem fields take the
            // component.
            boiler.Water = Part("Water", go).gameObject;
            boiler.Smoke = Part("Smoke", go).gameObject;
            boiler.WaterBubbles = Part("WaterBubbles", go).gameObject;
            boiler.Bubble_fx_1 = Part("Bubble1", go).gameObject;
            boiler.Bubble_fx_2 = Part("Bubble2", go).gameObject;
            boiler.Bubble_fx_3 = Part("Bubble3", go).gameObject;
            boiler.FireBig = Part("FireBig", go);
            boiler.Fire_Sparkles = Part("FireSparkles", go);
            UnityHost.Set(boiler, "WaterSparkles", Part("WaterSparkles", go).gameObject);
            UnityHost.Set(boiler, "_waterAnimator", go.AddComponent<Animator>());
            UnityHost.Set(boiler, "_soupContainers", containers);
            UnityHost.Set(boiler, "_defaultSoupColor", BoilerGrey);
            // After the first ingredient, the fire is switched on at 0.5 s.
            UnityHost.Set(boiler, "FirstIngridientScenario", Scenario(Step<ToggleObjectAction>("BoilerFire", 0.5f)));
            boiler._compatibleItems = ingredients.ToList();
            foreach (var receipt in receipts)
            {
                // Receipts are added in the order given, which is the order in which the boiler
                // tries them.
                boiler.AddReceipt(receipt);
            }
            // Activated last, so the boiler wakes with every field already set.
            go.SetActive(true);
            return boiler;
        }

        [Fact]
        public void SwingPlaysTheEntryWithTheHighestThresholdPassed()
        {
            // With thresholds 5, 10 and 20, a speed of 12 passes 5 and 10 but not 20, so only
            // entry 1 plays and entry 0 does not play as well.
            var swing = Swing(false, 5f, 10f, 20f);

            Cross(swing, 12f);
            Assert.False(GameObject.Find("Played0"));
            Assert.True(GameObject.Find("Played1"));
            Assert.False(GameObject.Find("Played2"));
            Assert.True(swing.IsTriggered);
        }

        [Fact]
        public void SequentialSwingPlaysTheEntriesInOrderAfterSettling()
        {
            var swing = Swing(true, 5f, 5f, 5f);

            // Every threshold is 5, so the first crossing at 8 plays entry 0.
            Cross(swing, 8f);
            Assert.True(GameObject.Find("Played0"));
            Assert.False(GameObject.Find("Played1"));
            // Still swinging hard: nothing new until the swing settles.
            Cross(swing, 8f);
            Assert.False(GameObject.Find("Played1"));
            // A crossing at 1 is below the settle threshold of 2, so the swing counts as settled
            // and the next crossing at 8 plays entry 1.
            Cross(swing, 1f);
            Cross(swing, 8f);
            Assert.True(GameObject.Find("Played1"));
            Assert.False(GameObject.Find("Played2"));
        }

        /// <summary>
        /// A swing with one entry per threshold; entry i switches on the object "Played" + i.
        /// </summary>
        private static PlayScenarioOnSwing Swing(bool sequential, params float[] thresholds)
        {
            UnityHost.Reset();
            // Filled in by the build callback, so it is read only after the Frame below.
            PlayScenarioOnSwing swing = null;
            LoadScene(() =>
            {
                new GameObject("Interface").AddComponent<InterfaceManager>();
                var go = new GameObject("Lamp");
                swing = go.AddComponent<PlayScenarioOnSwing>();
                // The hinge joint sits on the same Lamp object, where Cross later finds it with
                // GetComponent.
                UnityHost.Set(swing, "_upperJoint", go.AddComponent<HingeJoint2D>());
                UnityHost.Set(swing, "_playSequentially", sequential);
                // Speeds below 2 count as settled, which the sequential test relies on.
                UnityHost.Set(swing, "_settleThreshold", 2f);
                var entries = new List<PlayScenarioOnSwing.ScenarioOnShakeEntry>();
                for (int i = 0; i < thresholds.Length; i++)
                {
                    // Each target starts inactive, and playing entry i switches "Played" + i on,
                    // so GameObject.Find finds it only after that entry has played.
                    new GameObject("Played" + i).SetActive(false);
                    entries.Add(new PlayScenarioOnSwing.ScenarioOnShakeEntry
                    {
                        Scenario = Scenario(Step<ToggleObjectAction>("Played" + i, 0f)),
                        VelocityThreshold = thresholds[i]
                    });
                }
                UnityHost.Set(swing, "_entries", entries);
            });
            UnityHost.Frame();
            return swing;
        }

        /// <summary>
        /// The pendulum passes the centre at this speed.
        /// </summary>
        private static void Cross(PlayScenarioOnSwing swing, float speed)
        {
            var joint = swing.GetComponent<HingeJoint2D>();
            // An angle of 0 or more becomes -10 and a negative one becomes 10, so each call reads
            // as the pendulum crossing the centre.
            UnityHost.Set(joint, "_jointAngle", joint.jointAngle >= 0f ? -10f : 10f);
            UnityHost.Set(joint, "_jointSpeed", speed);
            // One frame lets the swing read the new angle and speed.
            UnityHost.Frame();
        }

        private static ParticleSystem Part(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            // The Water part's SpriteRenderer is where the fade test reads the soup colour.
            go.AddComponent<SpriteRenderer>();
            return go.AddComponent<ParticleSystem>();
        }

        private static BoxWithStrings Strings(GameObject go, string box, string keys)
        {
            var strings = go.AddComponent<BoxWithStrings>();
            // Box ids and keys are parallel lists. Every object also gets the "SomethingNotReady"
            // pair, which the boiler shows as its tag for the mash.
            UnityHost.Set(strings, "_boxIds", new List<string> { box, "SomethingNotReady" });
            UnityHost.Set(strings, "_keys", new List<string> { keys, "SomethingNotReady" });
            return strings;
        }
    }
}
