/*
 * Checks movement, camera, firing, scoring and damage across networked peers. Each test opens
 * peers through the lobby helper, drives their input with Axis, Mouse, Hold, Press and Release,
 * moves time on with Peer.Run or Peer.Step, and then reads game state, on-screen text and prefs.
 * The helpers look things up on one given peer, so a test can compare a player with that player's
 * copy on another peer. Damage never comes from aimed input: Hit hands a ready-made bullet to the
 * peer's projectile manager.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests : Game
{
    /// <summary>The character wearing the name label, on that peer.</summary>
    static FPSWalker Named(Peer peer, string name) => All<NameText>(peer)
        .Single(l => l.GetComponent<TextMesh>().text == name)._target_tran.GetComponent<FPSWalker>();

    static shooting Gun(Peer peer) => One<baza_svoi>(peer).player_gun;

    /// <summary>
    /// The emitter name has to be unique on the peer, and the count is the emitter's running total.
    /// </summary>
    static int Emitted(Peer peer, string emitter) => All<ParticleEmitter>(peer).Single(e => e.name == emitter).emitted;

    /// <summary>
    /// The bullet starts 3 m on the -x side of the target's position and flies +x, and the
    /// shooter's GameObject is the one credited.
    /// </summary>
    static void Hit(Peer peer, FPSWalker shooter, FPSWalker target, float energy) =>
        Fire(peer, shooter.gameObject, target.transform.position, energy);

    /// <summary>
    /// Peer.Current is set first so that Camera.main resolves on that peer and not on whichever
    /// peer ran last.
    /// </summary>
    static Transform View(Peer peer) { Peer.Current = peer; return Camera.main.transform; }

    [Fact]
    public void Walk_jump_and_aim_and_the_other_peer_sees_the_run()
    {
        var host = Lobby("Ann", "Host Game");
        var guest = Lobby("Bob", "Join Game");
        var ann = Player(host);
        var bob = Player(guest);
        // Both peers turn the mouse and hold forward at once, so each peer both moves its own
        // player and receives the other peer's movement.
        foreach (var p in new[] { host, guest }) { p.Mouse(400, 100); p.Axis("Vertical", 1); }
        Peer.Run(0.5f);
        Assert.InRange(ann.transform.position.z, -11f, -9f);
        Assert.InRange(bob.transform.position.z, 9f, 11f);
        Assert.Equal("run", ann._model.animation.playing);
        Assert.Equal("run", Named(guest, "Ann")._model.animation.playing);
        Assert.Equal("run", Named(host, "Bob")._model.animation.playing);
        // The copy on the other peer must stay within 0.2 m of the original while running.
        Assert.True(Vector3.Distance(ann.transform.position, Named(guest, "Ann").transform.position) < 0.2f);

        host.Axis("Vertical", 0);
        // Jump is held for a single step only. The player is above 1.8 m 0.2 s later and back at y
        // = 1 within 0.01 a second after that.
        host.Hold("Jump");
        Peer.Step();
        host.Release("Jump");
        Peer.Run(0.2f);
        Assert.True(ann.transform.position.y > 1.8f);
        Peer.Run(1);
        Assert.Equal(1, ann.transform.position.y, 0.01f);

        host.Mouse(700, 300);
        Peer.Run(2);
        // The gun must point along +x, and the body's own x axis must also map to world +x.
        Assert.True(ann.gun.transform.forward.x > 0.99f);
        Assert.True((ann.transform.rotation * V(1, 0, 0)).x > 0.99f);
        host.Mouse(400, 300);
        Peer.Run(3);
        var cam = View(host).position;
        // After three seconds the camera stands over the player: only x and z are compared, each
        // within 0.1.
        Assert.Equal(ann.transform.position.x, cam.x, 0.1f);
        Assert.Equal(ann.transform.position.z, cam.z, 0.1f);
    }

    [Fact]
    public void The_view_key_switches_the_camera_pitch_between_90_and_60()
    {
        var host = Lobby("Ann", "Host Game");
        var guest = Lobby("Bob", "Join Game");
        Vector3 Angles(Peer p) => View(p).eulerAngles;
        // The host's camera pitch starts at 90. One press of Vid on each peer sets both to 60, the
        // guest's yaw reads 180, and a second press puts the host back to 90.
        Assert.Equal(90, Angles(host).x, 0.1f);
        foreach (var p in new[] { host, guest }) p.Press("Vid");
        Peer.Step();
        Assert.Equal(60, Angles(host).x, 0.1f);
        Assert.Equal(60, Angles(guest).x, 0.1f);
        Assert.Equal(180, Angles(guest).y, 0.1f);
        host.Press("Vid");
        Peer.Step();
        Assert.Equal(90, Angles(host).x, 0.1f);
    }

    [Fact]
    public void Fire_at_the_gun_rate_reload_when_empty_or_on_the_key_and_others_see_the_shots()
    {
        var host = Lobby("Ann", "Host Game");
        var guest = Lobby("Bob", "Join Game");
        var gun = Gun(host);
        host.Mouse(400, 200);
        host.Hold("Fire1");
        Peer.Run(1);
        // The magazine holds 20, so 20 minus ammo counts the shots. Eight to ten shots in one
        // second leaves room for frame rounding.
        int shots = 20 - gun.ammo;
        Assert.InRange(shots, 8, 10);
        Assert.True(Shown(host, gun.ammo + "/20"));
        // Each shot the host fires must show as one spark on the guest.
        Assert.Equal(shots, Emitted(guest, "sparks 1"));

        Peer.Run(1.5f);
        Assert.True(Shown(host, "0/20"));
        Assert.True(gun.reload);
        // With Fire1 still held, the counter stays at 0/20 even though every shot has reached the
        // guest. It refills to 20/20 within 0.6 s of releasing the button.
        Peer.Run(1.5f);
        Assert.True(Shown(host, "0/20"));
        Assert.Equal(20, Emitted(guest, "sparks 1"));
        host.Release("Fire1");
        Peer.Run(0.6f);
        Assert.True(Shown(host, "20/20"));

        host.Hold("Fire1");
        Peer.Run(0.3f);
        host.Release("Fire1");
        host.Press("Reload");
        // After a manual reload, ammo is still short of 20 at 1.9 s and full by 2.1 s.
        Peer.Run(1.9f);
        Assert.True(gun.ammo < 20);
        Peer.Run(0.2f);
        Assert.True(Shown(host, "20/20"));
    }

    [Fact]
    public void A_kill_pays_100_a_team_kill_costs_100_and_a_shot_camera_unlocks_KILL_MIHALKOV()
    {
        var host = Lobby("Ann", "Host Game");
        Lobby("Bob", "Join Game");
        var third = Lobby("Cid", "Join Game");
        var ann = Player(host);
        var hud = One<baza_svoi>(host);
        // 120 energy kills Bob outright, paying 100 and recording one kill in both the scoreboard
        // and the Shoot_kills pref.
        Hit(host, ann, Named(host, "Bob"), 120);
        Peer.Run(0.1f);
        Assert.Equal(100, hud.money);
        Assert.True(Shown(host, "Ann  kills 1  deaths 0"));
        Assert.True(Shown(host, "Bob  kills 0  deaths 1"));
        Assert.Equal(1, host.prefs["Shoot_kills"]);

        var cid = Named(host, "Cid");
        // Cid is on layer 10. The test checks this first so that the next hit counts as a team
        // kill, which takes the money back to 0 and the kill count back to 0.
        Assert.Equal(10, cid.gameObject.layer);
        // Cid's player is moved on its own peer, and one step carries that position to the host's
        // copy before the shot.
        Player(third).transform.position = V(10, 1, -5);
        Peer.Step();
        Hit(host, ann, cid, 120);
        Peer.Run(0.1f);
        Assert.Equal(0, hud.money);
        Assert.True(Shown(host, "Ann  kills 0  deaths 0"));

        var camera = View(host);
        Fire(host, null, camera.position, 20);
        Peer.Step();
        // The camera is shot twice, once with no shooter and once by Ann. It must then be moving
        // along +x, the bullet's direction, and must no longer be kinematic.
        Fire(host, ann.gameObject, camera.position, 20);
        Peer.Step();
        Assert.True(camera.rigidbody.velocity.x > 0);
        Assert.False(camera.rigidbody.isKinematic);
        Peer.Run(3.9f);
        // The unlock text appears between 3.9 s and 4.1 s after the shot, and by then the camera
        // is kinematic again.
        Assert.False(Shown(host, "KILL_MIHALKOV is unlock! "));
        Peer.Run(0.2f);
        Assert.True(Shown(host, "KILL_MIHALKOV is unlock! "));
        Assert.Equal(1, host.prefs["Kill_Mihalkov"]);
        Assert.True(camera.rigidbody.isKinematic);
    }

    [Fact]
    public void Hurt_bleeds_under_35_dies_at_0_opens_the_market_respawns_and_gibs_under_minus_18()
    {
        var host = Lobby("Ann", "Host Game");
        var guest = Lobby("Bob", "Join Game");
        var ann = Player(host);
        var bob = Player(guest);
        var target = Named(host, "Bob");
        Hit(host, ann, target, 90);
        Peer.Run(1.1f);
        // 120 − 90 leaves 30, which is under 35 and so sets critic_life and makes blood appear on
        // the guest.
        Assert.Equal(30, bob.life);
        Assert.True(bob.critic_life);
        Assert.True(Emitted(guest, "blood splash") >= 2);

        bob.transform.position = V(5, 1, 5);
        // 30 more energy takes life from 30 to 0. That death opens the market, deactivates the
        // player and frees the ragdoll's taz body.
        Hit(host, ann, target, 30);
        Peer.Step();
        Assert.True(Shown(guest, "Bob  kills 0  deaths 1"));
        Assert.Equal(1, guest.prefs["Dead"]);
        Assert.True(One<baza_svoi>(guest).showmenu);
        Assert.True(Shown(guest, "________MARKET________"));
        Assert.False(bob.gameObject.active);
        Assert.False(bob.ragdol_manager.GetComponent<Ragdoll>().taz.rigidbody.isKinematic);

        Peer.Run(5);
        Assert.True(bob.gameObject.active);
        Assert.Equal(120, bob.life);
        Assert.False(bob.critic_life);
        // Five seconds later the player is back at (0, 1, 13) with 120 life.
        Assert.Equal(V(0, 1, 13), bob.transform.position);

        // 140 energy on 120 life leaves −20, under −18. That leaves one telo_kuski clone and moves
        // the model out to (200, 400, 200).
        Hit(host, ann, target, 140);
        Peer.Step();
        Assert.Single(guest.objects, o => o.name == "telo_kuski(Clone)");
        Assert.Equal(V(200, 400, 200), bob._model.transform.localPosition);
    }

    // ---- rules and error paths ----

    [Fact]
    public void A_self_hit_pays_nothing_and_scores_no_kill()
    {
        var host = Lobby("Ann", "Host Game");
        var ann = Player(host);
        // Shooting yourself counts a death but pays nothing and never creates the Shoot_kills
        // pref.
        Hit(host, ann, ann, 120);
        Peer.Step();
        Assert.Equal(0, One<baza_svoi>(host).money);
        Assert.True(Shown(host, "Ann  kills 0  deaths 1"));
        Assert.False(host.prefs.ContainsKey("Shoot_kills"));
    }

    [Fact]
    public void A_hit_kills_only_once_its_energy_reaches_the_life()
    {
        var host = Lobby("Ann", "Host Game");
        var guest = Lobby("Bob", "Join Game");
        var ann = Player(host);
        var target = Named(host, "Bob");
        // 119 of 120 leaves exactly 1 life and no pay. The next hit of 1 brings life to 0, which
        // is enough to kill.
        Hit(host, ann, target, 119);
        Peer.Step();
        Assert.Equal(1, Player(guest).life);
        Assert.Equal(0, One<baza_svoi>(host).money);
        Hit(host, ann, target, 1);
        Peer.Step();
        Assert.Equal(100, One<baza_svoi>(host).money);
        Assert.True(Shown(host, "Ann  kills 1  deaths 0"));
    }

    [Fact]
    public void The_reload_key_blocks_firing_for_2_seconds()
    {
        var host = Lobby("Ann", "Host Game");
        var gun = Gun(host);
        host.Mouse(400, 200);
        host.Hold("Fire1");
        Peer.Run(0.3f);
        int left = gun.ammo;
        host.Press("Reload");
        // At 1.96 s the reload is still blocking, so ammo is unchanged. 0.2 s later the magazine
        // has refilled to 20 and one or two shots have gone out, leaving 18 or 19.
        Peer.Run(1.96f);
        Assert.Equal(left, gun.ammo);
        Peer.Run(0.2f);
        Assert.InRange(gun.ammo, 18, 19);
    }

    [Fact]
    public void Buying_an_unknown_gun_changes_only_the_gun_id()
    {
        var host = Lobby("Ann", "Host Game");
        var gun = Gun(host);
        gun.Buy_gun(7);
        Assert.Equal(7, gun._gun_id);
        // An id with no matching gun keeps the stats 20, 20, 12 and 10 and the same fire rate.
        Assert.Equal((20, 20, 12f, 10f), (gun.ammo, gun.full_ammo, gun.damage, gun.rnd));
        host.Mouse(400, 200);
        host.Hold("Fire1");
        Peer.Run(1);
        Assert.InRange(20 - gun.ammo, 8, 10);
    }

    [Fact]
    public void The_hundredth_death_unlocks_UNDEAD()
    {
        var host = Lobby("Ann", "Host Game");
        // Dead starts at 99, so the self-kill that follows is death number 100.
        host.prefs["Dead"] = 99;
        var ann = Player(host);
        Hit(host, ann, ann, 120);
        Peer.Step();
        Assert.Equal(1, host.prefs["Undead"]);
        Assert.Contains("UNDEAD is unlock! ", Gun(host).achiv);
    }

    [Fact]
    public void Jump_pushes_off_the_ground_only()
    {
        var host = Lobby("Ann", "Host Game");
        var ann = Player(host);
        host.Hold("Jump");
        float top = 0;
        // Jump is held for all 40 steps, yet the peak stays between 2.4 and 2.6, so holding the
        // key gives no extra lift in the air.
        for (int i = 0; i < 40; i++) { Peer.Step(); top = System.Math.Max(top, ann.transform.position.y); }
        Assert.InRange(top, 2.4f, 2.6f);
    }
}
