/*
 * Holds one player's name, network identity, and kill and death counts.
 */
using System;
using UnityEngine;

[Serializable]
public class FPSPlayerNode {
	public string playerName;
	public NetworkPlayer networkPlayer;
	public int kills;
	public int deaths;
}
