/*
 * Runs simulated peers through the menu, hosting, joining, chat and scoring, then checks what each
 * peer loads, spawns and draws. Pair puts a host and one client in the arena, ChatLines reads chat
 * text from the last GUI frame, Say types and sends a line, and Score acts on one peer's
 * scoreboard before letting time pass. Layer 9 is the red side and layer 10 the green one.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionTests : Game
{
    /// <summary>Ann hosts, Bob joins; both in the arena.</summary>
    static (Peer ann, Peer bob) Pair()
    {
        var ann = Lobby("Ann", "Host Game");
        var bob = Lobby("Bob", "Join Game");
        // Lets 0.2 s of simulated time pass before either peer is returned.
        Peer.Run(0.2f);
        return (ann, bob);
    }

    /// <summary>The lines the chat window drew in the last frame.</summary>
    static string[] ChatLines(Peer peer)
    {
        var window = peer.gui.Single(g => g.kind == "Window").rect;
        // Only labels 10 units in from the window's left edge and inside its vertical span count
        // as chat lines.
        return peer.gui.Where(g => g.kind == "Label" && g.rect.x == window.x + 10 && g.rect.y >= window.y
            && g.rect.y < window.y + window.height).Select(g => g.text).ToArray();
    }

    static void Say(Peer peer, string line)
    {
        var field = peer.gui.Single(g => g.kind == "TextField").rect;
        peer.Click(field.x + 1, field.y + 1);
        // The steps between click, typing and Enter give each input its own frame.
        Peer.Step();
        peer.Type(line);
        Peer.Step();
        peer.Enter();
        Peer.Run(0.1f);
    }

    static void Score(Peer peer, System.Action<scoreBoard> act)
    {
        // Makes the peer current before the call, so the scoreboard that is fetched and acted on
        // is that peer's.
        Peer.Current = peer;
        act(One<scoreBoard>(peer));
        Peer.Run(0.1f);
    }

    /// <summary>
    /// Sorted so the result does not depend on the order the walkers are found. A green host with a
    /// red client gives {9, 10}.
    /// </summary>
    static int[] Layers(Peer peer) => All<FPSWalker>(peer).Select(w => w.gameObject.layer).OrderBy(l => l).ToArray();

    [Fact]
    public void Splash_play_opens_the_arena_and_the_picture_opens_the_sponsor_page()
    {
        Peer.Reset();
        Arena.Register(true);
        var peer = Peer.Start(0);
        Peer.Step();
        // A click on the splash picture logs an OpenURL and leaves level 0 loaded. Only PLAY loads
        // level 1.
        peer.Click(200, 200);
        Peer.Step();
        Assert.Contains(peer.log, l => l.StartsWith("OpenURL http"));
        Assert.Equal(0, peer.loadedLevel);
        Click(peer, "PLAY");
        Peer.Run(0.1f);
        Assert.Equal(1, peer.loadedLevel);
    }

    [Fact]
    public void Start_game_gives_the_arena_with_bots_bags_and_the_hud()
    {
        var peer = Lobby("Ann", "Start Game");
        Assert.Equal(1, peer.loadedLevel);
        var bots = All<Animat>(peer).ToDictionary(b => b.name, b => b.gameObject.layer);
        // Seven bots: three green on layer 10 join the green player, and four are red on layer 9,
        // so each side has four.
        Assert.Equal(7, bots.Count);
        foreach (var n in new[] { "Bot_g2", "Bot_g3", "Bot_g4" }) Assert.Equal(10, bots[n]);
        foreach (var n in new[] { "Bot_v1", "Bot_v2", "Bot_v3", "Bot_v4" }) Assert.Equal(9, bots[n]);
        Assert.Equal(4, peer.objects.Count(o => o.tag == "flag"));
        Assert.Equal(10, Player(peer).gameObject.layer);
        Assert.Contains(peer.gui, g => g.kind == "Label" && g.text.StartsWith("120 "));
        Assert.True(Shown(peer, "20/20"));
        Assert.Equal(1, peer.prefs["SinglePlayer"]);
        Assert.Equal("Ann", peer.prefs["playerName"]);
        // A single-player start registers nothing, unlike Host Game.
        Assert.Empty(MasterServer.hosts);
    }

    [Fact]
    public void Host_game_is_a_server_without_bots_listed_on_the_master_server()
    {
        var peer = Lobby("Ann", "Host Game");
        Peer.Current = peer;
        Assert.True(Network.isServer);
        Assert.Equal(1, peer.loadedLevel);
        Assert.Empty(All<Animat>(peer));
        Assert.Equal(new[] { "TDS: Ann's game" }, MasterServer.hosts);
    }

    [Fact]
    public void A_joining_peer_gets_the_red_side_and_both_see_both_players_and_the_bags()
    {
        var (ann, bob) = Pair();
        Assert.Equal(1, bob.loadedLevel);
        Peer.Current = bob;
        Assert.True(Network.isClient);
        Assert.Equal(9, Player(bob).gameObject.layer);
        foreach (var p in new[] { ann, bob })
        {
            // Each peer sees exactly one walker per side.
            Assert.Equal(new[] { 9, 10 }, Layers(p));
            Assert.Equal(4, p.objects.Count(o => o.tag == "flag"));
        }
    }

    [Fact]
    public void Disconnect_goes_back_to_the_menu_and_takes_the_clients_along()
    {
        var (ann, bob) = Pair();
        Click(ann, "Disconnect");
        Peer.Run(0.1f);
        foreach (var p in new[] { ann, bob })
        {
            Assert.Equal(0, p.loadedLevel);
            Assert.True(Shown(p, "Start Game"));
        }
    }

    [Fact]
    public void A_chat_line_reaches_every_peer_and_only_the_five_newest_stay()
    {
        var (ann, bob) = Pair();
        Say(ann, "hi");
        Assert.Equal(new[] { "Ann: hi" }, ChatLines(ann));
        Assert.Equal(new[] { "Ann: hi" }, ChatLines(bob));

        Peer.Current = bob;
        var chat = One<FPSChat>(bob);
        // After "Ann: hi", five more lines make six, so only m1 to m5 remain and Ann's line drops
        // out.
        for (int i = 1; i <= 5; i++) chat.addGameChatMessage("m" + i);
        Peer.Run(0.1f);
        var expected = new[] { "m1", "m2", "m3", "m4", "m5" };
        Assert.Equal(expected, ChatLines(ann));
        Assert.Equal(expected, ChatLines(bob));
    }

    [Fact]
    public void Kills_and_deaths_of_each_player_show_on_every_peer()
    {
        var (ann, bob) = Pair();
        // Bob records a death, then Ann a kill. Each row shows the name, two spaces, then kills
        // and deaths, on both peers.
        Score(bob, s => s.LocalPlayerDied());
        Score(ann, s => s.LocalPlayerHasKilled(false));
        foreach (var p in new[] { ann, bob })
        {
            Assert.True(Shown(p, "Ann  kills 1  deaths 0"));
            Assert.True(Shown(p, "Bob  kills 0  deaths 1"));
        }
    }

    // ---- rules and error paths ----

    [Fact]
    public void The_second_client_to_join_is_green_and_the_first_keeps_its_one_player()
    {
        var (ann, bob) = Pair();
        var cid = Lobby("Cid", "Join Game");
        Peer.Run(0.2f);
        // The second client joins green, so every peer sees one red and two green walkers.
        Assert.Equal(10, Player(cid).gameObject.layer);
        Assert.Equal(9, Player(bob).gameObject.layer);
        foreach (var p in new[] { ann, bob, cid }) Assert.Equal(new[] { 9, 10, 10 }, Layers(p));
    }

    [Fact]
    public void Enter_on_an_empty_chat_field_sends_nothing()
    {
        var (ann, bob) = Pair();
        // Enter on an empty field adds no line, not even on the sender.
        Say(ann, "");
        Assert.Empty(ChatLines(ann));
        Assert.Empty(ChatLines(bob));
    }

    [Fact]
    public void A_team_kill_takes_one_kill_off()
    {
        var (ann, bob) = Pair();
        // A kill flagged true takes Bob from 0 to -1 kills and leaves Ann at zero.
        Score(bob, s => s.LocalPlayerHasKilled(true));
        foreach (var p in new[] { ann, bob })
        {
            Assert.True(Shown(p, "Bob  kills -1  deaths 0"));
            Assert.True(Shown(p, "Ann  kills 0  deaths 0"));
        }
    }
}
