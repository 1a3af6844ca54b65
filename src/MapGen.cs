/*
 * Builds a square grid of room chunks. Prefabs are drawn at random from a little (5x5) pool and a
 * big (10x10) pool. A placed chunk is removed from its pool, and an empty pool is refilled from
 * the prefab arrays. The outer ring is solid wall, two top-row cells near the middle become solid
 * dirt, and other cells get mostly little chunks with a 2 in 10 chance of a big one. Each cell is
 * box-cast first so an area already covered by a big chunk is not overdrawn, and placed chunks may
 * be mirrored horizontally.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
    public class MapGen : MonoBehaviour
    {
        public GameObject[] littleChunks, bigChunks;
        public int mapSizeInChunks;
        public GameObject tile;
        public Transform map;
        public GameObject solidDirtChunk;
        public GameObject solidWallChunk;

        GameObject chunkToSpawn;
        Vector2 startPos;
        /// <summary>
        /// World width of one tile: the tile prefab's collider width times its x scale.
        /// </summary>
        float tileSize;

        /// <summary>
        /// Tiles per chunk side; a big chunk spans 2 by 2 cells.
        /// </summary>
        int chunkSize = 5;

        public LayerMask blockLayer;

        List<GameObject> littleChunkPool = new List<GameObject>();
        List<GameObject> bigChunkPool = new List<GameObject>();
        /// <summary>
        /// Set by GetChunk: 0 for 5x5 chunks, half a cell for 10x10 chunks. This shifts a big chunk
        /// right and down so it centers on the 2 by 2 block of cells that starts at the current
        /// cell.
        /// </summary>
        float sizeMod;
        // Use this for initialization
        void Start()
        {
            tileSize = tile.GetComponentInChildren<BoxCollider2D>().size.x * tile.transform.localScale.x;
            PopulateList("Little");
            PopulateList("Big");
            SpawnMap();
        }

        void PopulateList(string size)
        {
            if (size == "Little")
            {
                for (int i = 0; i < littleChunks.Length; i++)
                {
                    littleChunkPool.Add(littleChunks[i]);
                }
            }

            if (size == "Big")
            {
                for (int i = 0; i < bigChunks.Length; i++)
                {
                    bigChunkPool.Add(bigChunks[i]);
                }
            }
        }

        void SpawnMap()
        {
            for (int y = 0; y < mapSizeInChunks; y++)
            {
                for (int x = 0; x < mapSizeInChunks; x++)
                {
                    chunkToSpawn = null;
                    bool overLap = false;
                    if(littleChunkPool.Count == 0)
                    {
                        PopulateList("Little");
                    }
                    if(bigChunkPool.Count == 0)
                    {
                        PopulateList("Big");
                    }
                    // In the second-to-last row and column a little chunk is picked up front.
                    // chunkToSpawn is then non-null, so the random big pick below is skipped and
                    // no big chunk reaches into the wall ring.
                    if (y == mapSizeInChunks - 2 || x == mapSizeInChunks - 2)
                    {
                        GetChunk(littleChunkPool);
                    }
                    if (y == 0 || x == 0 || y == mapSizeInChunks - 1 || x == mapSizeInChunks - 1)
                    {
                        chunkToSpawn = solidWallChunk;
                    }
                    // For example, with mapSizeInChunks 8, top-row cells 3 and 4 get solid dirt
                    // instead of wall.
                    if ((x == (mapSizeInChunks / 2 - 1) && y == 0) || (x == mapSizeInChunks / 2 && y == 0))
                    {
                        chunkToSpawn = solidDirtChunk;
                    }
                    if (chunkToSpawn == null)
                    {
                        // The integer Random.Range returns 0 to 9, so only 8 and 9 choose a big
                        // chunk, a 20% chance.
                        if (Random.Range(0, 10) > 7)
                        {
                            GetChunk(bigChunkPool);
                        }
                        else
                        {
                            GetChunk(littleChunkPool);
                        }
                    }
                    // Centers the grid horizontally. For example, chunkSize 5, tileSize 1 and 5
                    // chunks give startPos.x = -(2.5 * 4) = -10, so columns sit at -10 to 10 while
                    // rows go down from y -1.
                    startPos = new Vector2(-(((chunkSize * tileSize) / 2) * (mapSizeInChunks - 1)), -1);
                    Vector2 pos = new Vector2(startPos.x + x * chunkSize * tileSize + sizeMod, startPos.y - y * chunkSize * tileSize - sizeMod);
                    // A hit means an earlier chunk already covers this spot. A little chunk is
                    // then tried with no offset, and if that spot is also covered, nothing spawns
                    // in this cell.
                    overLap = BigHitCheck(pos);
                    if (overLap)
                    {
                        GetChunk(littleChunkPool);
                        pos = new Vector2(startPos.x + x * chunkSize * tileSize + sizeMod, startPos.y - y * chunkSize * tileSize - sizeMod);
                        overLap = BigHitCheck(pos);
                    }
                    if (!overLap)
                    {
                        GameObject chunk = Instantiate(chunkToSpawn, pos, Quaternion.identity);
                        chunk.transform.SetParent(map);
                        // Removing by tag takes the placed prefab out of its pool, so it is not
                        // drawn again until that pool empties and is refilled.
                        if (chunk.CompareTag("5x5"))
                        {
                            littleChunkPool.Remove(chunkToSpawn);
                        }
                        if (chunk.CompareTag("10x10"))
                        {
                            bigChunkPool.Remove(chunkToSpawn);
                        }
                        // The integer Random.Range(0, 2) returns 0 or 1, so half the chunks get a
                        // negative x scale and appear mirrored.
                        if(Random.Range(0, 2) == 1)
                        {
                            chunk.transform.localScale = new Vector2(-1, 1);
                        }
                    }
                }
            }
        }

        bool BigHitCheck(Vector2 loc)
        {
            // A box cast with a zero direction just tests the 1 by 1 box at loc for existing
            // colliders; any hit counts as overlap.
            return Physics2D.BoxCast(loc, new Vector2(1, 1), 0f, Vector2.zero, blockLayer);
        }

        void GetChunk(List<GameObject> currentList)
        {
            // The integer Random.Range excludes the upper bound, so any index in the list can be
            // picked. SpawnMap refills an empty pool before picking from it.
            int randChunk = Random.Range(0, currentList.Count);
            chunkToSpawn = currentList[randChunk];
            if (chunkToSpawn.CompareTag("5x5"))
            {
                sizeMod = 0;
            }
            if (chunkToSpawn.CompareTag("10x10"))
            {
                sizeMod = (chunkSize * tileSize) / 2;
            }
        }
    }
}
