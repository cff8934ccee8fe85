/*
 * Sets up a networked level and handles leaving it. On wake it hides the cursor, and in
 * multiplayer a server registers the game with the master server. On start it spawns bots in
 * single player and Moneybags on a server, while a client raises OnNetworkLoadedLevel instead. The
 * "SinglePlayer" and "playerName" PlayerPrefs keys decide which of these paths runs.
 */
using System;
using UnityEngine;

[Serializable]
public class ConnectGui : MonoBehaviour {
	public string remoteIP = "127.0.0.1";
	public int remotePort = 22011;
	public int listenPort = 22011;
	public string remoteGUID = string.Empty;
	public bool useNat;
	private string connectionInfo = string.Empty;
	public string gameName = "TDS";

	public void Awake()
	{
		Screen.showCursor = false;
		QualitySettings.maxQueuedFrames = -1;
		useGUILayout = false;
		// Keeps incoming network messages and RPCs flowing once this level has loaded.
		Network.isMessageQueueRunning = true;
		

		if (PlayerPrefs.GetInt("SinglePlayer") == 0){
			//Master Server specific
			if (Network.isServer){
	    		Debug.Log("!Server registered the game at the masterserver.");
	    	// The host is listed under the gameName type, with a title such as "Player's game" for
	    	// playerName "Player".
	    	MasterServer.RegisterHost(gameName, PlayerPrefs.GetString("playerName") + "'s game");
			}
		}
	}


	public void Start()
	{
		if (PlayerPrefs.GetInt("SinglePlayer") == 1){
			((SpawnPrefab) gameObject.GetComponent(typeof(SpawnPrefab))).Bot_respawn();
		}
		if (Network.isServer){
			((SpawnPrefab) GetComponent(typeof(SpawnPrefab))).Moneybags_respawn();
		}
		else {
			SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
		}
	}


	public void OnGUI()
	{
		if (GUI.Button(new Rect(1, 20, 140, 20), "Disconnect")){
			// The 200 is the disconnect timeout in milliseconds.
			Network.Disconnect(200);
			// Loads the scene whose build index is one below the current one.
			Application.LoadLevel(Application.loadedLevel-1);
		}
	}


	public void OnServerInitialized()
	{
		SendMessage("Moneybags_respawn", SendMessageOptions.DontRequireReceiver);
		SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
	}


	public void OnDisconnectedFromServer()
	{
		// Only an enabled component sends the player back to scene 0 after the connection is lost.
		if (enabled){
			Application.LoadLevel(0);
		}
	}
}
