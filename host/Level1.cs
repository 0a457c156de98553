using UnityEngine;

public static partial class Scenes {
    /// <summary>The level "Level1": ground, a checkpoint and the end portal.</summary>
    static void Level1() {
        GameObject level = LevelBase("Level1");
        Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(60f, 1f, 4f), "Ground", level);
        Checkpoint(level, 0, new Vector3(5f, 1f, 0f), new Vector3(8f, 1f, 0f));
        EndPortal(level, new Vector3(25f, 1f, 0f));
    }
}
