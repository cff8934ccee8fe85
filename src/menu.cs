/*
 * Main menu drawn with immediate-mode GUI. A name field and three buttons start a single-player
 * server, host a game, or join the typed address, all on port 22011. Each choice saves the name
 * and a SinglePlayer flag.
 */
using System;
using UnityEngine;

[Serializable]
public class menu : MonoBehaviour
{
	public string playerName = string.Empty;

	public string remoteIP = "127.0.0.1";

	public virtual void OnGUI()
	{
		GUI.Box(new Rect(Screen.width / 2 - 100, Screen.height / 2 - 100, 200, 400), "Grand Theft: Arena");
		GUI.Label(new Rect(Screen.width - 100, Screen.height - 40, 100, 20), "solroLor");
		playerName = GUI.TextField(new Rect(Screen.width / 2 - 80, Screen.height / 2 - 75, 160, 20), playerName);
		if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height / 2 - 50, 160, 20), "Start Game"))
		{
			PlayerPrefs.SetString("playerName", playerName);
			PlayerPrefs.SetInt("SinglePlayer", 1);
			// Allowing zero connections keeps the single-player server to itself; hosting allows
			// 32.
			Network.InitializeServer(0, 22011, false);
			Application.LoadLevel(1);
		}
		if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height / 2 - 20, 160, 20), "Host Game"))
		{
			PlayerPrefs.SetString("playerName", playerName);
			PlayerPrefs.SetInt("SinglePlayer", 0);
			Network.InitializeServer(32, 22011, false);
			Application.LoadLevel(1);
		}
		remoteIP = GUI.TextField(new Rect(Screen.width / 2 - 80, Screen.height / 2 + 10, 160, 20), remoteIP);
		if (GUI.Button(new Rect(Screen.width / 2 - 80, Screen.height / 2 + 40, 160, 20), "Join Game"))
		{
			PlayerPrefs.SetString("playerName", playerName);
			PlayerPrefs.SetInt("SinglePlayer", 0);
			// Joining does not load the arena here; that happens in OnConnectedToServer.
			Network.Connect(remoteIP, 22011);
		}
	}

	// The arena loads with the queue stopped; ConnectGui.Awake starts it again.
	public virtual void OnConnectedToServer()
	{
		// Pausing the queue holds incoming network messages until the new scene's objects exist to
		// receive them.
		Network.isMessageQueueRunning = false;
		Application.LoadLevel(1);
	}

	public virtual void Main()
	{
	}
}
