using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Each test starts from an empty engine, a fixed seed, released input and the level's prefabs.</summary>
    public abstract class Scene
    {
        protected Scene()
        {
            Engine.Clear();
            UnityEngine.Random.InitState(3);
            Program.Run("0");
            SceneManager.Register("Level", Level.Scene);
            Level.Prefabs();
        }

        protected static GameObject Put(GameObject prefab, float x, float y) => Level.Put(prefab, x, y);

        /// <summary>A row of blocks from x0 to x1 at height y.</summary>
        protected static void Row(GameObject block, int x0, int x1, int y)
        {
            for (int x = x0; x <= x1; x++)
            {
                Put(block, x, y);
            }
        }

        protected static void Run(string line) => Program.Run(line);
    }
}
