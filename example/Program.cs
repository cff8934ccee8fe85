/*
 * Acts as the host and drives the game from standard input. Main registers the scenes and starts
 * peer 1 on scene 0. It then reads one command per line and applies it to the current peer. "peer
 * N" switches peers, starting a new one on scene 0 the first time N is used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start of the game: plays the host's part. Registers the two scenes, starts game 1 on scene 0,
/// and runs frames and input read from standard input, one command a line.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Peer.OnLog = Console.WriteLine;
        Arena.Register(args.Contains("splash"));
        var peers = new Dictionary<int, Peer> { [1] = Peer.Start(0) };
        var peer = peers[1];
        Peer.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : "";
            // Every word after the command is parsed as a number, and non-numbers become 0. For
            // "axis Horizontal 0.5", n is [0, 0.5], which is why axis takes n.Last() and its name
            // from the raw text.
            float[] n = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : 0).ToArray();
            // Set before each command because the stub statics such as Input and PlayerPrefs read
            // Peer.Current.
            Peer.Current = peer;
            switch (words[0])
            {
                case "": break;
                case "wait": Peer.Run(n[0]); break;
                case "click": peer.Click(n[0], n[1]); Peer.Step(); break;
                case "mouse": peer.Mouse(n[0], n[1]); break;
                case "hold": peer.Hold(rest); break;
                case "release": peer.Release(rest); break;
                case "press": peer.Press(rest); Peer.Step(); break;
                case "axis": var a = rest.Split(' '); peer.Axis(a[0], n.Last()); break;
                case "type": peer.Type(rest); Peer.Step(); break;
                case "enter": peer.Enter(); Peer.Step(); break;
                case "screen": Screen(peer); break;
                case "peer":
                    int k = (int)n[0];
                    if (!peers.ContainsKey(k)) peers[k] = Peer.Start(0);
                    peer = peers[k];
                    break;
                default: Console.WriteLine("commands: wait S, click X Y, mouse X Y, hold B, release B, press B, axis NAME V, type TEXT, enter, screen, peer N"); break;
            }
        }
    }

    static void Screen(Peer peer)
    {
        Console.WriteLine($"-- game {peer.number}, scene {peer.loadedLevel} --");
        foreach (var entry in peer.gui) Console.WriteLine(entry);
        foreach (var o in peer.Visible())
        {
            var text = o.GetComponent<TextMesh>() is TextMesh t ? $" \"{t.text}\"" : "";
            Console.WriteLine($"{o.name}{text} at {o.transform.position}");
        }
    }
}
