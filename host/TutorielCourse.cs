using UnityEngine;

public static partial class Scenes {
    /// <summary>The Tutoriel's course, left of the start (x &lt; -5), where a shallow sling stops every
    /// 16: checkpoints on the way and at the stops, the collectibles between them, the hints, thorns
    /// that kill, a grip wall, the end portal and the void past the ground's end.</summary>
    static void TutorielCourse(GameObject level) {
        GameObject[] cps = {
            Checkpoint(level, 0, new Vector3(1f, 1f, 0f), new Vector3(-10f, 1f, 0f), new Vector3(-13f, 1f, 0f)),
            Checkpoint(level, 1, new Vector3(-16f, 1f, 0f), new Vector3(-19f, 1.5f, 0f), new Vector3(-28f, 1f, 0f)),
            Checkpoint(level, 2, new Vector3(-32f, 1f, 0f), new Vector3(-45f, 1f, 0f)),
            Checkpoint(level, 3, new Vector3(-46f, 1f, 0f), new Vector3(-50f, 1.5f, 0f)),
        };
        CollectibleManager.manager.listOfCollectibles = System.Array.ConvertAll(cps, c => c.transform.Find("Collectibles").gameObject);
        Hint<HintIntro>(level, "HintIntro", new Vector3(-16f, 2f, 0f), new Vector3(6f, 4f, 4f), HintManager.Texts.NONE);
        Zone("Thorns", new Vector3(-21f, 0.2f, 0f), new Vector3(1f, 0.4f, 4f), level).AddComponent<DeathCollider>();
        Box("GripWall", new Vector3(-34f, 6f, 2f), new Vector3(8f, 6f, 1f), "RotatingMesh", level);
        Hint<HintWallGrip1>(level, "HintWallGrip1", new Vector3(-33f, 4.5f, 0f), new Vector3(8f, 9f, 4f), HintManager.Texts.NONE);
        Hint<HintTrigger>(level, "HintCollectibles", new Vector3(-46f, 2f, 0f), new Vector3(6f, 4f, 4f), HintManager.Texts.TUTO_COLLECTIBLES);
        EndPortal(level, new Vector3(-55f, 1f, 0f));
        Zone("Void", new Vector3(-66f, -5f, 0f), new Vector3(10f, 8f, 8f), level).AddComponent<DelayedDeathCollider>().m_delay = 1.5f;
    }

    static void Hint<T>(GameObject level, string name, Vector3 at, Vector3 size, HintManager.Texts text) where T : HintTrigger {
        T hint = Zone(name, at, size, level).AddComponent<T>();
        hint.m_hint = text;
        hint.m_delay = 1f;
    }
}
