/*
 * Tests the player's speech bubbles shown by TextBubbleManager: examine lines picked from an
 * item's keys, phrase timing and delay, dimming of an older phrase, skipping, and a key list said
 * in sequence. Bubbles counts the TextBubble objects Unity's FindObjectsOfType returns, so an
 * empty result means no bubble is shown.
 */
using System.Collections.Generic;
using System.Linq;
using LostInBardo;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The player's phrases (issue 11): TextBubbleManager's bubbles at the player's bubble locator.
    /// </summary>
    public class PhraseTests
    {
        private static TextBubble[] Bubbles()
        {
            return Object.FindObjectsOfType<TextBubble>();
        }

        [Fact]
        public void ExaminingAnItemShowsOneOfItsExamineLinesLocalised()
        {
            TestGame.Start();
            // The jar stays inactive until its collider, strings and BaseItem are in place, and is
            // then activated.
            var go = ScenarioTests.Inactive("Jar", 0f, -8f);
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            var strings = go.AddComponent<BoxWithStrings>();
            // One key string holding two keys separated by ';'. The assertion accepts either
            // localised line, so one of the two is picked.
            UnityHost.Set(strings, "_keys", new List<string> { "Bread_Examine;Knife_Examine" });
            go.AddComponent<BaseItem>().Item_Id = "Jar";
            go.SetActive(true);

            // A right click (button 1) at the jar's position examines it.
            UnityHost.Click(new Vector2(0f, -8f), 1);

            var bubble = Assert.Single(Bubbles());
            Assert.Contains(bubble.Text, new[] { Localisation.GetString("Bread_Examine"), Localisation.GetString("Knife_Examine") });
            Assert.NotEqual("", bubble.Text);
            var locator = PlayerController.Instance.GetBubbleLocator().position;
            // The bubble is placed at the player's bubble locator.
            ScenarioTests.AssertNear(locator, bubble.Transform.position);
        }

        [Fact]
        public void APhraseDisappearsAfterItsTimeAndHideAllHidesItAtOnce()
        {
            TestGame.Start();

            // The second argument is a delay: no bubble at 0.4 s, and one at 0.6 s.
            TextBubbleManager.Instance.ShowMainCharacterPhrase("Hello there", 0.5f);
            UnityHost.Seconds(0.4f);
            Assert.Empty(Bubbles());
            UnityHost.Seconds(0.2f);
            Assert.Equal("Hello there", Assert.Single(Bubbles()).Text);
            // A longer phrase stays longer: 11 letters stay under 2.5 s.
            UnityHost.Seconds(1.5f);
            // Still shown 2.1 s after the call, and gone by 3.1 s.
            Assert.Single(Bubbles());
            UnityHost.Seconds(1f);
            Assert.Empty(Bubbles());

            TextBubbleManager.Instance.ShowMainCharacterPhrase("Again");
            UnityHost.Frame();
            Assert.Single(Bubbles());
            TextBubbleManager.Instance.HideAll();
            // HideAll removes the bubble at once, without running a frame.
            Assert.Empty(Bubbles());
        }

        [Fact]
        public void ANewerPhraseSendsTheOlderBackAndEmptyTextShowsNothing()
        {
            TestGame.Start();

            TextBubbleManager.Instance.ShowMainCharacterPhrase("First");
            // An empty or null phrase adds no bubble, so only First is counted below.
            TextBubbleManager.Instance.ShowMainCharacterPhrase("");
            TextBubbleManager.Instance.ShowMainCharacterPhrase((string)null);
            UnityHost.Frame();
            var first = Assert.Single(Bubbles());
            TextBubbleManager.Instance.ShowMainCharacterPhrase("Second");
            UnityHost.Frame();

            Assert.Equal(2, Bubbles().Length);
            // The older bubble is dimmed to alpha 0.5, and the newer one shows at full alpha.
            Assert.Equal(0.5f, first.GetComponent<CanvasGroup>().alpha);
            var second = Bubbles().Single(bubble => bubble.Text == "Second");
            Assert.Equal(1f, second.GetComponent<CanvasGroup>().alpha);

            // A skip hides the phrase in front.
            Assert.True(InterfaceManager.Instance.DoTrySkipEvent());
            // The skip hides Second, the phrase in front, and leaves First.
            Assert.Equal(new[] { first }, Bubbles());
        }

        [Fact]
        public void KeysAreSaidOneAfterAnother()
        {
            TestGame.Start();

            // Only one bubble exists at a time: the first key's line now, and the second key's
            // line after 3 s.
            TextBubbleManager.Instance.ShowMainCharacterPhrase(new[] { "Bread_Examine", "Knife_Examine" });
            UnityHost.Frame();
            Assert.Equal(Localisation.GetString("Bread_Examine"), Assert.Single(Bubbles()).Text);
            UnityHost.Seconds(3f);
            Assert.Equal(Localisation.GetString("Knife_Examine"), Assert.Single(Bubbles()).Text);
        }
    }
}
