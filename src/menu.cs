using System;
using UnityEngine;

[Serializable]
public class menu : MonoBehaviour
{
	public string playerName = string.Empty;

	public string remoteIP = "127.0.0.1";

	public virtual void OnGUI()
	{
		checked
		{
			// Panel is 200 wide and centred horizontally; on an 800 wide screen it starts at x
			// 300.
			GUI.Box(new Rect((float)(Screen.width / 2 - 100), (float)(Screen.height / 2 - 100), (float)200, (float)400), "Grand Theft: Arena");
			GUI.Label(new Rect((float)(Screen.width - 100), (float)(Screen.height - 40), (float)100, (float)20), "solroLor");
			playerName = GUI.TextField(new Rect((float)(Screen.width / 2 - 80), (float)(Screen.height / 2 - 75), (float)160, (float)20), playerName);
			if (GUI.Button(new Rect((float)(Screen.width / 2 - 80), (float)(Screen.height / 2 - 50), (float)160, (float)20), "Start Game"))
			{
				PlayerPrefs.SetString("playerName", playerName);
				PlayerPrefs.SetInt("SinglePlayer", 1);
				Network.InitializeServer(0, 22011, false);
				// Scene index 1 must be the arena in the build settings.
				Application.LoadLevel(1);
			}
			if (GUI.Button(new Rect((float)(Screen.width / 2 - 80), (float)(Screen.height / 2 - 20), (float)160, (float)20), "Host Game"))
			{
				PlayerPrefs.SetString("playerName", playerName);
				PlayerPrefs.SetInt("SinglePlayer", 0);
				Network.InitializeServer(32, 22011, false);
				Application.LoadLevel(1);
			}
			remoteIP = GUI.TextField(new Rect((float)(Screen.width / 2 - 80), (float)(Screen.height / 2 + 10), (float)160, (float)20), remoteIP);
			if (GUI.Button(new Rect((float)(Screen.width / 2 - 80), (float)(Screen.height / 2 + 40), (float)160, (float)20), "Join Game"))
			{
				PlayerPrefs.SetString("playerName", playerName);
				PlayerPrefs.SetInt("SinglePlayer", 0);
				Network.Connect(remoteIP, 22011);
			}
		}
	}

	// The arena loads with the queue stopped; ConnectGui.Awake starts it again.
	public virtual void OnConnectedToServer()
	{
		Network.isMessageQueueRunning = false;
		Application.LoadLevel(1);
	}

	public virtual void Main()
	{
	}
}
