/*
 * Populates a room on Start by replacing its placeholder blocks. It collects descendant blocks
 * (skipping WebBlock-tagged ones) and counts through CanTrap how many can host each trap kind. It
 * scales those counts down, rolls random goals, and spawns that many crushers, spikes, walls,
 * grubs and block variants at random eligible spots, destroying each used placeholder.
 * Placeholders left over become normal blocks. Spikes and crushers appear only if the room roll
 * beats roomTrapChance. The calls in Start must run in order because each step reads state built
 * by the one before.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets
{
    public class TrapGen : MonoBehaviour
    {
        /// <summary>
        /// Decided once in RoomRoll against a 0 to 100 roll, so a roomTrapChance of 30 gives traps
        /// when the roll is under 30.
        /// </summary>
        bool roomHasTraps;
        int totalSpikes, totalCrushers, totalWalls, totalEnemies, totalSoftHardBlocks, totalCrackedBlocks;
        public List<GameObject> blockList;
        int wallGoal, enemyGoal, spikeGoal, crusherGoal, softBlockGoal, hardBlockGoal, crackedSoftBlockGoal, crackedNormalBlockGoal, crackedHardBlockGoal;
        public float roomTrapChance, monoTrapChance;
        public GameObject topCrusherObj, bottomCrusherObj, spikeObj, crusherParentObj, softBlock, normalBlock, hardBlock, crackedSoftBlock, crackedNormalBlock, crackedHardBlock, wallBlock, grub;

        void Start()
        {
            RoomRoll();
            CreateBlockList();
            CreateTrapBlockList();
            TrapRoll();
            SpawnTraps();
            ReplaceTrapBlocks();
        }

        void RoomRoll()
        {
            float rand;
            rand = Random.Range(0.0f, 100.0f);
            if (rand < roomTrapChance)
            {
                roomHasTraps = true;
            }
        }

        void CreateBlockList()
        {
            blockList = new List<GameObject>();
            Transform[] blocks = GetComponentsInChildren<Transform>();
            // Starts at 1 to skip the first entry, this object's own Transform, which
            // GetComponentsInChildren includes.
            for (int i = 1; i < blocks.Length; i++)
            {
                if (blocks[i].gameObject != null && blocks[i].gameObject.tag != "WebBlock")
                {
                    blockList.Add(blocks[i].gameObject);
                }
            }
        }

        void CreateTrapBlockList()
        {
            int totalBlocks = blockList.Count;
            foreach (GameObject obj in blockList)
            {
                CanTrap script = obj.GetComponent<CanTrap>();
                if (script.spikeTrap)
                {
                    totalSpikes += 1;
                }
                if (script.crusherTrap)
                {
                    totalCrushers += 1;
                }
                if (script.wall)
                {
                    totalWalls += 1;
                }
                if (script.enemy)
                {
                    totalEnemies += 1;
                }
            }
            // Integer scaling of the counts: spikes keep two thirds (9 becomes 6), crushers lose
            // half plus a fifth (10 becomes 10 - 5 - 2 = 3), and walls and enemies keep the larger
            // half (5 becomes 3).
            totalSpikes -= totalSpikes / 3;
            totalCrushers -= (totalCrushers / 2) + (totalCrushers / 5);
            totalWalls -= (totalWalls / 2);
            totalEnemies -= (totalEnemies / 2);
            // A quarter of all blocks, using integer division. For example, 40 blocks give 10,
            // which caps soft and hard goals at 5 and cracked goals at 3.
            int maxBlocks = (totalBlocks / 2) / 2;
            totalSoftHardBlocks = maxBlocks / 2;
            totalCrackedBlocks = maxBlocks / 3;
        }

        void TrapRoll()
        {
            if (roomHasTraps)
            {
                spikeGoal = Goals(totalSpikes);
                crusherGoal = Goals(totalCrushers);
            }
            else
            {
                spikeGoal = 0;
                crusherGoal = 0;
            }
            wallGoal = Goals(totalWalls);
            enemyGoal = Goals(totalEnemies);
            softBlockGoal = Goals(totalSoftHardBlocks);
            hardBlockGoal = Goals(totalSoftHardBlocks);
            crackedSoftBlockGoal = Goals(totalCrackedBlocks);
            crackedNormalBlockGoal = Goals(totalCrackedBlocks);
            crackedHardBlockGoal = Goals(totalCrackedBlocks);
        }

        int Goals(int max)
        {
            // Lerps from 1 to max at a random fraction and truncates, so max 6 with a roll of 0.5
            // gives 3. With max 1 the result is always 1. With max 0 the lerp runs from 1 down to
            // 0, giving 0 except when the roll is exactly 0.
            float rand = Random.Range(0.0f, 100.0f) / 100;
            return (int)Mathf.Lerp(1, max, rand);
        }

        void SpawnTraps()
        {
            // Each Spawn removes the blocks it uses from blockList, so later kinds cannot reuse
            // them. Crushers go first and so get first pick of the eligible spots.
            Spawn(crusherGoal, "Crusher", bottomCrusherObj);
            Spawn(spikeGoal, "Spikes", spikeObj);
            Spawn(wallGoal, "Walls", wallBlock);
            Spawn(enemyGoal, "Enemies", grub);
            Spawn(softBlockGoal, "SoftBlocks", softBlock);
            Spawn(hardBlockGoal, "HardBlocks", hardBlock);
            Spawn(crackedSoftBlockGoal, "CrackedSoftBlocks", crackedSoftBlock);
            Spawn(crackedNormalBlockGoal, "CrackedNormalBlocks", crackedNormalBlock);
            Spawn(crackedHardBlockGoal, "CrackedHardBlocks", crackedHardBlock);
        }

        void Spawn(int goal, string name, GameObject obj)
        {
            // Rebuilt on each call from what remains in blockList. The five block-variant names
            // accept every remaining block.
            List<GameObject> activeList = new List<GameObject>();

            foreach (GameObject block in blockList)
            {
                CanTrap script = block.GetComponent<CanTrap>();
                if (name == "Crusher" && script.crusherTrap)
                {
                    activeList.Add(block);
                }
                if (name == "Spikes" && script.spikeTrap)
                {
                    activeList.Add(block);
                }
                if (name == "Walls" && script.wall)
                {
                    activeList.Add(block);
                }
                if (name == "Enemies" && script.enemy)
                {
                    activeList.Add(block);
                }
                if (name == "SoftBlocks" || name == "HardBlocks" || name == "CrackedSoftBlocks" || name == "CrackedNormalBlocks" || name == "CrackedHardBlocks")
                {
                    activeList.Add(block);
                }
                
            }
            GameObject blockSpawned = null;
            GameObject objectSpawned = null;
            for (int i = 0; i < goal; i++)
            {
                // If eligible spots run out before the goal is reached, the remaining iterations
                // do nothing.
                if (activeList.Count > 0)
                {
                    int rand = Random.Range(0, activeList.Count);
                    blockSpawned = activeList[rand];
                    if (name != "Enemies")
                    {
                        objectSpawned = Instantiate(obj, blockSpawned.transform.position, Quaternion.identity);
                        objectSpawned.transform.SetParent(this.transform);
                    }
                    else
                    {
                        // An enemy spot gets a normal block, with the grub spawned 0.2 units above
                        // it.
                        objectSpawned = Instantiate(normalBlock, blockSpawned.transform.position, Quaternion.identity);
                        objectSpawned.transform.SetParent(this.transform);
                        Vector2 grubPos = new Vector2(blockSpawned.transform.position.x, blockSpawned.transform.position.y + 0.2f);
                        GameObject grubObj = Instantiate(grub, grubPos, Quaternion.identity);
                        grubObj.transform.SetParent(this.transform);
                    }
                    if (name == "Crusher")
                    {
                        CanTrap canTrapScript = blockSpawned.GetComponent<CanTrap>();
                        // The bottom half is the object spawned at this block, and the top half
                        // goes where CanTrap.otherCrusher sits. The parent goes midway between
                        // them, so a bottom at y 0 and a top at y 4 give a parent at y 2.
                        GameObject topCrusher = Instantiate(topCrusherObj, canTrapScript.otherCrusher.transform.position, Quaternion.identity);
                        topCrusher.transform.SetParent(this.transform);
                        Vector2 parentPos = new Vector2(objectSpawned.transform.position.x, objectSpawned.transform.position.y +
                            (topCrusher.transform.position.y - objectSpawned.transform.position.y) / 2);
                        GameObject crusherParent = Instantiate(crusherParentObj, parentPos, Quaternion.identity);
                        crusherParent.transform.SetParent(this.transform);
                        crusherParent.GetComponent<CrushParent>().Set(topCrusher, objectSpawned);
                        // The partner block is dropped from both lists so it cannot host another
                        // trap and is not turned into a normal block later.
                        blockList.Remove(canTrapScript.otherCrusher);
                        activeList.Remove(canTrapScript.otherCrusher);
                        Destroy(canTrapScript.otherCrusher);
                    }
                    activeList.Remove(blockSpawned);
                    blockList.Remove(blockSpawned);
                    Destroy(blockSpawned);
                }
            }
        }

        void ReplaceTrapBlocks()
        {
            // Every block still listed is swapped for a normal block. Setting the entry to null
            // means a later pass skips it.
            for (int i = 0; i < blockList.Count; i++)
            {
                if (blockList[i] != null)
                {
                    GameObject dirtBlock = Instantiate(normalBlock, blockList[i].transform.position, Quaternion.identity);
                    Destroy(blockList[i]);
                    blockList[i] = null;
                    dirtBlock.transform.SetParent(this.transform);
                }
            }
        }
    }
}
