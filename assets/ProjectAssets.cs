/*
 * Registers the layer names and a builder for each resource path the scripts load by name.
 * Textures are one pixel of one colour, materials have no shader, and the particle, collectible
 * and character prefabs are assembled in code. Each texture and material is named after the last
 * segment of its path. Character builds the player: a kinematic body and capsule, the named
 * children its scripts find, and its behaviour components, with the references between the
 * animator, the arrow tip, the hand and the grapnel set by hand.
 */
using UnityEngine;

/// <summary>
/// The project's settings and the assets its scripts load by name (Resources.Load), in their
/// plainest working form: layer names, blank placeholder textures and materials, and the prefabs
/// built in code with the components and children that their scripts look up.
/// </summary>
public static class ProjectAssets {
    public static void Register() {
        // The slot indices are the layer numbers scene code also uses directly (interactive
        // objects on 9, the zip line on 14), so each name must stay at its number.
        string[] layers = LayerMask.layerNames;
        layers[8] = "RotatingMesh";
        layers[9] = "InteractiveObject";
        layers[10] = "Ground";
        layers[11] = "ScorpionArea";
        layers[12] = "ScorpionObstacle";
        layers[14] = "Tyro";
        layers[16] = "WallJumpMesh";
        layers[19] = "ScreenBorder";

        // Collision textures: one colour, as their names say (blank is white, red is red).
        Texture("Textures/CollisionTexture/TEMP_tex_blank", Color.white);
        // For example "Textures/CollisionTexture/TEMP_tex_red" yields a 1x1 red texture named
        // "TEMP_tex_red".
        Texture("Textures/CollisionTexture/TEMP_tex_red", Color.red);
        Texture("Textures/CollisionTexture/Giant_legv3_col", Color.white);
        Texture("Textures/CollisionTexture/Giant_legv3_col_wall", Color.red);
        Texture("Textures/CollisionTexture/zone_aggripable_bras_2eme_partie", Color.white);
        // Each loop pass has its own m, so every lambda keeps its own path;
        // "Materials/Skybox/mat_skybox" gives a material named "mat_skybox".
        foreach (string m in new[] { "Materials/mat__zoneAggripTuto", "Materials/mat__zoneAggrip", "Materials/mat_avantBrasAGR",
                                      "Materials/Skybox/mat_skyboxJungle", "Materials/Skybox/mat_skybox" })
            Resources.Register(m, () => new Material((Shader)null) { name = m.Substring(m.LastIndexOf('/') + 1) });

        // Particle prefabs are built with playOnAwake off, so they only emit when a script plays
        // them.
        Resources.Register("Particles_poussieres", () => Particles("Particles_poussieres"));
        Resources.Register("ParticlePortal2", () => Particles("ParticlePortal2"));
        Resources.Register("AnchorOrientationArrow", () => new GameObject("AnchorOrientationArrow"));
        Resources.Register("CollectibleGFX", () => {
            GameObject gfx = new GameObject("CollectibleGFX");
            // The collectible's graphics carry a half-second clip registered under the name
            // "break".
            gfx.AddComponent<Animation>().AddClip(new AnimationClip("break", 0.5f), "break");
            return gfx;
        });
        Resources.Register("Character", Character);
    }

    static void Texture(string path, Color colour) {
        Resources.Register(path, () => new Texture2D(1, 1) { fill = colour, name = path.Substring(path.LastIndexOf('/') + 1) });
    }

    /// <summary>
    /// Shared by both particle prefabs: an empty object with a ParticleSystem that waits to be
    /// played.
    /// </summary>
    static GameObject Particles(string name) {
        GameObject go = new GameObject(name);
        go.AddComponent<ParticleSystem>().playOnAwake = false;
        return go;
    }

    static GameObject Child(GameObject parent, string name) {
        GameObject go = new GameObject(name);
        // The position is set after parenting, so zero means the parent's origin whatever the
        // parent's placement.
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    /// <summary>The player's character: its scripts, body, collider and the children they find.</summary>
    static GameObject Character() {
        // The kinematic body keeps physics from moving the character; its scripts place it.
        GameObject c = new GameObject("Character") { tag = "character" };
        Rigidbody body = c.AddComponent<Rigidbody>();
        body.isKinematic = true;
        CapsuleCollider capsule = c.AddComponent<CapsuleCollider>();
        capsule.radius = 0.5f;
        capsule.height = 2f;
        c.AddComponent<MeshRenderer>();

        GameObject ezira = Child(c, "Ezira");
        // The animated body is scaled to 0.4 and its Animator is handed to CharacterAnimator
        // below.
        ezira.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        Animator animator = ezira.AddComponent<Animator>();
        ezira.AddComponent<SkinnedMeshRenderer>();
        Child(c, "EziraDeath").AddComponent<ParticleSystem>().playOnAwake = false;
        GameObject rune = Child(c, "ReorientateGUI");
        Child(rune, "rune_orientation_puissance");
        GameObject tip = Child(rune, "rune_orientation_fleche");
        // The arrow tip sits one unit to the rune's local right; CharacterAnimator gets it as the
        // point to look at.
        tip.transform.localPosition = Vector3.right;
        Child(c, "GUI_rune_orientation");
        Child(Child(c, "Main Camera"), "arrow");
        // The hand is the grapnel's origin, set on Grapnel below.
        GameObject hand = Child(c, "Hand");

        c.AddComponent<CharacterManager>();
        c.AddComponent<CharacterRayManager>();
        CharacterAnimator anim = c.AddComponent<CharacterAnimator>();
        anim.m_Animator = animator;
        anim.m_ArrowToLookAt = tip.transform;
        c.AddComponent<CharacterAnchor>();
        c.AddComponent<CharacterWallGrip>();
        c.AddComponent<CharacterWallJump>().power = new Vector3(-5f, 8f, 0f); // away from the wall and up
        c.AddComponent<CharacterSlingShot>();
        c.AddComponent<CharacterDestruct>();
        c.AddComponent<CharacterBumper>();
        CharacterHumanCanon canon = c.AddComponent<CharacterHumanCanon>();
        canon.power = 15f;
        canon.speedOfRotation = 1f; // degrees a frame
        c.AddComponent<CharacterExoticGameplay>().enabled = false;
        c.AddComponent<CharacterTyro>().splineWalkSpeed = 6f;
        SplineWalker walker = c.AddComponent<SplineWalker>();
        walker.enabled = walker.SetOrientation = false; // the character keeps facing the wall on a zip line
        Grapnel grapnel = c.AddComponent<Grapnel>();
        grapnel.m_Hand = hand.transform;
        // Four instances of the two objects below, a hook and a link.
        grapnel.m_NumberOfPrefabsToInstantiate = 4;
        grapnel.m_AnchorPrefabs = new[] { new GameObject("GrapnelHook"), new GameObject("GrapnelLink") };
        // The grapnel is built before this line, so the animator gets a live reference to it.
        anim.m_GrapnelScript = grapnel;
        return c;
    }
}
