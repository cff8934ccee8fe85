/*
 * Builds both scenes of the game in code. Register gives Peer one builder per scene index: scene 0
 * gets Lobby or Splash depending on the splash flag, and scene 1 always gets Build. Build takes
 * its peer from Peer.Current and lays out a walled floor. It then builds templates (name labels,
 * mines, medkit, money bag, bomb, player, bot), passes them to peer.Prefab, and wires them into
 * the manager objects that refer to them. The small helpers each make one object or component and
 * return it, so the caller can set more fields.
 */
using UnityEngine;

/// <summary>
/// The game's two scenes, put together in code as the scene files would hold them: scene 0 the lobby
/// (or, in the sponsor build, the splash screen) and scene 1 the arena with its prefabs.
/// Pictures and sounds are blank named placeholders.
/// </summary>
public static class Arena
{
    /// <summary>
    /// Register only hands over the builder methods; none of them runs here.
    /// </summary>
    public static void Register(bool splash)
    {
        Peer.RegisterScene(0, splash ? Splash : Lobby);
        Peer.RegisterScene(1, Build);
    }

    static void Lobby() { new GameObject("menu").AddComponent<menu>(); }

    static void Splash() { new GameObject("splash").AddComponent<Splash>().splashImage = new Texture2D("splash"); }

    /// <summary>
    /// Makes an unparented object on layer 0 with tag "Untagged" by default; layer and tag are set
    /// in the initializer, before any component is added.
    /// </summary>
    static GameObject Obj(string name, Vector3 position, GameObject parent = null, int layer = 0, string tag = "Untagged")
    {
        var o = new GameObject(name) { layer = layer, tag = tag };
        // The parent is set before localPosition because the Transform.parent setter keeps the
        // world position. With a parent at (0, 0.2, 0), setting localPosition (0, 0.2, 0)
        // afterwards puts the child at world y 0.4. The reverse order would leave it at local y 0.
        if (parent != null) o.transform.parent = parent.transform;
        o.transform.localPosition = position;
        return o;
    }

