using UnityEngine;

public static partial class Scenes {
    /// <summary>The Tutoriel's course, left of the start: checkpoints, collectibles and the end portal.</summary>
    static void TutorielCourse(GameObject level) {
        Checkpoint(level, 0, new Vector3(-8f, 1f, 0f), new Vector3(-12f, 1f, 0f));
        EndPortal(level, new Vector3(-40f, 1f, 0f));
    }
}
