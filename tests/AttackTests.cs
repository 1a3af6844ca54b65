/*
 * Tests the player's club by placing blocks, walls and grubs, holding scripted inputs with Run,
 * and then reading block health and color, body velocities and the swing name that ClubAnimScript
 * reports. The constructor lays two floor rows that leave x 0 open. Stand fills that gap with the
 * block under test and sets hero and club. Every test therefore calls Stand before anything else
 * reads those fields or Swing.
 */
using Assets;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>The player facing right on a floor of normal dirt at y 0, over a block of the test's own.</summary>
    public class AttackTests : Scene
    {
        GameObject hero;
        Animator club;

        public AttackTests()
        {
            // The rows stop at -1 and start at 1, so x 0 stays empty until Stand puts the test's
            // own block there.
            Row(Level.normalBlock, -6, -1, 0);
            Row(Level.normalBlock, 1, 6, 0);
        }

        /// <summary>
        /// Puts the given block at the origin and the player 0.9 above it, then runs one empty step
        /// before returning the block's DirtBlockScript. Later timings, such as the cracked block's
        /// break, count from after that step.
        /// </summary>
        DirtBlockScript Stand(GameObject block)
        {
            GameObject underfoot = Put(block, 0, 0);
            hero = Put(Level.player, 0, 0.9f);
            club = hero.GetComponentInChildren<Animator>();
            Run("1");
            return underfoot.GetComponent<DirtBlockScript>();
        }

        /// <summary>
        /// Read anew on each use, so every assertion sees the club's attack at that moment; the dig
        /// test expects it to stay null.
        /// </summary>
        string Swing => hero.GetComponentInChildren<ClubAnimScript>().attack;

        [Fact]
        public void DigsTheBlockItFacesOnePointAPressWithNoSwing()
        {
            Stand(Level.normalBlock);
            // The block at (1, 1) sits beside the hero at its own height, right in front of it
            // while it faces right.
            DirtBlockScript block = Put(Level.normalBlock, 1, 1).GetComponent<DirtBlockScript>();
            Run("5 Horizontal=1");
            // One Fire3 step while pressing into the block digs it, and the empty step after lets
            // the dig show. Two such presses take a normal block from health 1 to destroyed, and
            // no swing name appears, so digging takes the place of a swing.
            Run("1 Horizontal=1 Fire3");
            Run("1 Horizontal=1");
            Assert.Equal(1, block.health);
            Assert.Equal(block.weakColor, block.GetComponent<SpriteRenderer>().color);
            Assert.Null(Swing);
            Run("1 Horizontal=1 Fire3");
            Run("1 Horizontal=1");
            Assert.True(block == null);
        }

        [Fact]
        public void DigsDownWhileStandingAndUpWhileClingingToACeilingButNotAWall()
        {
            // A hard block keeps normalColor at health 2 after one downward dig, while the normal
            // block above shows weakColor at health 1.
            DirtBlockScript below = Stand(Level.hardBlock);
            Run("1 Vertical=-1");
            Run("1 Vertical=-1 Fire3");
            Assert.Equal(2, below.health);
            Assert.Equal(below.normalColor, below.GetComponent<SpriteRenderer>().color);

            // A dig aimed at the wall on the left removes nothing: the wall is still there 20
            // steps later and no swing plays either.
            GameObject wall = Put(Level.wall, -1, 1);
            Run("2 Horizontal=-1");
            Run("1 Horizontal=-1 Fire3");
            Run("20 Horizontal=-1");
            Assert.False(wall == null);
            Assert.Null(Swing);

            DirtBlockScript above = Put(Level.normalBlock, 0, 3).GetComponent<DirtBlockScript>();
            // Jumping while holding up against the block at y 3 is how MoveTests clings to a
            // ceiling; a Fire3 press then digs upward.
            Run("1 Jump");
            Run("20 Jump Vertical=1");
            Run("1 Vertical=1 Fire3");
            Assert.Equal(1, above.health);
        }

        [Fact]
        public void ACrackedBlockUnderfootBreaksAfterItsBreakTime()
        {
            DirtBlockScript cracked = Stand(Level.crackedNormalBlock);
            // Breaking is set as soon as Stand returns. The block survives the next 23 steps and
            // is gone within 4 more, so the break lands 24 to 27 steps after Stand.
            Assert.True(cracked.breaking);
            Run("23");
            Assert.False(cracked == null);
            Run("4");
            Assert.True(cracked == null);
        }

        [Fact]
        public void SwingsHitAGrubForWeakDamageWithTheKnockbackOfTheSwing()
        {
            Stand(Level.normalBlock);
            // At 1.2 in front the grub is not adjacent the way the dug block was, so Fire3 swings
            // rather than digs. The side swing leaves it moving at (4, 3) and stunned.
            GameObject grub = Put(Level.grub, 1.2f, 0.9f);
            Run("1 Fire3");
            Run("1");
            Assert.Equal("Side", Swing);
            Assert.Equal(new Vector2(4, 3), grub.GetComponent<Rigidbody2D>().velocity);
            Assert.True(grub.GetComponent<AIBasicMove>().stunned);
        }

        [Fact]
        public void SwingsUpAndDownAndADownHitInTheAirBounces()
        {
            Stand(Level.normalBlock);
            Run("1 Vertical=1");
            Run("1 Vertical=1 Fire3");
            Run("1");
            Assert.Equal("Up", Swing);
            Run("20");
            GameObject grub = Put(Level.grub, 0, 0.9f);
            // Lifting the hero to y 2.5 over the grub makes the down swing an air hit. The
            // assertion expects an upward speed above 6 afterwards.
            hero.transform.position = new Vector3(0, 2.5f, 0);
            Run("1 Vertical=-1");
            Run("1 Vertical=-1 Fire3");
            Run("2");
            Assert.Equal("Down", Swing);
            Assert.True(hero.GetComponent<Rigidbody2D>().velocity.y > 6);
        }

        [Fact]
        public void NoNewSwingWithinTheCooldownOrWhileAChargeAttackPlays()
        {
            Stand(Level.normalBlock);
            Run("1 Fire3");
            // The second press comes four steps after the first, inside the cooldown, so Swing
            // still reads Side rather than Up.
            Run("3 Vertical=1");
            Run("1 Vertical=1 Fire3");
            Run("2 Vertical=1");
            Assert.Equal("Side", Swing);
            Run("20 Vertical=1");
            Run("1 Vertical=1 Fire3");
            Run("2 Vertical=1");
            Assert.Equal("Up", Swing);

            Run("20");
            // Holding Fire3 for 15 steps and then releasing gives the Weak charge attack. The
            // press one step later is ignored and Swing stays Weak.
            Run("15 Fire3");
            Run("1");
            Run("1 Fire3");
            Run("2");
            Assert.Equal("Weak", Swing);
        }

        [Fact]
        public void ChargingSlowsTurnsTheClubRedAndReleasesAWeakOrStrongAttack()
        {
            Stand(Level.normalBlock);
            SpriteRenderer clubArt = club.GetComponent<SpriteRenderer>();
            Run("20 Fire3");
            Assert.True(club.GetBool("Charge"));
            Run("5 Fire3 Horizontal=1");
            // Walking while charging gives 2.5, half the walking speed of 5 that MoveTests
            // asserts.
            Assert.Equal(2.5f, hero.GetComponent<Rigidbody2D>().velocity.x);
            Run("5");
            Assert.Equal("Weak", Swing);
            Assert.False(club.GetBool("Charge"));

            Run("20");
            int frames = 0;
            // Counts held steps until the club sprite first leaves white. The cap of 60 makes a
            // missing change fail the 41 to 43 range rather than loop forever.
            for (; clubArt.color == Color.white && frames < 60; frames++)
            {
                Run("1 Fire3");
            }
            Assert.InRange(frames, 41, 43);
            // The club turns red with green near 0, is halfway back 7 steps later and white again
            // after 8 more, all while Fire3 stays held.
            Assert.True(clubArt.color.g < 0.1f);
            Run("7 Fire3");
            Assert.InRange(clubArt.color.g, 0.4f, 0.6f);
            Run("8 Fire3");
            Assert.Equal(Color.white, clubArt.color);
            Run("1 Fire3 Vertical=1");
            Run("10 Vertical=1");
            Assert.Equal("StrongUp", Swing);
        }

        [Fact]
        public void AStrongChargeDealsStrongDamageAndAQuickReleaseCancels()
        {
            Stand(Level.normalBlock);
            Run("5 Fire3");
            Run("5");
            Assert.Equal("Side", Swing);

            // A 5-step hold released above gives only a Side swing. Here the total hold is 50
            // steps, and the grub, held in place by speed 0, dies from the Strong release, where a
            // side swing only stunned it.
            Run("20 Fire3");
            GameObject grub = Put(Level.grub, 1.2f, 0.9f);
            grub.GetComponent<AIBasicMove>().speed = 0;
            Run("30 Fire3");
            Run("2");
            Assert.Equal("Strong", Swing);
            Assert.True(grub.GetComponent<AIMain>().dead);
        }
    }
}
