/*
 * Tests the player's movement in a walled room: walking, running, slowing, the fall cap, jumps and
 * the cut when Jump is released, coyote time, wall slides, wall jumps, clinging, and the camera.
 * The constructor builds the room, puts the hero at the origin and runs two steps, so each test
 * starts with the hero settled on the floor. Many expected speeds add fall, because a velocity
 * read after a step already carries that step's gravity.
 */
using Assets;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>A floor of walls at y 0 from x -10 to 10, wall columns at x -11 and 3 and a ceiling at y 3 over x -8 to -4.</summary>
    public class MoveTests : Scene
    {
        readonly GameObject hero;
        readonly Controller controller;
        readonly Rigidbody2D body;
        const float fall = Physics2D.gravity * Time.deltaTime;

        public MoveTests()
        {
            Row(Level.wall, -10, 10, 0);
            for (int y = 1; y <= 8; y++)
            {
                Put(Level.wall, 3, y);
                Put(Level.wall, -11, y);
            }
            Row(Level.wall, -8, -4, 3);
            hero = Put(Level.player, 0, 0.9f);
            controller = hero.GetComponent<Controller>();
            body = hero.GetComponent<Rigidbody2D>();
            Run("2");
        }

        float Y => hero.transform.position.y;

        /// <summary>Jumps from the floor into the wall column on the right, or on the left, and slides down it.</summary>
        void SlideOnTheWall(int side = 1)
        {
            // One Jump step starts the jump, then 50 steps hold Jump toward the column. For side 1
            // this ends at x 2.1, sliding at -2 + fall.
            Run("1 Jump");
            Run("50 Jump Horizontal=" + side);
        }

        [Fact]
        public void WalksRunsFacesItsWaySlowsDownWhenReleasedAndFallsNoFasterThanFallSpeed()
        {
            Run("10 Horizontal=-1");
            Assert.Equal(-5, body.velocity.x);
            Assert.Equal(-1, hero.transform.localScale.x);
            Assert.False(controller.facingRight);
            Run("10 Horizontal=-1 Fire1");
            Assert.Equal(-8, body.velocity.x);
            Run("3");
            // The three released steps leave -8 / 1.5 / 1.5, about -3.556, so the run speed is
            // expected to be divided by 1.5 twice.
            Assert.Equal(-8 / 1.5f / 1.5f, body.velocity.x, 3);
            Run("20");
            Assert.Equal(0, body.velocity.x);
            Run("10 Horizontal=1");
            Assert.True(controller.facingRight);
            Assert.Equal(1, hero.transform.localScale.x);

            // At x -20 nothing lies below the hero, so 100 steps of falling reach the cap. The
            // expectation is the cap of -12 plus one more step of gravity.
            hero.transform.position = new Vector3(-20, 50, 0);
            Run("100");
            Assert.Equal(-12 + fall, body.velocity.y, 3);
        }

        [Fact]
        public void JumpsAndReleasingWhileRisingCutsTheRiseToAThirdOncePerJump()
        {
            Run("1 Jump");
            Run("1 Jump");
            Assert.Equal(7 + fall, body.velocity.y, 3);
            Run("5 Jump");
            float rising = body.velocity.y;
            Run("1");
            // Releasing Jump while rising divides the speed after that step's gravity by 3. For
            // example, rising = 4 gives (4 + fall) / 3.
            Assert.Equal((rising + fall) / 3, body.velocity.y, 3);
            Run("1 Jump");
            Run("1");
            // Pressing and releasing Jump again changes nothing but two steps of gravity, so the
            // cut happens once per jump.
            Assert.Equal((rising + fall) / 3 + 2 * fall, body.velocity.y, 3);
        }

        [Fact]
        public void CoyoteTimeAllowsAJumpJustAfterLeavingTheGroundOnly()
        {
            // The floor ends at x 10, so four steps to the right carry the hero off the edge from
            // x 10.8.
            hero.transform.position = new Vector3(10.8f, 0.9f, 0);
            Run("4 Horizontal=1");
            Assert.False(controller.grounded);
            Run("2 Jump");
            Assert.True(body.velocity.y > 6);
            hero.transform.position = new Vector3(-20, 5, 0);
            Run("30");
            // After 30 steps of falling, far past the coyote window, Jump leaves the speed
            // downward.
            Run("2 Jump");
            Assert.True(body.velocity.y < 0);
        }

        [Fact]
        public void SlidesDownAWallAndJumpsAwayFromIt()
        {
            SlideOnTheWall();
            Assert.Equal(2.1f, hero.transform.position.x, 3);
            Assert.Equal(-2 + fall, body.velocity.y, 3);
            Run("1 Horizontal=1");
            Run("2 Horizontal=1 Jump");
            Assert.True(body.velocity.x < -5);
            Assert.True(body.velocity.y > 6);

            hero.transform.position = new Vector3(-9, 0.9f, 0);
            Run("80");
            SlideOnTheWall(-1);
            // Three steps after the hero lets go of the wall, a jump still pushes it away. Ten
            // steps after, below, the jump no longer does.
            Run("3");
            Run("2 Jump");
            Assert.True(body.velocity.x > 3);
            Assert.True(body.velocity.y > 6);
            SlideOnTheWall(-1);
            Run("10");
            Run("2 Jump");
            Assert.True(body.velocity.y < 0);
        }

        [Fact]
        public void ClingsToAWallUntilAJumpOrDown()
        {
            SlideOnTheWall();
            // Fire3 while pressing into the wall holds the hero in place with gravity off. A jump
            // then lifts it more than 0.5, and pressing down restores gravityScale 1 and the fall.
            Run("20 Horizontal=1 Fire3");
            Assert.Equal(0, body.velocity.y);
            Assert.Equal(0, body.gravityScale);
            float y = Y;
            Run("6 Horizontal=1 Jump");
            Assert.True(Y > y + 0.5f);

            SlideOnTheWall();
            Run("20 Horizontal=1 Fire3");
            Run("2 Horizontal=1 Vertical=-1");
            Assert.Equal(1, body.gravityScale);
            Assert.True(body.velocity.y < 0);
        }

        [Fact]
        public void ClingsToACeilingWhileUpIsHeld()
        {
            hero.transform.position = new Vector3(-6, 0.9f, 0);
            Run("1 Jump");
            Run("30 Jump Vertical=1");
            Run("20 Vertical=1");
            // 2.1 is 0.9 below the ceiling row at y 3, the same offset at which the hero stands
            // 0.9 above the floor row.
            Assert.Equal(2.1f, Y, 3);
            Run("5");
            Assert.True(body.velocity.y < 0);
        }

        [Fact]
        public void CameraFollowsWithinItsBoundsLooksDownAndStopsForTheOverview()
        {
            CameraFollow cam = Level.Camera();
            Run("60");
            Assert.Equal(0, cam.transform.position.x, 1);
            Assert.Equal(0, cam.transform.position.y, 1);
            Run("100 Horizontal=-1");
            Run("60");
            // After a long walk left the camera stops at x -10, the edge of its bounds on that
            // side.
            Assert.Equal(-10, cam.transform.position.x, 1);
            Run("20 Vertical=-1");
            // Twenty steps of holding down are not enough to look down, but 80 are. The camera
            // then sits 3 below the hero's height of 0.9.
            Assert.False(controller.lookingDown);
            Run("60 Vertical=-1");
            Assert.True(controller.lookingDown);
            Assert.Equal(0.9f - 3, cam.transform.position.y, 1);
            cam.dontFollow = true;
            Run("10 Horizontal=1");
            // With dontFollow set, the camera stays at overView even while the hero walks.
            Assert.Equal(cam.overView, cam.transform.position);
        }
    }
}
