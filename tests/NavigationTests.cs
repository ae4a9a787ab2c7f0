using System.Collections.Generic;
using LostInBardo;
using PolyNav2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The PolyNav stand-in through the game's characters, on CustomMapProvider's map: a 20x20 square
    /// with a 10x10 hole in the centre.
    /// </summary>
    public class NavigationTests
    {
        /// <summary>
        /// Loads a scene with the map and one character at start, made by addCharacter on an active
        /// GameObject before Awake, as a scene file would.
        /// </summary>
        static T LoadScene<T>(Vector2 start, System.Func<GameObject, T> addCharacter)
        {
            UnityHost.Reset();
            T character = default(T);
            UnityHost.RegisterScene("Navigation", () =>
            {
                new GameObject("Map").AddComponent<PolyNav2D.PolyNav2D>();
                new GameObject("MapProvider").AddComponent<CustomMapProvider>();
                var go = new GameObject("Character");
                go.transform.position = new Vector3(start.x, start.y, 1f);
                character = addCharacter(go);
            });
            SceneManager.LoadScene(0);
            UnityHost.Frame();
            return character;
        }

        static PlayerController LoadPlayer()
        {
            return LoadScene(new Vector2(-9f, 3f), go =>
            {
                go.AddComponent<Animator>();
                var player = go.AddComponent<PlayerController>();
                player.player = new GameObject("Body");
                player.Keywords = new[] { "default" };
                player.maxSpeed = 5f;
                return player;
            });
        }

        static bool InHole(Vector3 p)
        {
            return Mathf.Abs(p.x) < 5f && Mathf.Abs(p.y) < 5f;
        }

        [Fact]
        public void PlayerWalksRoundTheHoleToTheTarget()
        {
            var player = LoadPlayer();

            player.TargetPos = new Vector2(9f, 9f);
            UnityHost.Frame();
            Assert.True(player.Animator.GetBool("walking"));

            // The straight line cuts the hole's corner (its midpoint is outside); the way round
            // the corner is about 19 units: some 3.8 seconds at speed 5.
            for (int i = 0; i < 6 * 60; i++)
            {
                UnityHost.Frame();
                Assert.False(InHole(player.transform.position));
                Assert.InRange(player.transform.position.y, -10f, 10f);
            }

            Assert.True(player.TargetReached);
            Assert.False(player.TargetInvalid);
            Assert.False(player.Animator.GetBool("walking"));
            Assert.Equal(new Vector3(9f, 9f, 1f), player.transform.position);
        }

        [Fact]
        public void TargetInsideTheHoleIsInvalid()
        {
            var player = LoadPlayer();

            player.TargetPos = new Vector2(1f, 2f);
            UnityHost.Seconds(1f);

            Assert.True(player.TargetInvalid);
            Assert.False(player.TargetReached);
            Assert.False(player.Animator.GetBool("walking"));
            Assert.Equal(new Vector3(-9f, 3f, 1f), player.transform.position);
        }

        static Polygon Box(float left, float bottom, float right, float top)
        {
            return new Polygon(new[] { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(right, top), new Vector2(left, top) });
        }

        [Fact]
        public void PathIsTheShortestWhenAQueuedCornerIsReachedMoreCheaply()
        {
            UnityHost.Reset();
            var map = new GameObject("Map").AddComponent<PolyNav2D.PolyNav2D>();
            // On this map a corner already queued for the search is later reached by a shorter
            // way; the search must then take it before the goal.
            map.SetCustomMap(new PolyMap(Box(-10f, -10f, 10f, 10f),
                new[] { Box(-1.4f, -0.8f, 0.9f, 2f), Box(-1.3f, 5.2f, 0.3f, 6.5f), Box(1.6f, 2.9f, 2.8f, 4.7f) }));
            Vector2[] path = null;

            map.FindPath(new Vector2(-2.5f, 8f), new Vector2(4.8f, 0.8f), found => path = found);

            var length = 0f;
            for (int i = 1; i < path.Length; i++)
            {
                length += (path[i] - path[i - 1]).magnitude;
            }
            Assert.Equal(10.6046f, length, 3);
        }

        [Fact]
        public void PatrolMovesOnToTheNextPointAfterEachArrival()
        {
            var points = new List<Vector2> { new Vector2(-8f, 8f), new Vector2(8f, 8f), new Vector2(8f, -8f) };
            var agent = LoadScene(new Vector2(-8f, -8f), go =>
            {
                var navAgent = go.AddComponent<PolyNavAgent>();
                navAgent.maxSpeed = 8f;
                go.AddComponent<PatrolWaypoints>().WPoints = points;
                return navAgent;
            });
            var arrivals = new List<Vector2>();
            agent.OnDestinationReached += () => arrivals.Add(agent.transform.position);

            // One second of waiting, then 16 units (2 seconds) to each point.
            UnityHost.Seconds(0.9f);
            Assert.Equal(new Vector2(-8f, -8f), (Vector2)agent.transform.position);
            UnityHost.Seconds(1.2f + 3 * 2f);

            Assert.Equal(new[] { points[0], points[1], points[2] }, arrivals);
            // Back to the first point round the hole: about 27 units.
            UnityHost.Seconds(3f);
            Assert.Equal(points[0], arrivals[3]);
        }
    }
}