    /// <summary>
    /// Every collider in this file comes from here. The trigger boxes are the two mine templates,
    /// the camera and the two bases.
    /// </summary>
    static BoxCollider Box(GameObject o, Vector3 size, bool trigger = false)
    {
        var box = o.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Scenery is a top-level box with a renderer. Build uses it for the ground, four walls and
    /// pillar on layer 8, and for the crate on layer 14.
    /// </summary>
    static GameObject Solid(string name, Vector3 position, Vector3 size, int layer)
    {
        var o = Obj(name, position, null, layer);
        Box(o, size);
        o.AddComponent<Renderer>();
        return o;
    }

    static ParticleEmitter Emitter(string name, GameObject parent = null) =>
        Obj(name, Vector3.zero, parent).AddComponent<ParticleEmitter>();

    static AudioSource Sound(GameObject o, string clip, float length)
    {
        var a = o.AddComponent<AudioSource>();
        a.clip = new AudioClip(clip, length);
        return a;
    }

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>The character model with the Bip01 bone tree; bones on layer 18 with a collider and a rigidbody.</summary>
    static GameObject Model(GameObject root)
    {
        var model = Obj("model", Vector3.zero, root);
        model.AddComponent<Animation>();
        var bip = Obj("Bip01", Vector3.zero, model);
        // Each bone is named "Bip01 " plus its name and sits on layer 18. With body false it is a
        // bare node; otherwise it gets a 0.25 cube collider and a rigidbody. Calls nest, so the
        // inner Bone builds the parent first and is passed as the outer call's parent.
        GameObject Bone(string name, Vector3 at, GameObject parent, bool body = true)
        {
            var bone = Obj("Bip01 " + name, at, parent, 18);
            if (!body) return bone;
            Box(bone, V(0.25f, 0.25f, 0.25f));
            bone.AddComponent<Rigidbody>();
            return bone;
        }
        var spina = Bone("spina", V(0, 0.3f, 0), Bone("taz", Vector3.zero, bip));
        var neck = Bone("neck", V(0, 0.2f, 0), Bone("spinaup", V(0, 0.2f, 0), spina, false), false);
        Bone("head", V(0, 0.2f, 0), neck);
        // x mirrors the side: for "L" it is -1, so L kluch sits at (-0.15, 0, 0) from the neck and
        // L Thigh at (-0.15, -0.6, 0) from spina. Counting both sides, eleven bones get a body and
        // five stay bare: spinaup, neck, both kluch and R arm.
        foreach (var (side, x) in new[] { ("R", 1f), ("L", -1f) })
        {
            var low = Bone(side + " lowarm", V(0.1f * x, -0.1f, 0), Bone(side + " UpperArm", V(0.15f * x, 0, 0), Bone(side + " kluch", V(0.15f * x, 0, 0), neck, false)));
            if (side == "R") Bone("R arm", V(0.05f, -0.1f, 0.1f), low, false);
            Bone(side + " icra", V(0, -0.4f, 0), Bone(side + " Thigh", V(0.15f * x, -0.6f, 0), spina));
        }
        return model;
    }

    /// <summary>A character's ragdoll manager, gun (at the root until Start puts it in the hand) and model.</summary>
    static (GameObject model, GameObject gun, GameObject ragdoll) Character(GameObject root)
    {
        // The root gets the controller (radius 0.5, height 2) and a renderer. Model, gun and
        // ragdoll are all direct children of the root, at its origin.
        var controller = root.AddComponent<CharacterController>();
        controller.radius = 0.5f;
        controller.height = 2;
        root.AddComponent<Renderer>();
        var model = Model(root);
        var gun = Obj("gun", Vector3.zero, root);
        var ragdoll = Obj("ragdoll", Vector3.zero, root);
        var r = ragdoll.AddComponent<Ragdoll>();
        r._model = model;
        r._parent = root;
        return (model, gun, ragdoll);
    }

    static GameObject Label(Peer peer, string name)
    {
        var o = Obj(name, Vector3.zero);
        o.AddComponent<TextMesh>();
        o.AddComponent<NameText>();
        return peer.Prefab(o);
    }

    /// <summary>
    /// The two mine templates differ only in name and layer. Each is tagged "mina", has a flat 1 x
    /// 0.2 x 1 trigger box and a NetworkView, and the caller gets what peer.Prefab returns.
    /// </summary>
    static GameObject Mine(Peer peer, string name, int layer)
    {
        var o = Obj(name, Vector3.zero, null, layer, "mina");
        Box(o, V(1, 0.2f, 1), true);
        o.AddComponent<NetworkView>();
        o.AddComponent<Renderer>();
        o.AddComponent<mina>();
        return peer.Prefab(o);
    }

    /// <summary>
    /// Unlike Label and Mine, Body does not call peer.Prefab; the caller does that after adding its
    /// own component.
    /// </summary>
    static GameObject Body(Peer peer, string name, string tag, int layer, float size)
    {
        var o = Obj(name, Vector3.zero, null, layer, tag);
        Box(o, V(size, size, size));
        o.AddComponent<Rigidbody>();
        o.AddComponent<NetworkView>();
        o.AddComponent<Renderer>();
        return o;
    }

    public static void Build()
    {
        var peer = Peer.Current;
        // Layer 10 is the player's and 12 is mina_svoi's, so those two do not collide;
        // mina_vragi's layer 13 likewise ignores layer 9.
        Physics.IgnoreLayerCollision(10, 12, true);
        Physics.IgnoreLayerCollision(9, 13, true);

        // The ground is 60 x 40 x 1, centred at y -0.5, so its top is y 0. The walls are 10 high,
        // centred at y 5. North and south sit at z ±20.5 with depth 1, so their inner faces are at
        // z ±20, the ground's edge. Their width of 62 reaches over the east and west walls at x
        // ±30.5.
        Solid("ground", V(0, -0.5f, 0), V(60, 1, 40), 8);
        Solid("wall north", V(0, 5, 20.5f), V(62, 10, 1), 8);
        Solid("wall south", V(0, 5, -20.5f), V(62, 10, 1), 8);
        Solid("wall east", V(30.5f, 5, 0), V(1, 10, 40), 8);
        Solid("wall west", V(-30.5f, 5, 0), V(1, 10, 40), 8);
        Solid("pillar", V(0, 1.5f, 0), V(2, 3, 2), 8);

        // Tagged "MainCamera" so Camera.main finds it. In Unity a trigger reports contacts only if
        // one side has a rigidbody; making it kinematic keeps physics from moving the camera.
        var camera = Obj("Main Camera", V(0, 14, -14), null, 17, "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<Rigidbody>().isKinematic = true;
        Box(camera, V(1, 1, 1), true);

        var skin = new GUISkin("chat skin");
        var greenText = Label(peer, "name_green");
        var redText = Label(peer, "name_red");
        var gib = peer.Prefab(Obj("telo_kuski", Vector3.zero));
        gib.AddComponent<Renderer>();
        var minaSvoi = Mine(peer, "mina_svoi", 12);
        var minaVragi = Mine(peer, "mina_vragi", 13);
        var medkit = Body(peer, "medickit", "medickit", 0, 0.5f);
        peer.Prefab(medkit).AddComponent<medickit>();
        var bag = Body(peer, "moneybag", "flag", 11, 0.6f);
        peer.Prefab(bag).AddComponent<flag>().enabled = false;

        // The bomb is fully wired before peer.Prefab is called. Its NetworkView observes its own
        // transform, its own renderer is off, and the child "bomb model" carries a renderer.
        var bomb = Body(peer, "bomb", "bomb", 15, 0.4f);
        bomb.networkView.observed = bomb.transform;
        var dinamit = bomb.AddComponent<dinamit>();
        dinamit._model = Obj("bomb model", Vector3.zero, bomb);
        dinamit._model.AddComponent<Renderer>();
        dinamit.medickit = medkit;
        // Masks have one bit per layer. damage_layer = 512 + 1024 = 1536, which is layers 9 and
        // 10. force_layer = 32768 + 262144 = 294912, which is layers 15 (the bomb) and 18 (the
        // model bones).
        dinamit.damage_layer = (1 << 9) | (1 << 10);
        dinamit.force_layer = (1 << 15) | (1 << 18);
        bomb.renderer.enabled = false;
        peer.Prefab(bomb);

        var player = Obj("player", Vector3.zero, null, 10, "Player");
        var (model, gun, ragdoll) = Character(player);
        player.AddComponent<NetworkView>().observed = player.transform;
        var walker = player.AddComponent<FPSWalker>();
        walker._model = model;
        walker.gun = gun;
        walker.telo_kuski = gib;
        walker.ragdol_manager = ragdoll;
        walker.name_green_text = greenText;
        walker.name_red_text = redText;
        walker.a_footstep1 = new AudioClip("footstep1", 0.3f);
        walker.a_footstep2 = new AudioClip("footstep2", 0.3f);
        walker.a_audioFoot = Sound(player, "pickup", 0.3f);
        player.AddComponent<ColectFlag>().gunpoint = gun;
        gun.AddComponent<NetworkView>();
        var shooting = gun.AddComponent<shooting>();
        shooting.mins_svoi = minaSvoi;
        shooting.mins_vragi = minaVragi;
        shooting.bombs = bomb;
        shooting.father = player;
        shooting._gunmodel = Obj("gun model", Vector3.zero, gun);
        shooting._gunmodel.AddComponent<Renderer>();
        shooting.a_shoot = Sound(gun, "shot", 0.1f);
        shooting.a_reload = new AudioClip("reload", 1);
        shooting.HUDAmmo = new Texture2D("HUDAmmo");
        peer.Prefab(player);

        // The bot is built like the player through Character, but it is tagged "animat" on layer 0
        // and driven by Animat, ColectFlag_bot and bot_shoot. No NetworkView is added to it here.
        var bots = Obj("bot", Vector3.zero, null, 0, "animat");
        var (botModel, botGun, botRagdoll) = Character(bots);
        var animat = bots.AddComponent<Animat>();
        animat._model = botModel;
        animat.gun = botGun;
        animat.ragdol_manager = botRagdoll;
        animat.telo_kuski = gib;
        bots.AddComponent<ColectFlag_bot>().gunpoint = botGun;
        var botShoot = botGun.AddComponent<bot_shoot>();
        botShoot.father = bots;
        botShoot.mins = minaSvoi;
        botShoot.a_shoot = Sound(botGun, "shot", 0.1f);
        peer.Prefab(bots);

        // The respawn points stand at z -13 and 13. Each base is a 10 x 2 x 5 trigger centred at z
        // ±17. It therefore spans z 14.5 to 19.5 (or the negative mirror), inside the walls at
        // ±20, and y 0 to 2.
        var respawnSvoi = Obj("respawn_svoi", V(0, 1, -13));
        var respawnVragi = Obj("respawn_vragi", V(0, 1, 13));
        var bazaSvoi = Obj("baza_svoi", V(0, 1, -17), null, 0, "baza_svoi");
        Box(bazaSvoi, V(10, 2, 5), true);
        var bazaVragi = Obj("baza_vragi", V(0, 1, 17), null, 0, "baza_vragi");
        Box(bazaVragi, V(10, 2, 5), true);

        // baza carries the HUD component baza_svoi, which is not the base object tagged
        // "baza_svoi". toolbarStrings and HudAmmoIcon get three textures each.
        var baza = Obj("baza", Vector3.zero);
        baza.AddComponent<NetworkView>();
        var hud = baza.AddComponent<baza_svoi>();
        hud.closeBottom = new Texture2D("close");
        hud.bomb = new Texture2D("bomb");
        hud.mine = new Texture2D("mine");
        hud.toolbarStrings = new[] { new Texture2D("gun0"), new Texture2D("gun1"), new Texture2D("gun2") };
        hud.HudAmmoIcon = new[] { new Texture2D("ammo0"), new Texture2D("ammo1"), new Texture2D("ammo2") };
        hud.cursor = new Texture2D("cursor");
        hud.HudMoneyBags = new Texture2D("moneybags");
        hud.LifeAndMoney = new Texture2D("life and money");
        hud.logoImage = new Texture2D("logo");

        var projectiles = Obj("Projectile_manager", Vector3.zero);
        var pm = projectiles.AddComponent<Projectile_manager>();
        pm.baza = baza;
        pm.sparks = Obj("sparks", Vector3.zero);
        Emitter("sparks 1", pm.sparks);
        Emitter("sparks 2", pm.sparks);
        pm.sparks_blood = Emitter("blood sparks").gameObject;
        pm.kinetic_beam_ps = Emitter("kinetic beam").gameObject;
        // Layers 8, 9, 10 and 17: 256 + 512 + 1024 + 131072 = 132864, covering the scenery, layers
        // 9 and 10, and the camera's layer.
        pm.Lmask = (1 << 8) | (1 << 9) | (1 << 10) | (1 << 17);

        // One object carries ConnectGui, SpawnPrefab, scoreBoard and FPSChat over a single
        // NetworkView. scoreBoard sends its AddPlayerNode and ChangeScore RPCs through that view.
        var manager = Obj("network manager", Vector3.zero);
        manager.AddComponent<NetworkView>();
        manager.AddComponent<ConnectGui>();
        var spawn = manager.AddComponent<SpawnPrefab>();
        manager.AddComponent<scoreBoard>();
        manager.AddComponent<FPSChat>().skin = skin;
        spawn.playerPrefab = player;
        spawn.respawn_svoi = respawnSvoi.transform;
        spawn.respawn_vragi = respawnVragi.transform;
        spawn.moneybag_obj = bag;
        spawn.moneybag_resp1 = Obj("moneybag 1", V(-10, 0.5f, 0)).transform;
        spawn.moneybag_resp2 = Obj("moneybag 2", V(10, 0.5f, 0)).transform;
        spawn.moneybag_resp3 = Obj("moneybag 3", V(-20, 0.5f, 5)).transform;
        spawn.moneybag_resp4 = Obj("moneybag 4", V(20, 0.5f, -5)).transform;
        spawn.bots = bots;
        spawn.name_green_text = greenText;
        spawn.name_red_text = redText;

        var prefabs = Obj("Prefab_manager", Vector3.zero, null, 0, "Prefab_manager");
        var m = prefabs.AddComponent<Manager_prefab>();
        m.network_manager = manager;
        m.blood_splash = Emitter("blood splash");
        m.Projectile_manager_obj = projectiles;
        m.baza = baza;
        m.respawn_svoi = respawnSvoi.transform;
        m.respawn_vragi = respawnVragi.transform;
        m.explosion = Obj("explosion", Vector3.zero);
        Emitter("fire", m.explosion);
        Emitter("debris", m.explosion);
        m.smoke = Emitter("smoke").gameObject;
        m.blood = Emitter("blood").gameObject;
        m.a_explos = Sound(prefabs, "explosion", 1);
        m.bomb = bomb;
        m.explosion_mina = Emitter("mine explosion").gameObject;
        m.a_explos_mina = Sound(m.explosion_mina, "mine explosion", 1);
        m.baza_svoi = bazaSvoi;
        m.baza_vragi = bazaVragi;
        // rSv points lie at z -13 with x -6, 6 and -12. rVr points lie at z 13 with x -6, 6, -12
        // and 12. "store" stands 5 units inside the east wall.
        m.cel = Obj("store", V(25, 1, 0));
        m.rSv_2 = Obj("rSv_2", V(-6, 1, -13));
        m.rSv_3 = Obj("rSv_3", V(6, 1, -13));
        m.rSv_4 = Obj("rSv_4", V(-12, 1, -13));
        m.rVr_1 = Obj("rVr_1", V(-6, 1, 13));
        m.rVr_2 = Obj("rVr_2", V(6, 1, 13));
        m.rVr_3 = Obj("rVr_3", V(-12, 1, 13));
        m.rVr_4 = Obj("rVr_4", V(12, 1, 13));

        var crate = Solid("crate", V(-20, 0.5f, -8), V(1, 1, 1), 14);
        crate.AddComponent<NetworkView>();

        var turret = Obj("turret", V(-16, 1.5f, -12));
        turret.AddComponent<Renderer>();
        var turial = turret.AddComponent<Turial>();
        turial.Projectile_manager_obj = projectiles;
        turial.a_shoot = Sound(turret, "turret shot", 0.1f);
        // enemy_layer is layer 9 alone (512). Radar_layer is layer 8 (256), the layer of the
        // ground, walls and pillar.
        turial.enemy_layer = 1 << 9;
        turial.Radar_layer = 1 << 8;
    }
}
