using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh process with the example's scenes; every test ends with no error on any peer.</summary>
public abstract class Game : System.IDisposable
{
    protected Game()
    {
        Peer.Reset();
        Arena.Register(false);
    }

    public void Dispose()
    {
        Assert.All(Peer.All, p => Assert.Empty(p.errors));
    }

    /// <summary>A new peer in the lobby, named, that clicks one of its buttons.</summary>
    protected static Peer Lobby(string name, string button)
    {
        var peer = Peer.Start(0);
        Peer.Step();
        peer.Click(400, 235);
        Peer.Step();
        peer.Type(name);
        Peer.Step();
        Click(peer, button);
        Peer.Run(0.2f);
        return peer;
    }

    protected static void Click(Peer peer, string text)
    {
        var r = peer.gui.First(g => g.text == text).rect;
        peer.Click(r.x + 1, r.y + 1);
        Peer.Step();
    }

    protected static T[] All<T>(Peer peer) where T : Component =>
        peer.objects.SelectMany(o => o.GetComponentsInChildren<T>()).Distinct().ToArray();

    protected static T One<T>(Peer peer) where T : Component => All<T>(peer).Single();

    /// <summary>The peer's own player, as the HUD knows it.</summary>
    protected static FPSWalker Player(Peer peer) => One<baza_svoi>(peer).player;

    protected static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    /// <summary>A bullet as shooting.Shoot makes it (bots and the turret fire with no shooter),
    /// flying +x into the point from 3 m away.</summary>
    protected static void Fire(Peer peer, GameObject shooter, Vector3 at, float energy)
    {
        Peer.Current = peer;
        One<Projectile_manager>(peer).Add_projectile(
            new Projectile(at - V(3, 0, 0), V(1000, 0, 0), 3, 3, energy, shooter, true));
    }

    protected static bool Shown(Peer peer, string text) => peer.gui.Any(g => g.text == text);
}
