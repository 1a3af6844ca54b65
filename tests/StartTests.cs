/*
 * Tests the whole game once the level is loaded: the console loop in Program.Main, the chunk map,
 * the room generator with its trap roll, and the debug keys. The first test scripts Main through a
 * redirected console. The others load the Level scene that Scene registers, or place a room
 * prefab, then inspect what Engine.Live holds after one step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests : Scene
    {
        [Fact]
        public void StartStandsOnTheEntryWalksRightAndJumps()
        {
            // The console is redirected before Main runs, so Main reads the three scripted lines
            // and its output is captured. The assertions expect the first captured line to show
            // the hero walking on the ground and the third to show it airborne.
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader("30 Horizontal=1\n1 Jump\n10 Jump\n"));
            Console.SetOut(output);
            Program.Main(new string[0]);
            string[] lines = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);

            Assert.Contains("player (2.90, 1.90) velocity (5.00, 0.00) grounded True health 3", lines[0]);
            Assert.Contains("grounded False", lines[2]);
            Assert.True(GameObject.Find("Player").transform.position.y > 3);
        }

        [Fact]
        public void MapCoversEveryCellOnceWithWallsAroundAndTheEntryAtTheTopMiddle()
        {
            Engine.Load("Level");
            Run("1");
            Dictionary<(int, int), string> cells = new Dictionary<(int, int), string>();
            // Only direct children of Map count as chunks.
            List<Transform> chunks = Engine.Live().Where(o => o.transform.parent == GameObject.Find("Map").transform).Select(o => o.transform).ToList();
            foreach (Transform chunk in chunks)
            {
                int size = chunk.gameObject.CompareTag("10x10") ? 2 : 1;
                // Chunk positions map to a 6 by 6 grid of 5-unit cells, with row 0 at the top. A
                // 5x5 chunk at (-12.5, -1) maps to cell (0, 0). A 10x10 chunk at (-10, -3.5) gives
                // round(0 / 5) = 0 for both x and y, and then claims four cells.
                int x0 = (int)Math.Round((chunk.position.x + 12.5f - 2.5f * (size - 1)) / 5);
                int y0 = (int)Math.Round((-1 - chunk.position.y - 2.5f * (size - 1)) / 5);
                for (int i = 0; i < size * size; i++)
                {
                    // Add throws on a duplicate key, so two chunks claiming one cell fail the
                    // test. With 36 cells, the grid is covered exactly once.
                    cells.Add((x0 + i % size, y0 + i / size), chunk.name);
                }
            }

            Assert.Equal(36, cells.Count);
            // Every border cell is a SolidWall, except the entry cells (2, 0) and (3, 0) in the
            // top row, which are SolidNormalBlock.
            Assert.All(cells.Keys.Where(c => c.Item1 == 0 || c.Item1 == 5 || c.Item2 == 0 || c.Item2 == 5),
                cell => Assert.Equal(cell == (2, 0) || cell == (3, 0) ? "SolidNormalBlock" : "SolidWall", cells[cell]));
            Assert.Contains("Room10x10", cells.Values);
            Assert.Contains("Room5x5", cells.Values);
            Assert.Contains(chunks, c => c.localScale.x == -1);
            Assert.Contains(chunks, c => c.localScale.x == 1);
        }

        [Theory]
        [InlineData(100)]
        [InlineData(0)]
        public void RoomTurnsEveryMarkerIntoOneBlockAndRollsItsTraps(float trapChance)
        {
            // The chance is set on the prefab before Put, so the placed copy uses it. 100 and 0
            // cover both outcomes of the roll.
            Level.bigRoom.GetComponent<TrapGen>().roomTrapChance = trapChance;
            List<Vector3> spots = Level.bigRoom.transform.GetComponentsInChildren<CanTrap>().Select(m => m.transform.position).ToList();
            GameObject room = Put(Level.bigRoom, 0, 0);
            Run("1");

            List<GameObject> blocks = Engine.Live().Where(o => o.layer == Level.ground).ToList();
            Assert.Empty(room.transform.GetComponentsInChildren<CanTrap>());
            // Each marker read from the prefab, placed at 0, 0, must end up with exactly one
            // ground block at its position. No markers may remain and no extra blocks may appear.
            Assert.All(spots, spot => Assert.Single(blocks, b => b.transform.position == spot));
            Assert.Equal(spots.Count, blocks.Count);
            Assert.Contains(blocks, b => b.CompareTag("Wall"));
            Assert.Contains(blocks, b => b.TryGetComponent(out DirtBlockScript d) && d.cracked);
            GameObject[] grubs = Engine.Live().Where(o => o.CompareTag("Enemy")).ToArray();
            Assert.NotEmpty(grubs);
            // Every grub must stand on a NormalBlock: within 0.1 of its x and between 0 and 1.2
            // above it.
            Assert.All(grubs, g => Assert.Contains(blocks, b => b.name == "NormalBlock" && Math.Abs(b.transform.position.x - g.transform.position.x) < 0.1f
                && g.transform.position.y - b.transform.position.y is > 0 and < 1.2f));
            CrushParent[] crushers = room.transform.GetComponentsInChildren<CrushParent>();
            // With chance 100 both trap blocks and crushers appear, and with 0 neither does.
            Assert.Equal(trapChance > 0, blocks.Any(b => b.CompareTag("Trap")));
            Assert.Equal(trapChance > 0, crushers.Length > 0);
            // Each crusher's direct children must be tagged TopCrusher and then BottomCrusher, in
            // that order.
            Assert.All(crushers, c => Assert.Equal(new[] { "TopCrusher", "BottomCrusher" },
                c.GetComponentsInChildren<Transform>().Where(t => t.parent == c.transform).Select(t => t.tag)));
        }

        [Fact]
        public void DebugControlsHideTheCursorReloadOnSubmitAndQuitOnCancel()
        {
            bool quit = false;
            Application.quitting += () => quit = true;
            Engine.Load("Level");
            Run("1");
            GameObject first = GameObject.Find("Player");

            Assert.False(Cursor.visible);
            Assert.Equal(60, Application.targetFrameRate);
            Run("1 Submit");
            // Submit destroys the first Player at once, and a new Player is found one step later.
            Assert.True(first == null);
            Run("1");
            Assert.NotNull(GameObject.Find("Player"));
            Run("1 Cancel");
            Assert.True(quit);
        }
    }
}
