using UnityEngine;

public static partial class Scenes {
    /// <summary>The level "Tutoriel": x to the right, y up, the wall side at +z, the camera at -z.
    /// Right of x = -5: the wall with a grip patch, a wall-jump wall, the anchor, camera points and
    /// a cutscene zone (and the video camera's curves); the course runs left of it.</summary>
    static void Tutoriel() {
        GameObject level = LevelBase("Tutoriel");
        // The screen's bottom edge lies along the ground: resting on it lands the character.
        Floor("Ground", new Vector3(-10f, -0.5f, 0f), new Vector3(100f, 1f, 4f), "Ground", level);
        // The wall the character keeps 1.5 from (KeepCloseToWall); the wall-jump side rays never meet it.
        Box("Wall", new Vector3(6f, 7f, 2.1f), new Vector3(22f, 14f, 1f), "WallJumpMesh", level);
        Box("GripWall", new Vector3(6f, 6.5f, 1.5f), new Vector3(6f, 5f, 0.2f), "RotatingMesh", level)
            .renderer.sharedMaterial = (Material)Resources.Load("Materials/mat__zoneAggripTuto");
        Box("JumpWall", new Vector3(12.5f, 7.5f, 0f), new Vector3(1f, 9f, 3f), "WallJumpMesh", level);
        AnchorAnimator anchor = Anchor(level, new Vector3(-2f, 6f, 0f));
        anchor.floating = true;
        Make("Prop", Make("Props", anchor.gameObject));
        CameraPoint(level, new Vector3(6f, 6f, 0f), new Vector3(8f, 8f, 4f), -20f, Vector2.zero);
        CameraPoint(level, new Vector3(-2f, 6f, 0f), new Vector3(6f, 6f, 4f), -22f, new Vector2(0f, 2f));
        Zone("Cutscene", new Vector3(16f, 1f, 0f), new Vector3(1f, 2f, 2f), level).AddComponent<TriggerCutscene>();
        if (videoBuild) {
            GameObject curves = Make("CameraCurves", level);
            CurvyCamera[] cams = new CurvyCamera[2];
            for (int i = 0; i < 2; i++) {
                GameObject c = Make("Curve" + i, curves);
                c.AddComponent<CurvySpline>();
                Make("P0", c, new Vector3(7f * i - 2f, 3f + 3f * i, -15f - i));
                Make("P1", c, new Vector3(7f * i + 5f, 6f - 2f * i, -16f - i));
                cams[i] = c.AddComponent<CurvyCamera>();
                cams[i].speed = 4f;
                cams[i].angleStart = new Vector3(10f * i, 0f, 0f);
                cams[i].angleEnd = new Vector3(5f, 15f * i - 10f, 0f);
            }
            cams[0].nextCurve = cams[1];
        }
        TutorielCourse(level);
        DebugTools(level);
    }

    static void CameraPoint(GameObject level, Vector3 at, Vector3 size, float zoom, Vector2 ponderation) {
        GameObject p = Zone("CameraPoint", at, size, level);
        p.tag = "cameraPoint";
        BaryPoint b = p.AddComponent<BaryPoint>();
        b.useZoom = true;
        b.zoom = zoom;
        b.usePonderation = true;
        b.ponderation = ponderation;
    }
}
