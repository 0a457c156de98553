using UnityEngine;

public static partial class Scenes {
    /// <summary>The level "Tutoriel": x to the right, y up, the wall side at +z, the camera at -z.</summary>
    static void Tutoriel() {
        GameObject level = LevelBase("Tutoriel");
        Box("Ground", new Vector3(-10f, -0.5f, 0f), new Vector3(100f, 1f, 4f), "Ground", level);
        TutorielCourse(level);
        DebugTools(level);
    }
}
