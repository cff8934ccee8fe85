using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Kills and deaths of every player, one FPSPlayerNode each, kept alike on every peer through
/// buffered RPCs on the network manager's view.
/// </summary>
[Serializable]
public class scoreBoard : MonoBehaviour {
	private ArrayList playerList = new ArrayList();

	public void Start()
	{
		networkView.RPC("AddPlayerNode", RPCMode.AllBuffered, new object[] {PlayerPrefs.GetString("playerName"), Network.player});
	}


	// A team kill takes one kill off.
	public void LocalPlayerHasKilled(bool teamKill)
	{
		networkView.RPC("ChangeScore", RPCMode.AllBuffered, new object[] {Network.player, teamKill ? -1 : 1, 0});
	}


	public void LocalPlayerDied()
	{
		networkView.RPC("ChangeScore", RPCMode.AllBuffered, new object[] {Network.player, 0, 1});
	}


	[RPC]
	public void AddPlayerNode(string name, NetworkPlayer player)
	{
		FPSPlayerNode node = new FPSPlayerNode();
		node.playerName = name;
		node.networkPlayer = player;
		playerList.Add(node);
	}


	[RPC]
	public void ChangeScore(NetworkPlayer player, int kills, int deaths)
	{
		foreach (FPSPlayerNode node in playerList){
			if (node.networkPlayer == player){
				node.kills += kills;
				node.deaths += deaths;
			}
		}
	}


	public void OnGUI()
	{
		int y = 40;
		foreach (FPSPlayerNode node in playerList){
			GUI.Label(new Rect(Screen.width - 200, y, 200, 20), node.playerName + "  kills " + node.kills + "  deaths " + node.deaths);
			y += 20;
		}
	}
}
