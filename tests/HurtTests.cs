/*
 * Tests the ways the player and grubs get hurt: spikes, touching enemies, the crusher pair,
 * patrols, stuns and deaths. Each test steps the engine with Run and samples health, colors,
 * positions and velocities between steps. Crusher builds a working crusher from three prefabs
 * joined by a Dummy. Grub places a grub with a chosen patrol speed, where 0 keeps it still unless
 * pushed. Loops that wait for an event cap their step count, so an event that never happens ends
 * in a failed assertion instead of a hang.
 */
using System.Collections.Generic;
using System.Linq;
using Assets;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A floor of walls at y 0 from x -8 to 8.</summary>
    public class HurtTests : Scene
    {
        public HurtTests()
        {
            Row(Level.wall, -8, 8, 0);
        }

        /// <summary>A crusher pair at x whose housings sit at y 0 and top.</summary>
        static Rigidbody2D[] Crusher(float x, float top)
        {
            // The Dummy links the parent, placed midway at top / 2, with both halves. The array
            // returns the bottom body first and the top body second, which the crusher cycle test
            // reads as halves[0] and halves[1].
            Dummy dummy = new GameObject("Dummy").AddComponent<Dummy>();
            dummy.obj = Put(Level.crushParent, x, top / 2);
            dummy.bottom = Put(Level.bottomCrusher, x, 0);
            dummy.top = Put(Level.topCrusher, x, top);
            return new[] { dummy.bottom.GetComponentInChildren<Rigidbody2D>(), dummy.top.GetComponentInChildren<Rigidbody2D>() };
        }

        /// <summary>
        /// Returns the AIMain because hits, health and death are read from it. The speed override
        /// lives on AIBasicMove.
        /// </summary>
        static AIMain Grub(float x, float y, float speed = 0)
        {
            GameObject grub = Put(Level.grub, x, y);
            grub.GetComponent<AIBasicMove>().speed = speed;
            return grub.GetComponent<AIMain>();
        }

        [Fact]
        public void SpikesHurtKnockUpAndAwayStunAndGiveInvincibilityUntilHealthRunsOut()
        {
            Put(Level.spikes, 2, 1);
            // The hero drops at x 2.3, right of the spikes at x 2, and the knockback of (3, 6)
            // sends it up and to the right.
            GameObject hero = Put(Level.player, 2.3f, 4);
            Controller controller = hero.GetComponent<Controller>();
            SpriteRenderer art = hero.GetComponent<SpriteRenderer>();
            Run("1");
            int frames = 0;
            for (; controller.currentHealth == 3 && frames < 100; frames++)
            {
                Run("1");
            }
            Assert.NotEqual(3, controller.currentHealth);
            Assert.Equal(new Vector2(3, 6), hero.GetComponent<Rigidbody2D>().velocity);
            // Holding left for a step still leaves the hero moving right, so input does not cancel
            // the knockback.
            Run("1 Horizontal=-1");
            Assert.True(hero.GetComponent<Rigidbody2D>().velocity.x > 0);
            // The yellow, half-transparent color marks the stun together with invincibility. After
            // 30 more steps only the transparency remains and health reads 2. Twenty steps later
            // the sprite is white again.
            Assert.Equal(new Color(1, 1, 0, 0.5f), art.color);
            Run("30 Horizontal=-1");
            Assert.Equal(new Color(1, 1, 1, 0.5f), art.color);
            Assert.Equal(2, controller.currentHealth);
            Run("20");
            Assert.Equal(Color.white, art.color);

            // Dropping the hero back onto the spikes twice more ends its health, and it is
            // destroyed.
            hero.transform.position = new Vector3(2, 4, 0);
            Run("50");
            hero.transform.position = new Vector3(2, 4, 0);
            Run("50");
            Assert.True(hero == null);
            // Single requires exactly one live ParticleSystem, the burst left after the player is
            // gone; none or several fails.
            ParticleSystem burst = Engine.Live().Select(o => o.GetComponent<ParticleSystem>()).Single(p => p != null);
            Assert.True(burst.isPlaying);
        }

        [Fact]
        public void AnEnemyHurtsOnTouchUnlessStunnedOrDead()
        {
            GameObject hero = Put(Level.player, 0, 0.9f);
            Controller controller = hero.GetComponent<Controller>();
            AIMain dead = Grub(-1.2f, 0.9f);
            dead.startingHealth = 1;
            AIMain grub = Grub(1.2f, 0.9f);
            Run("1");
            // The hit of 1 kills the grub whose startingHealth is 1, while the other is only
            // stunned. The hero then walks into each and must keep all 3 health.
            dead.Hit(1, true, "None");
            grub.GetComponent<AIBasicMove>().Hit();
            Run("8 Horizontal=1");
            Run("16 Horizontal=-1");
            Assert.Equal(3, controller.currentHealth);
            // The 60 idle steps let the right grub's stun run out, so walking into it now costs a
            // point and pushes the hero left.
            Run("60");
            Run("20 Horizontal=1");
            Assert.Equal(2, controller.currentHealth);
            Assert.True(hero.GetComponent<Rigidbody2D>().velocity.x < 0);
        }

        [Fact]
        public void ACrusherClosingOnThePlayerAgainstTheOtherHalfDestroysIt()
        {
            Crusher(0, 4);
            GameObject hero = Put(Level.player, 0, 0.9f);
            Run("300");
            Assert.True(hero == null);
        }

        [Fact]
        public void CrushersCloseStopWaitOpenAndRepeat()
        {
            Rigidbody2D[] halves = Crusher(0, 6);
            List<float> heights = new List<float>(), speeds = new List<float>();
            for (int i = 0; i < 400; i++)
            {
                Run("1");
                heights.Add(halves[0].transform.position.y);
                speeds.Add(halves[0].velocity.y);
                // Each step the top half must sit at 6 minus the bottom's height, to one decimal
                // place, so the halves mirror each other about y 3.
                Assert.Equal(6 - heights[i], halves[1].transform.position.y, 1);
            }
            Assert.Equal(2.5f, heights.Max(), 3);
            Assert.Equal(0, heights.Min(), 1);
            Assert.InRange(speeds.Max(), 4, 5);
            Assert.Equal(-2, speeds.Min());
            // IndexOf finds the first step at the 2.5 peak. TakeWhile counts the 25 to 27 steps
            // the bottom half holds there. Some rising speed more than 100 steps later shows that
            // the cycle repeats.
            int top = heights.IndexOf(2.5f);
            Assert.InRange(heights.Skip(top).TakeWhile(h => h == 2.5f).Count(), 25, 27);
            Assert.Contains(speeds.Skip(top + 100), s => s > 0);
        }

        [Fact]
        public void GrubsPatrolBetweenAWallAndALedgeWaitingBeforeEachTurn()
        {
            // The platform of walls from x -2 to 1 ends in a ledge on the left. The wall at (2, 2)
            // stands at the grub's height past the platform's right end.
            Row(Level.wall, -2, 1, 1);
            Put(Level.wall, 2, 2);
            AIMain grub = Grub(0, 1.9f, 1.5f);
            Rigidbody2D body = grub.GetComponent<Rigidbody2D>();
            List<float> stops = new List<float>();
            for (int i = 0; i < 500; i++)
            {
                Run("1");
                Assert.Contains(System.Math.Abs(body.velocity.x), new[] { 0, 1.5f });
                // A still step counts as a new stop only when it lies more than 0.5 from the last
                // stop recorded, so each wait adds one entry. Four or more entries means at least
                // two turns at each end.
                if (body.velocity.x == 0 && (stops.Count == 0 || System.Math.Abs(stops[^1] - grub.transform.position.x) > 0.5f))
                {
                    stops.Add(grub.transform.position.x);
                }
            }
            // The right turns fall between 0.65 and 0.75, short of the wall at x 2. The left turns
            // fall between -1.75 and -1.65, near the platform's end at x -2.
            Assert.InRange(stops.Max(), 0.65f, 0.75f);
            Assert.InRange(stops.Min(), -1.75f, -1.65f);
            Assert.True(stops.Count >= 4);
        }

        [Fact]
        public void AStunnedGrubStandsStillCracksOneWebBlockAStunAndBreaksCrackedBlocks()
        {
            DirtBlockScript[] floor = { Put(Level.normalBlock, -1, 1).GetComponent<DirtBlockScript>(), Put(Level.normalBlock, 0, 1).GetComponent<DirtBlockScript>(),
                Put(Level.normalBlock, 1, 1).GetComponent<DirtBlockScript>() };
            DirtBlockScript cracked = Put(Level.crackedNormalBlock, 5, 1).GetComponent<DirtBlockScript>();
            AIMain grub = Grub(0, 1.9f, 1.5f);
            Grub(5, 1.9f);
            Run("2");
            for (int stun = 1; stun <= 2; stun++)
            {
                grub.GetComponent<AIBasicMove>().Hit();
                float x = grub.transform.position.x;
                Run("45");
                Assert.Equal(x, grub.transform.position.x);
                Run("15");
                // Counting a destroyed block as 2 lost, the three blocks under the grub must have
                // lost exactly one point after the first stun and two after the second.
                Assert.Equal(stun, floor.Sum(b => 2 - (b == null ? 0 : b.health)));
            }
            // The second grub is never hit, yet the cracked block it stands on at x 5 is gone by
            // the end.
            Assert.True(cracked == null);
        }

        [Fact]
        public void HitsStunThenKillAndADeadGrubGoesAtATouchAfterItsDeadTime()
        {
            AIMain grub = Grub(0, 0.9f, 1.5f);
            Run("2");
            grub.Hit(1, false, "Up");
            // The assertion expects a hit from the Up direction to set (-1, 6).
            Assert.Equal(new Vector2(-1, 6), grub.GetComponent<Rigidbody2D>().velocity);
            Run("2");
            Assert.Equal(grub.stunColor, grub.GetComponent<SpriteRenderer>().color);
            Run("100");
            // The second hit of 1 kills the grub. From then on it shows deadColor and lies still
            // for 100 steps.
            grub.Hit(1, true, "None");
            Run("1");
            Assert.True(grub.dead);
            Assert.Equal(grub.deadColor, grub.GetComponent<SpriteRenderer>().color);
            float x = grub.transform.position.x;
            Run("100");
            Assert.Equal(x, grub.transform.position.x);
            // A fresh grub 0.8 to the right touches the dead one, which is gone within two steps
            // now that 100 steps have passed.
            Grub(x + 0.8f, 0.9f);
            Run("2");
            Assert.True(grub == null);

            AIMain tough = Grub(4, 0.9f);
            Run("1");
            // A hit of 3 removes a fresh grub within a single step, with no dead pause like the
            // first grub's.
            tough.Hit(3, true, "Side");
            Run("1");
            Assert.True(tough == null);
        }

        [Fact]
        public void AStunnedGrubBumpingAHealthyOneHurtsIt()
        {
            AIMain stunned = Grub(0, 0.9f);
            AIMain healthy = Grub(2, 0.9f);
            Run("2");
            stunned.Hit(1, true, "Side");
            Run("20");
            Assert.True(healthy.GetComponent<AIBasicMove>().stunned);
            // One hit of 1 now kills the bumped grub, where a fresh grub survived its first hit of
            // 1, so the bump cost it health as well as stunning it.
            healthy.Hit(1, true, "None");
            Assert.True(healthy.dead);
        }

        [Fact]
        public void SpikesHurtAFallingGrubOncePerCooldown()
        {
            Put(Level.spikes, 0, 1);
            AIMain grub = Grub(0, 2.6f);
            for (int i = 0; i < 60 && !grub.GetComponent<AIBasicMove>().stunned; i++)
            {
                Run("1");
            }
            // Dropping the grub back within the cooldown leaves it alive. After 50 more steps the
            // next drop onto the spikes kills it.
            grub.transform.position = new Vector3(0, 2.6f, 0);
            Run("20");
            Assert.False(grub.dead);
            Run("50");
            grub.transform.position = new Vector3(0, 2.6f, 0);
            Run("40");
            Assert.True(grub.dead);
        }

        [Fact]
        public void AGrubBetweenTheClosingHalvesIsDestroyedAndItsBurstPlaysForThreeSeconds()
        {
            Crusher(0, 4);
            AIMain grub = Grub(0, 0.9f);
            ParticleSystem burst = grub.transform.GetComponentInChildren<ParticleSystem>();
            int frames = 0;
            for (; grub != null && frames < 400; frames++)
            {
                Run("1");
            }
            Assert.True(grub == null);
            // The burst is unparented and still playing after the grub is destroyed. It survives
            // 148 more steps and is removed on the next one.
            Assert.Null(burst.transform.parent);
            Assert.True(burst.isPlaying);
            Run("148");
            Assert.False(burst == null);
            Run("1");
            Assert.True(burst == null);
        }
    }
}
