/*
 * Checks pickups, bags, the market, bombs, mines, bots and the turret across peers. Spawn
 * network-instantiates a prefab on one peer. Copy finds the same network view on another peer by
 * comparing viewID strings, which lets a test check that a change has spread. The other helpers
 * set up a scene: a bag on the host's gun, an open market with set money, a laid mine, or a bot
 * near a bag. Tests that press Start Game in the lobby are the ones that use bots.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests : Game
{
    static GameObject Spawn(Peer peer, string prefab, Vector3 at)
    {
        // Peer.Current is set so that Network.Instantiate runs on that peer. The prefab name must
        // match exactly one prefab.
        Peer.Current = peer;
        return (GameObject)Network.Instantiate(peer.prefabs.Single(p => p.name == prefab), at, Quaternion.identity, 0);
    }

    /// <summary>
    /// Single throws when the other peer has no copy of the view, or more than one.
    /// </summary>
    static T Copy<T>(Peer peer, Component original) where T : Component =>
        All<T>(peer).Single(c => c.networkView.viewID.ToString() == original.networkView.viewID.ToString());

    [Fact]
    public void Walking_into_a_medkit_heals_50_and_takes_it_away()
    {
        var host = Lobby("Ann", "Host Game");
        var client = Lobby("Bob", "Join Game");
        var player = Player(host);
        // The kit sits on the host player's path forward, about 1 m ahead at z = −11.
        var kit = Spawn(host, "medickit", new Vector3(0, 0.5f, -11));
        Peer.Run(0.1f);
        Assert.Single(client.objects, o => o.tag == "medickit");

        host.Axis("Vertical", 1);
        Peer.Run(0.5f);
        // 120 + 50 = 170. The kit is destroyed, so it compares false, and its copy leaves the
        // client too.
        Assert.Equal(170, player.life);
        Assert.False(kit);
        Assert.DoesNotContain(client.objects, o => o.tag == "medickit");
        Assert.True(Shown(host, "170          0"));

        // The client shoots the host's player through its own copy with 12 energy, and the owner's
        // life drops from 170 to 158.
        Fire(client, Player(client).gameObject, Copy<FPSWalker>(client, player).transform.position, 12);
        Peer.Run(0.1f);
        Assert.Equal(158, player.life);
    }

    [Fact]
    public void A_bag_is_carried_thrown_counted_at_home_and_pays()
    {
        var host = Lobby("Ann", "Host Game");
        var client = Lobby("Bob", "Join Game");
        var (gun, bag) = PickUpBag(host);
        var baza = One<baza_svoi>(host);
        var bags = All<flag>(host);
        // The gun model is hidden while the bag is carried, on both peers.
        Assert.False(gun._gunmodel.renderer.enabled);
        Assert.False(Copy<shooting>(client, gun)._gunmodel.renderer.enabled);

        host.Axis("Vertical", -1);
        Peer.Run(1.2f);
        host.Axis("Vertical", 0);
        Peer.Step();
        // After walking back for 1.2 s, the carried bag is counted at home, and the HUD shows that
        // count in its last line.
        Assert.Equal(1, baza.kol_box_svoi);
        Assert.True(Shown(host, "0\n\n1"));

        host.Mouse(400, 50);
        // Looking up with the mouse at y 50 and pressing Fire1 throws the bag. It loses its
        // parent, lands beyond z −14.5, the home count goes back to 0, and the gun model shows
        // again on both peers.
        host.Press("Fire1");
        Peer.Run(1);
        Assert.Null(bag.transform.parent);
        Assert.True(gun._gunmodel.renderer.enabled);
        Assert.True(Copy<shooting>(client, gun)._gunmodel.renderer.enabled);
        Assert.True(bag.transform.position.z > -14.5f);
        Assert.Equal(0, baza.kol_box_svoi);

        // The four bags are put at x = −3, −1, 1 and 3 on z = −16, which gives a count of 4 and
        // unlocks GREED.
        for (int i = 0; i < 4; i++) bags[i].transform.position = new Vector3(-3 + 2 * i, 0.5f, -16);
        Peer.Run(0.1f);
        Assert.Equal(4, baza.kol_box_svoi);
        Assert.Contains("GREED is unlock!", gun.achiv);
        Assert.True(Shown(host, gun.achiv));
        Assert.Equal(1, host.prefs["Greed"]);
        int money = baza.money;
        Peer.Run(3);
        // Over three seconds with four bags at home, money grows by exactly 36.
        Assert.Equal(money + 36, baza.money);
    }

    /// <summary>The host's player walks into a bag and carries it on its gun.</summary>
    static (shooting, flag) PickUpBag(Peer host)
    {
        var gun = Player(host).gun.GetComponent<shooting>();
        var bag = All<flag>(host)[0];
        // The bag is placed 1 m in front of the player at ground height, so walking forward for
        // 0.4 s picks it up onto the gun.
        bag.transform.position = new Vector3(0, 0.3f, -11);
        host.Axis("Vertical", 1);
        Peer.Run(0.4f);
        Assert.Equal(gun.transform, bag.transform.parent);
        return (gun, bag);
    }

    /// <summary>The market open, with that much money.</summary>
    static (baza_svoi, shooting) Market(Peer host, int money)
    {
        var baza = One<baza_svoi>(host);
        // The market is opened through the field instead of a key, and one step lets it draw its
        // GUI.
        baza.showmenu = true;
        baza.money = money;
        Peer.Step();
        return (baza, Player(host).gun.GetComponent<shooting>());
    }

    static void Cell(Peer peer, int cell)
    {
        var bar = peer.gui.Single(g => g.kind == "Toolbar").rect;
        // Clicks the middle of one of three equal toolbar cells. For a bar 300 wide at x 100, cell
        // 1 is clicked at 100 + 100 × 1.5 = 250.
        peer.Click(bar.x + bar.width / 3 * (cell + 0.5f), bar.y + 1);
        Peer.Run(0.04f);
    }

    [Fact]
    public void The_market_sells_guns_bombs_and_mines_and_closes()
    {
        var host = Lobby("Ann", "Host Game");
        Assert.False(Shown(host, "________MARKET________"));
        var (baza, gun) = Market(host, 1600);

        Cell(host, 1);
        // 1600 − 500 = 1100 for gun 1, then 1100 − 1000 = 100 for gun 2. A bomb and a mine then
        // spend the last 100, each count going from 3 to 4.
        Assert.Equal((1, 1100), (gun._gun_id, baza.money));
        Assert.True(Shown(host, "120/120"));
        Assert.True(Shown(host, "ammo1"));
        Cell(host, 2);
        Assert.Equal((2, 100), (gun._gun_id, baza.money));
        Assert.True(Shown(host, "15/15"));
        Click(host, "bomb");
        Click(host, "mine");
        Assert.Equal((4, 4, 0), (gun.count_bomb, gun.count_min, baza.money));
        Assert.True(Shown(host, "Count : 4"));
        Cell(host, 0);
        // Going back to cell 0 sets gun id 0; money is not checked here.
        Assert.Equal(0, gun._gun_id);
        Click(host, "close");
        Peer.Step();
        Assert.False(baza.showmenu);
        Assert.False(Shown(host, "________MARKET________"));
    }

    [Fact]
    public void An_armed_bomb_blasts_the_crate_and_enemies_and_a_lying_one_is_picked_up()
    {
        var host = Lobby("Ann", "Host Game");
        var client = Lobby("Bob", "Join Game");
        var player = Player(host);
        var red = All<FPSWalker>(host).Single(w => w != player);
        var gun = player.gun.GetComponent<shooting>();
        player.transform.position = new Vector3(10, 1, -10);
        Peer.Run(0.5f);
        // Key 2 selects the bomb: gun_enum becomes 3, the bomb model shows and the gun model
        // hides.
        host.Press("2");
        Peer.Step();
        var bomb = gun.clone_bomb.GetComponent<dinamit>();
        Assert.Equal(3, gun.gun_enum);
        Assert.True(bomb._model.renderer.enabled);
        Assert.False(gun._gunmodel.renderer.enabled);

        host.Hold("Fire1");
        // Holding Fire1 for one step arms the bomb. Releasing throws it, which drops the count
        // from 3 to 2 and gives clone_bomb a new object.
        Peer.Step();
        Assert.True(bomb.on_ready);
        host.Release("Fire1");
        Peer.Run(1);
        Assert.Null(bomb.transform.parent);
        Assert.Equal(2, gun.count_bomb);
        Assert.NotEqual(bomb.gameObject, gun.clone_bomb);
        var at = bomb.transform.position;
        Assert.True(Vector3.Distance(at, player.transform.position) > 3.5f);
        var crate = host.objects.Single(o => o.name == "crate");
        // The crate goes 2 m beyond the bomb, and the client's player 2 m to its +x side.
        crate.transform.position = at + new Vector3(0, 0.3f, 2);
        Player(client).transform.position = at + new Vector3(2, 0.8f, 0);
        red.life = 100;
        // At 2.9 s the bomb is still there and the player is untouched. By 3.1 s it has gone off.
        Peer.Run(2.9f);
        Assert.True(bomb);
        Assert.Equal(120, player.life);

        Peer.Run(0.2f);
        Assert.False(crate);
        Assert.DoesNotContain(client.objects, o => o.name == "crate");
        Assert.Single(host.objects, o => (o.tag == "bomb" || o.tag == "medickit") && Vector3.Distance(o.transform.position, crate.transform.position) < 1);
        // The worked totals are 120 − 76 = 44 for the thrower and 100 − 114 = −14 for the red
        // player on both peers. That one kill pays 100 and pushes the red ragdoll along +x.
        Assert.Equal(120 - 2 * 38, player.life);
        Assert.Equal(100 - 3 * 38, red.life);
        Assert.Equal(100 - 3 * 38, Player(client).life);
        Assert.Equal(100, One<baza_svoi>(host).money);
        Assert.Equal(1, host.prefs["Bomb_kills"]);
        Assert.True(Shown(client, "Ann  kills 1  deaths 0"));
        var taz = red.ragdol_manager.GetComponent<Ragdoll>().taz;
        Assert.True(taz.rigidbody.velocity.x > 1);

        // Two more bombs lie 2 m and 4 m ahead of the player, the second spawned and started by
        // the client.
        Spawn(host, "bomb", player.transform.position + new Vector3(0, -0.6f, 2));
        var armed = Spawn(client, "bomb", player.transform.position + new Vector3(0, -0.6f, 4)).GetComponent<dinamit>();
        Peer.Step();
        Peer.Current = client;
        armed.StartCoroutine(armed.Detanate());
        host.Axis("Vertical", 1);
        Peer.Run(0.5f);
        // Walking forward picks up the nearer one, bringing the count to 3. The farther one ends
        // up held on the gun on both peers.
        Assert.Equal(3, gun.count_bomb);
        Peer.Run(0.5f);
        Assert.Equal(Copy<dinamit>(host, armed).gameObject, gun.clone_bomb);
        Assert.Equal(Copy<shooting>(client, gun).transform, armed.transform.parent);
        Assert.True(Vector3.Distance(armed.transform.position, Copy<FPSWalker>(client, player).transform.position) < 1);
    }

    [Fact]
    public void A_blast_pays_only_for_the_enemy_bots_it_kills()
    {
        var host = Lobby("Ann", "Start Game");
        var (near, far) = (Bot(host, "Bot_v1"), Bot(host, "Bot_v2"));
        var bomb = Spawn(host, "bomb", new Vector3(20, 0.2f, -10)).GetComponent<dinamit>();
        // Setting parent to the player is what makes the blast credit the host.
        bomb.parent = Player(host).gameObject;
        Peer.Step();
        near.transform.position = new Vector3(22, 1, -10);
        far.transform.position = new Vector3(20, 1, -15);
        // The near bot, 2 m away, is already inactive right after the coroutine starts. The far
        // bot, 5 m away, is left at 100 − 76 = 24, and only the one kill is paid.
        bomb.StartCoroutine(bomb.Damage());
        Assert.False(near.gameObject.active);
        Assert.Equal(100 - 2 * 38, far.life);
        Assert.Equal(100, One<baza_svoi>(host).money);
        Assert.Equal(1, host.prefs["Bomb_kills"]);
    }

    /// <summary>The host's player lays a mine at a spot; the client's red player walks onto it.</summary>
    static GameObject MineUnderfoot(Peer host, Peer client, Vector3 at)
    {
        var player = Player(host);
        player.transform.position = at;
        Peer.Step();
        // The mine is laid from a standing step. The layer then moves 5 m aside, and the client's
        // player starts 1.5 m off along +z and walks forward onto the mine.
        host.Press("PutMin");
        Peer.Step();
        player.transform.position = at + new Vector3(5, 0, 0);
        Player(client).transform.position = at + new Vector3(0, 0, 1.5f);
        client.Axis("Vertical", 1);
        return host.objects.Single(o => o.tag == "mina");
    }

    [Fact]
    public void A_green_mine_throws_a_red_player_up_and_a_killing_one_credits_its_owner()
    {
        var host = Lobby("Ann", "Host Game");
        var client = Lobby("Bob", "Join Game");
        var red = Player(client);
        var gun = Player(host).gun.GetComponent<shooting>();
        var mine = MineUnderfoot(host, client, new Vector3(5, 1, -5));
        Assert.Equal("mina_svoi(Clone)", mine.name);
        // Laying the mine drops the host's mine count from 3 to 2, and the client sees the mine.
        Assert.Equal(2, gun.count_min);
        Assert.Single(client.objects, o => o.tag == "mina");
        Peer.Run(0.3f);
        // The red player loses 40 (120 − 80) and is thrown above y 2. The mine goes on both peers,
        // and nothing is paid because this blast does not kill.
        Assert.Equal(80, red.life);
        Assert.True(red.transform.position.y > 2);
        Assert.False(mine);
        Assert.DoesNotContain(client.objects, o => o.tag == "mina");
        Assert.Equal(0, One<baza_svoi>(host).money);

        Peer.Run(1);
        // With life set to 40, the same 40 damage brings it to exactly 0. That kill credits the
        // mine's owner with 100 and one Bomb_kills.
        red.life = 40;
        MineUnderfoot(host, client, new Vector3(-5, 1, -5));
        Peer.Run(0.3f);
        Assert.Equal(0, red.life);
        Assert.False(red.gameObject.active);
        Assert.Equal(100, One<baza_svoi>(host).money);
        Assert.Equal(1, host.prefs["Bomb_kills"]);
        Assert.True(Shown(host, "Ann  kills 1  deaths 0"));
        Assert.True(Shown(client, "Bob  kills 0  deaths 1"));
        Assert.True(Shown(client, "________MARKET________"));
    }

    static Animat Bot(Peer peer, string name) => All<Animat>(peer).Single(b => b.name == name);

    /// <summary>The green bot Bot_g3 near its base with a free bag two steps ahead.</summary>
    static (Animat, flag) BotAndBag(Peer peer)
    {
        var bot = Bot(peer, "Bot_g3");
        var bag = All<flag>(peer)[0];
        bot.transform.position = new Vector3(3, 1, -9);
        // The bag lies 2 m along +z from the bot.
        bag.transform.position = new Vector3(3, 0.3f, -7);
        return (bot, bag);
    }

    [Fact]
    public void Bots_fetch_a_free_bag_home_and_fire_at_an_enemy_in_sight()
    {
        var host = Lobby("Ann", "Start Game");
        var player = Player(host);
        var red = Bot(host, "Bot_v1");
        // The red bot stands 5 m along +z from the player. Within 0.2 s it fires and the player
        // loses life, while the green bot targets the bag.
        player.transform.position = new Vector3(25, 1, -15);
        red.transform.position = new Vector3(25, 1, -10);
        var (bot, bag) = BotAndBag(host);
        Peer.Run(0.2f);
        Assert.Equal(bag.gameObject, bot.cel);
        Assert.True(red.gun.GetComponent<bot_shoot>().fire);
        Assert.True(player.life < 120);

        Peer.Run(0.3f);
        Assert.Equal(bot.gun.transform, bag.transform.parent);
        // Once the bag is on the bot's gun, its target switches to its base. It then gets more
        // than 5 m closer within 1.8 s, drops the bag there, and the home count becomes 1.
        Assert.Equal(bot.baza_svoi, bot.cel);
        float far = Vector3.Distance(bot.transform.position, bot.cel.transform.position);
        Peer.Run(1.8f);
        Assert.True(Vector3.Distance(bot.transform.position, bot.baza_svoi.transform.position) < far - 5);
        Assert.Null(bag.transform.parent);
        Assert.True(bag.collect_svoi);
        Assert.Equal(1, One<baza_svoi>(host).kol_box_svoi);

        Assert.True(bot.stop);
        // The shot's energy equals the bot's life, which kills it. Every enemy bot is switched
        // off, and once the bot has respawned it must close 3 m on its target in one second.
        Fire(host, null, bot.transform.position, bot.life);
        foreach (var enemy in All<Animat>(host).Where(b => b.gameObject.layer != bot.gameObject.layer)) enemy.gameObject.active = false;
        Peer.Run(5.1f);
        far = Vector3.Distance(bot.transform.position, bot.cel.transform.position);
        Peer.Run(1);
        Assert.True(Vector3.Distance(bot.transform.position, bot.cel.transform.position) < far - 3);
    }

    [Fact]
    public void A_bot_reloads_its_empty_gun_and_fires_on()
    {
        var host = Lobby("Ann", "Start Game");
        var player = Player(host);
        var red = Bot(host, "Bot_v1");
        var gun = red.gun.GetComponent<bot_shoot>();
        red.transform.position = new Vector3(25, 1, 10);
        // Three rounds run out fast. The loop holds the player 4 m from the bot at full life so
        // the bot keeps firing, and at the end the bot must have reloaded and fired some of the
        // new magazine.
        gun.ammo = 3;
        bool reloaded = false;
        for (int i = 0; i < 150; i++)
        {
            player.transform.position = red.transform.position + new Vector3(0, 0, -4);
            player.life = 120;
            Peer.Step();
            reloaded |= gun.reload;
        }
        Assert.True(reloaded);
        Assert.False(gun.reload);
        Assert.InRange(gun.ammo, 1, gun.full_ammo - 1);
    }

    static void LayMine(Peer peer, Vector3 at)
    {
        Player(peer).transform.position = at;
        Peer.Step();
        peer.Press("PutMin");
        Peer.Step();
    }

    [Fact]
    public void A_hurt_bot_bleeds_and_lays_mines_a_dead_one_drops_its_bag_and_comes_back()
    {
        var host = Lobby("Ann", "Start Game");
        var (hurt, carrier, gibbed) = (Bot(host, "Bot_v1"), Bot(host, "Bot_v2"), Bot(host, "Bot_v3"));
        // Lays mines at x −24 on z = 0, 5 and 10.
        for (int z = 0; z <= 10; z += 5) LayMine(host, new Vector3(-24, 1, z));
        Player(host).transform.position = new Vector3(25, 1, -18);
        var bag = All<flag>(host)[3];
        void BagAhead()
        {
            var was = carrier.transform.position;
            Peer.Step();
            var now = carrier.transform.position;
            // The bag is put 1.3 m ahead of the carrier along its last step and 0.7 m lower, and
            // it must be picked up within 0.2 s.
            bag.transform.position = now + (now - was).normalized * 1.3f - new Vector3(0, 0.7f, 0);
            Peer.Run(0.2f);
            Assert.Equal(carrier.gun.transform, bag.transform.parent);
        }
        BagAhead();

        var blood = One<Manager_prefab>(host).blood_splash;
        int drops = blood.emitted;
        (hurt.life, carrier.life, gibbed.life) = (50, 15, 5);
        hurt.transform.position = new Vector3(-24, 1, 0);
        carrier.transform.position = new Vector3(-24, 1, 5);
        gibbed.transform.position = new Vector3(-24, 1, 10);
        Peer.Run(0.04f);
        // Each bot loses 20. 50 − 20 = 30, which sets critic_life, draws blood and makes that bot
        // lay one mine on layer 13, dropping its mine count to 2.
        Assert.Equal(30, hurt.life);
        Assert.True(hurt.critic_life);
        Assert.True(blood.emitted > drops);
        Assert.Single(host.objects, o => o.tag == "mina" && o.layer == 13);
        Assert.Equal(2, hurt.gun.GetComponent<bot_shoot>().count_mins);

        // The carrier goes from 15 to −5. It dies with a free ragdoll and drops the bag.
        Assert.False(carrier.gameObject.active);
        Assert.False(carrier.ragdol_manager.GetComponent<Ragdoll>().taz.rigidbody.isKinematic);
        Assert.Null(bag.transform.parent);
        Assert.False(bag.tached);
        Assert.False(gibbed.gameObject.active);
        // The third bot goes from 5 to −15. Its model moves to (100, 200, 100) and one telo_kuski
        // clone appears.
        Assert.Equal(new Vector3(100, 200, 100), gibbed._model.transform.localPosition);
        Assert.Single(host.objects, o => o.name == "telo_kuski(Clone)");

        Peer.Run(5);
        foreach (var bot in new[] { carrier, gibbed })
        {
            Assert.True(bot.gameObject.active);
            Assert.Equal(100, bot.life);
            // After 5 s both bots are back within 1 m of their respawn with 100 life and the model
            // reset. The ragdoll is kinematic again, the gibs are gone, and the carrier can take
            // the bag again.
            Assert.True(Vector3.Distance(bot.respawn.transform.position, bot.transform.position) < 1);
            Assert.Equal(Vector3.zero, bot._model.transform.localPosition);
        }
        Assert.True(carrier.ragdol_manager.GetComponent<Ragdoll>().taz.rigidbody.isKinematic);
        Assert.DoesNotContain(host.objects, o => o.name == "telo_kuski(Clone)");
        carrier.transform.position = new Vector3(-10, 1, 8);
        BagAhead();
    }

    [Fact]
    public void The_turret_fires_at_a_red_player_coming_into_its_sight()
    {
        var host = Lobby("Ann", "Host Game");
        var client = Lobby("Bob", "Join Game");
        var red = Player(client);
        var turret = One<Turial>(client);
        // The red player starts 12 m along +z from the turret, and the turret does not fire at
        // that distance.
        red.transform.position = turret.transform.position + new Vector3(0, -0.5f, 12);
        Peer.Run(0.3f);
        Assert.False(turret.fire);
        Assert.Equal(120, red.life);

        client.Axis("Vertical", 1);
        Peer.Run(0.5f);
        // Once the player has walked within 10 m, the turret fires within 0.3 s. The host's
        // layer-9 copy shows the same life as the owner, and the player is dead 1.7 s later.
        Assert.True(Vector3.Distance(turret.transform.position, red.transform.position) < 10);
        Peer.Run(0.3f);
        Assert.True(turret.fire);
        Assert.True(red.life < 120);
        Assert.Equal(red.life, All<FPSWalker>(host).Single(w => w.gameObject.layer == 9).life);
        Peer.Run(1.7f);
        Assert.False(red.gameObject.active);
        Assert.True(Shown(host, "Bob  kills 0  deaths 1"));
        Assert.True(Shown(client, "Bob  kills 0  deaths 1"));
    }

    // ---- rules and error paths ----

    [Fact]
    public void A_bag_picked_up_rides_on_the_carriers_gun_on_every_peer_and_drops_when_he_dies()
    {
        var host = Lobby("Ann", "Host Game");
        var client = Lobby("Bob", "Join Game");
        var (gun, bag) = PickUpBag(host);
        // The client's copy of the bag rides on the client's copy of the gun and is marked tached.
        Assert.Equal(Copy<shooting>(client, gun).transform, Copy<flag>(client, bag).transform.parent);
        Assert.True(Copy<flag>(client, bag).tached);

        // The host kills its own player with 120 energy. On the client, the bag loses its parent
        // and the gun model shows again.
        Fire(host, Player(host).gameObject, Player(host).transform.position, 120);
        Peer.Step();
        Assert.Null(Copy<flag>(client, bag).transform.parent);
        Assert.True(Copy<shooting>(client, gun)._gunmodel.renderer.enabled);
    }

    [Fact]
    public void Buying_without_enough_money_changes_nothing()
    {
        var host = Lobby("Ann", "Host Game");
        var (baza, gun) = Market(host, 999);
        // 999 is short of gun 2's 1000, and 49 is short of the 50 a bomb or mine costs, so the id,
        // money and both counts of 3 stay as they were.
        Cell(host, 2);
        Assert.Equal((0, 999), (gun._gun_id, baza.money));
        Assert.True(Shown(host, "20/20"));

        baza.money = 49;
        Click(host, "bomb");
        Click(host, "mine");
        Assert.Equal((3, 3, 49), (gun.count_bomb, gun.count_min, baza.money));
    }

    [Fact]
    public void A_green_mine_leaves_the_green_player_alone_but_hurts_a_red_bot()
    {
        var host = Lobby("Ann", "Start Game");
        var player = Player(host);
        LayMine(host, new Vector3(15, 1, -8));
        var mine = host.objects.Single(o => o.tag == "mina");
        // The green player walks sideways across its own mine and keeps 120 life, and the mine
        // stays.
        host.Axis("Horizontal", 1);
        Peer.Run(0.3f);
        Assert.Equal(120, player.life);
        Assert.True(mine);

        var red = Bot(host, "Bot_v4");
        red.transform.position = new Vector3(15, 1, -8);
        Peer.Run(0.1f);
        // Red bot Bot_v4 loses 20 (100 − 80), is thrown above 1.5 and sets the mine off.
        Assert.Equal(80, red.life);
        Assert.True(red.transform.position.y > 1.5f);
        Assert.False(mine);

        var green = Bot(host, "Bot_g2");
        red.transform.position = green.transform.position + new Vector3(0.3f, 0, 0);
        // The red bot stands 0.3 m beside green bot Bot_g2 when the green bot is hit with 65
        // energy, and the red bot then drops from 80 to 60.
        Fire(host, null, green.transform.position, 65);
        Peer.Step();
        Assert.Equal(60, red.life);
    }

    [Fact]
    public void A_bag_a_bot_carries_is_not_taken_by_the_player_running_into_it()
    {
        var host = Lobby("Ann", "Start Game");
        var player = Player(host);
        var (bot, bag) = BotAndBag(host);
        Peer.Run(0.5f);
        Assert.Equal(bot.gun.transform, bag.transform.parent);
        // The player is put 1.2 m behind the carried bag and 0.5 m lower, then walks into it. The
        // bag stays on the bot, and the player's flag_on stays false.
        player.transform.position = bag.transform.position + new Vector3(0, -0.5f, -1.2f);
        host.Axis("Vertical", 1);
        Peer.Run(0.3f);
        Assert.Equal(bot.gun.transform, bag.transform.parent);
        Assert.False(player.GetComponent<ColectFlag>().flag_on);
        Assert.True(player.gun.GetComponent<shooting>()._gunmodel.renderer.enabled);
    }
}
