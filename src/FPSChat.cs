/*
 * Shows a chat window at the bottom centre of the screen and sends each typed line to every peer
 * through the ApplyGlobalChatText RPC. Each peer adds received lines to its own history and keeps
 * only the newest five. Lines with an empty name are system messages and are shown without a name
 * prefix. Opening the window reads the player name from PlayerPrefs, falls back to a random name,
 * and clears the history.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class FPSChatEntry {
	public string name = string.Empty;
	public string text = string.Empty;
}


[Serializable]
public class FPSChat : MonoBehaviour {
	public static bool usingChat;
	public GUISkin skin;
	public bool showChat;
	private string inputField = string.Empty;
	private Vector2 scrollPosition;
	private int width = 500;
	private int height = 180;
	private string playerName = string.Empty;
	private float lastUnfocus;
	private Rect window;
	private ArrayList chatEntries = new ArrayList();
	private int h = 12;

	public void Awake()
	{
		// On a 1920x1080 screen this gives x = 960 - 250 = 710 and y = 1080 - 180 + 5 = 905, so
		// the window hangs 5 pixels past the bottom edge.
		window = new Rect(Screen.width / 2 - width / 2, Screen.height - height + 5, width, height);
		ShowChatWindow();
	}


	public void OnGUI()
	{
		if (showChat){
			GUI.skin = skin;
			// Storing the rect that GUI.Window returns keeps the window where the user dragged it.
			window = GUI.Window(5, window, GlobalChatWindow, string.Empty);
		}
	}


	public void GlobalChatWindow(int id)
	{
		int y = 5;
		foreach (FPSChatEntry entry in chatEntries){
			if (entry.name == string.Empty){
				GUI.Label(new Rect(10, y, width - 20, 20), entry.text);
			}
			else {
				GUI.Label(new Rect(10, y, width - 20, 20), entry.name + ": " + entry.text);
			}
			// Rows sit 20 pixels apart from y = 5, so five rows end at y = 85, well above the
			// input field at y = 150.
			y += 20;
		}
		// Enter sends the line; an empty one is not sent.
		if (Event.current.type == EventType.KeyDown && Event.current.keyCode == KeyCode.Return && inputField.Length > 0){
			HitEnter(inputField);
		}
		inputField = GUI.TextField(new Rect(10, height - 30, width - 20, 20), inputField);
	}


	public void CloseChatWindow()
	{
		showChat = false;
		inputField = string.Empty;
		chatEntries = new ArrayList();
	}


	public void ShowChatWindow()
	{
		playerName = PlayerPrefs.GetString("playerName", string.Empty);
		if (string.IsNullOrEmpty(playerName)){
			// The integer overload gives a number from 1 to 998, because the upper bound is
			// exclusive.
			playerName = "RandomName" + UnityEngine.Random.Range(1, 999);
		}
		showChat = true;
		inputField = string.Empty;
		chatEntries = new ArrayList();
	}


	public void HitEnter(string msg)
	{
		msg = msg.Replace("\n", string.Empty);
		// RPCMode.All also runs the RPC on the sending peer, so the sender's own line takes the
		// same path as everyone else's.
		networkView.RPC("ApplyGlobalChatText", RPCMode.All, new object[] {playerName, msg});
		inputField = string.Empty;
		GUI.UnfocusWindow();
		lastUnfocus = Time.time;
		usingChat = false;
	}


	[RPC]
	public void ApplyGlobalChatText(string name, string msg)
	{
		FPSChatEntry chatEntry = new FPSChatEntry();
		chatEntry.name = name;
		chatEntry.text = msg;
		chatEntries.Add(chatEntry);
		// History holds at most five lines, and the oldest is dropped first.
		if (chatEntries.Count > 5){
			chatEntries.RemoveAt(0);
		}

		scrollPosition.y = 1000000;
	}


	public void addGameChatMessage(string str)
	{
		// The line is added locally first and then sent only to other peers, so this peer does not
		// show it twice; with no connections nothing is sent.
		ApplyGlobalChatText(string.Empty, str);
		if (Network.connections.Length > 0){
			networkView.RPC("ApplyGlobalChatText", RPCMode.Others, new object[] {string.Empty, str});
		}
	}
}
