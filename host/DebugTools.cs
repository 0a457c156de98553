using UnityEngine;

public static partial class Scenes {
    /// <summary>The debug tools a level holds.</summary>
    static void DebugTools(GameObject level) {
    }
}
