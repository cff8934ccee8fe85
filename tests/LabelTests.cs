/*
 * Checks that each character gets a floating name label, green for Ann and red for the red side,
 * kept 2.2 units above its character, and that a label is removed together with its character.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LabelTests : Game
{
    [Fact]
    public void Each_character_carries_its_name_and_the_label_goes_with_it()
    {
        var peer = Lobby("Ann", "Start Game");
        var labels = All<NameText>(peer);
        var green = labels.Single(l => l.GetComponent<TextMesh>().text == "Ann");
        var player = Player(peer);
        Assert.StartsWith("name_green", green.name);
        Assert.Equal(player.transform.position + new Vector3(0, 2.2f, 0), green.transform.position);
        var bot = labels.Single(l => l.GetComponent<TextMesh>().text == "Bot_v1");
        Assert.StartsWith("name_red", bot.name);

        // Makes Ann's peer current before the destroy and the run, so both act on her scene.
        Peer.Current = peer;
        Object.Destroy(bot._target_tran.gameObject);
        Peer.Run(0.1f);
        // A destroyed Unity object tests as false, so the bot's label went with it while Ann's
        // label survives.
        Assert.False(bot);
        Assert.True(green);
    }
}
