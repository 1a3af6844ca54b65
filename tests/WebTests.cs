/*
 * Tests the web shot across a gap, hanging on it, dropping and falling onto it, its removal, and
 * the treasure pickup. The constructor builds a floor with a crusher at x 0, puts columns of
 * normal blocks at x -3 and 3, and keeps the two WebBlock objects at y 1 that a web from the
 * hero's height joins. Webs queries the live objects on each use, so its count reflects the steps
 * just run.
 */
using System.Linq;
using Assets;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A floor of walls at y 0 between dirt columns at x -3 and 3, with a crusher in the floor at x 0.</summary>
    public class WebTests : Scene
    {
        readonly GameObject hero;
        readonly Rigidbody2D body;
        readonly GameObject left;
        readonly GameObject right;
        readonly Rigidbody2D crusher;

        public WebTests()
        {
            Row(Level.wall, -6, -1, 0);
            Row(Level.wall, 1, 6, 0);
            for (int y = 1; y <= 5; y++)
            {
                Put(Level.normalBlock, -3, y);
                Put(Level.normalBlock, 3, y);
            }
            // The WebBlock objects are found by tag and position because they belong to the
            // blocks. The removal test reaches a block's DirtBlockScript from one of them through
            // GetComponentInParent.
            left = Engine.Live().Find(o => o.CompareTag("WebBlock") && o.transform.position == new Vector3(-3, 1, 0));
            right = Engine.Live().Find(o => o.CompareTag("WebBlock") && o.transform.position == new Vector3(3, 1, 0));
            Dummy dummy = new GameObject("Dummy").AddComponent<Dummy>();
            // This is the same three-part crusher that HurtTests builds. Only the bottom half's
            // body is kept, to watch whether the crusher is closing or opening.
            dummy.obj = Put(Level.crushParent, 0, 4);
            dummy.bottom = Put(Level.bottomCrusher, 0, 0);
            dummy.top = Put(Level.topCrusher, 0, 8);
            crusher = dummy.bottom.GetComponentInChildren<Rigidbody2D>();
            hero = Put(Level.player, -1.5f, 0.9f);
            body = hero.GetComponent<Rigidbody2D>();
            Run("2");
        }

        GameObject[] Webs => Engine.Live().Where(o => o.CompareTag("Web")).ToArray();

        [Fact]
        public void AWebSpansTheGapRetagsItsEndsAndThePlayerHangsOnIt()
        {
            Run("1 Fire2");
            GameObject web = Assert.Single(Webs);
            LineRenderer line = web.GetComponent<LineRenderer>();
            Assert.Equal(new Vector3(0, 1, 0), web.transform.position);
            // Both ends stop 0.6 short of the block centres at -3 and 3. The collider's 4.8 is the
            // distance between the ends, and its 0.1 matches the line's start width.
            Assert.Equal(new Vector3(-2.4f, 1, 0), line.GetPosition(0));
            Assert.Equal(new Vector3(2.4f, 1, 0), line.GetPosition(1));
            Assert.Equal(0.1f, line.startWidth);
            Assert.Equal(new Vector2(4.8f, 0.1f), web.GetComponent<BoxCollider2D>().size);
            Assert.Equal("Webbed", left.tag);
            Assert.Equal("Webbed", right.tag);
            Run("10");
            // Ten steps after the shot, the hero hangs at the web's height of 1 with gravity off.
            // Pressing down drops it through.
            Assert.Equal(1, hero.transform.position.y, 3);
            Assert.Equal(0, body.gravityScale);

            Run("5 Vertical=-1");
            Assert.True(hero.transform.position.y < 1);
            Run("1 Fire2");
            // A second Fire2 at the same gap still leaves exactly one web.
            Assert.Single(Webs);
        }

        [Fact]
        public void NoWebWithNothingOrACrusherOnOneSide()
        {
            hero.transform.position = new Vector3(5, 0.9f, 0);
            Run("1 Fire2");
            Assert.Empty(Webs);
            hero.transform.position = new Vector3(-1.5f, 0.9f, 0);
            Run("1");
            Run("1 Fire2");
            Run("5 Vertical=-1");
            // At y 8 the new block at x -3 is on the left and the top crusher housing at x 0 is on
            // the right, so no web forms there and only the one from y 1 remains.
            Put(Level.normalBlock, -3, 8);
            hero.transform.position = new Vector3(-1.5f, 8, 0);
            Run("1 Fire2");
            Assert.Single(Webs);
        }

        [Fact]
        public void FallingOntoAWebSlowsThenSnapsOntoItEndingAChargeAndJumpLeaves()
        {
            Run("1 Fire2");
            hero.transform.position = new Vector3(-1.5f, 3, 0);
            Run("1 Vertical=-1");
            Run("1 Fire3");
            float falling = 0;
            int frames = 0;
            for (; hero.transform.position.y > 1.5f && frames < 100; frames++)
            {
                falling = body.velocity.y;
                Run("1 Fire3");
            }
            Assert.True(hero.transform.position.y <= 1.5f);
            // Within 1.5 of the web the fall is halved. The expected speed is the last sampled
            // speed plus one step of gravity, all divided by 2.
            Assert.Equal((falling + Physics2D.gravity * Time.deltaTime) / 2, body.velocity.y, 3);
            Animator club = hero.GetComponentInChildren<Animator>();
            Assert.True(club.GetBool("Charge"));
            Run("1 Fire3");
            // One more step snaps the hero onto the web at rest. The charge ends the step after,
            // and it plays out as the Down attack.
            Assert.Equal(1, hero.transform.position.y, 3);
            Assert.Equal(Vector2.zero, body.velocity);
            Run("1");
            Assert.False(club.GetBool("Charge"));
            Run("10");
            Assert.Equal("Down", hero.GetComponentInChildren<ClubAnimScript>().attack);
            Run("1 Jump");
            Run("5 Jump");
            Assert.True(hero.transform.position.y > 1.5f);
        }

        [Fact]
        public void AWebGoesWithAnEndBlockAndTheOtherEndGetsItsTagBack()
        {
            Run("1 Fire2");
            // Damage of 2 destroys the right column's bottom block. Two steps later the web is
            // gone and the left end is tagged WebBlock again.
            right.transform.GetComponentInParent<DirtBlockScript>().Damage(2);
            Run("2");
            Assert.Empty(Webs);
            Assert.Equal("WebBlock", left.tag);
        }

        [Fact]
        public void ACrusherClosingTearsAWebAndOneOpeningDoesNot()
        {
            Run("1 Fire2");
            int frames = 0;
            // A rising bottom half means the crusher is closing. The cap of 400 steps turns a
            // crusher that never closes into a failed assertion.
            for (; crusher.velocity.y <= 0 && frames < 400; frames++)
            {
                Run("1");
            }
            Assert.True(crusher.velocity.y > 0);
            Run("10");
            Assert.Empty(Webs);
            for (frames = 0; crusher.velocity.y >= 0 && frames < 200; frames++)
            {
                Run("1 Vertical=-1");
            }
            Assert.True(crusher.velocity.y < 0);
            Run("1 Fire2");
            // A web shot while the crusher opens survives 150 steps, by which time the bottom half
            // has sunk below 0.5.
            Run("150");
            Assert.True(crusher.transform.position.y < 0.5f);
            Assert.Single(Webs);
        }

        [Fact]
        public void TreasureIsTakenOnceHidesAndGoesWhileItsParticlesStopAndGo()
        {
            Controller controller = hero.GetComponent<Controller>();
            // The treasure at x -1 is within reach of the hero at x -1.5, so it is taken within
            // three steps.
            GameObject treasure = Put(Level.treasure, -1, 1.2f);
            ParticleSystem sparkle = treasure.GetComponentInChildren<ParticleSystem>();
            Run("3");
            Assert.Equal(10, controller.money);
            Assert.False(treasure.activeSelf);
            Assert.False(sparkle.isPlaying);
            Assert.Null(sparkle.transform.parent);
            // The sparkle survives 46 steps and goes on the next one. The hidden treasure lasts 24
            // steps more and then goes. Money stays at 10 throughout, so the treasure paid once.
            Run("46");
            Assert.False(sparkle == null);
            Run("1");
            Assert.True(sparkle == null);
            Run("24");
            Assert.False(treasure == null);
            Run("1");
            Assert.True(treasure == null);
            Assert.Equal(10, controller.money);
        }

        [Fact]
        public void TreasureFloatsUpAndDown()
        {
            Rigidbody2D treasure = Put(Level.treasure, -5, 3).GetComponent<Rigidbody2D>();
            // Both bounds start at 0, so the range checks pass only if the treasure moved both
            // down and up, at about 0.5 each way, within 60 steps.
            float low = 0, high = 0;
            for (int i = 0; i < 60; i++)
            {
                Run("1");
                low = System.Math.Min(low, treasure.velocity.y);
                high = System.Math.Max(high, treasure.velocity.y);
            }
            Assert.InRange(low, -0.55f, -0.45f);
            Assert.InRange(high, 0.45f, 0.55f);
        }
    }
}
