/*
 * Spawns the match's participants. A client that finishes loading the level asks the server for a
 * side. The server picks the side from its connection count and broadcasts it. Each client that
 * has not spawned yet then network-instantiates its player at that side's respawn point and turns
 * the main camera. Moneybags_respawn spawns four money bags plus a svoi-side player, and
 * Bot_respawn creates seven bots split between the sides. The svoi and initplayer fields carry
 * state between these RPC steps.
 */
using UnityEngine;
using System;

[Serializable]
public class SpawnPrefab : MonoBehaviour
{

    public GameObject playerPrefab;
    public Transform respawn_svoi;
    public Transform respawn_vragi;
    private GameObject clone;
    public GameObject moneybag_obj;
    public Transform moneybag_resp1;
    public Transform moneybag_resp2;
    public Transform moneybag_resp3;
    public Transform moneybag_resp4;
    /// <summary>
    /// Side chosen by Send_count and received in Re; true selects respawn_svoi, false selects
    /// respawn_vragi.
    /// </summary>
    private bool svoi;
    /// <summary>
    /// Guards Inst_player so each peer spawns its player at most once, even though Re reaches every
    /// client.
    /// </summary>
    public bool initplayer;
    public GameObject bots;
    public Transform bots2;
    
    
    private Manager_prefab prefab_manager;
    
    private Animat clone_anim;
    private GameObject clonetext;
    public GameObject name_green_text;
    public GameObject name_red_text;
    /// <summary>
    /// Reads clone, clone_anim and prefab_manager, so callers must set these first. The sides are
    /// mirrored. A svoi bot sits on layer 10 with enemy_layer 512 (1 &lt;&lt; 9), and an enemy bot
    /// sits on layer 9 with 1024 (1 &lt;&lt; 10). Each bot therefore targets the other side's
    /// layer, and its own and enemy bases are swapped to match.
    /// </summary>
    public virtual void Bot_pref(bool svoi)
    {
        if(svoi)
        {
            this.clone.layer = 10;
            this.clone_anim.enemy_layer = 512;
            this.clone_anim.baza_svoi = this.prefab_manager.baza_svoi;
            this.clone_anim.baza_vragi = this.prefab_manager.baza_vragi;
            // The label is spawned at the bot's position and shows the bot's name. NameText is
            // later given the bot's transform as its target.
            this.clonetext = (GameObject)GameObject.Instantiate(this.name_green_text, this.clone.transform.position, this.name_green_text.transform.rotation);
            this.clonetext.GetComponent<TextMesh>().text = this.clone.name;
            // The bot itself, not its label, is turned to Euler (90, 0, 0), and the same happens
            // on both sides.
            Vector3 v = new Vector3(90, 0, 0);
            Quaternion q = this.clone.transform.rotation;
            q.eulerAngles = v; 
            this.clone.transform.rotation = q;

        }
        else
        {
            this.clone.layer = 9;
            this.clone_anim.enemy_layer = 1024;
            this.clone_anim.baza_svoi = this.prefab_manager.baza_vragi;
            this.clone_anim.baza_vragi = this.prefab_manager.baza_svoi;
            this.clonetext = (GameObject)GameObject.Instantiate(this.name_red_text, this.clone.transform.position, this.name_red_text.transform.rotation);
            this.clonetext.GetComponent<TextMesh>().text = this.clone.name;
            Vector3 v = new Vector3(90, 0, 0);
            Quaternion q = this.clone.transform.rotation;
            q.eulerAngles = v; 
            this.clone.transform.rotation = q;
        }
        
        this.clonetext.GetComponent<NameText>()._target_tran = this.clone.transform;
    }
   
   public virtual void Bot_respawn()
    {
        // The manager is looked up by tag on every call. It must exist, because Bot_pref reads its
        // bases.
        this.prefab_manager = (Manager_prefab)GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
        // Three svoi bots go to rSv_2 through rSv_4 and four enemy bots to rVr_1 through rVr_4.
        // They use plain Instantiate, so they exist only on this peer. Each clone and its Animat
        // are stored in fields before Bot_pref runs.
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rSv_2.transform.position, this.prefab_manager.rSv_2.transform.rotation);
        this.clone.name = "Bot_g2";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rSv_2;
        this.Bot_pref(true);
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rSv_3.transform.position, this.prefab_manager.rSv_3.transform.rotation);
        this.clone.name = "Bot_g3";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rSv_3;
        this.Bot_pref(true);
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rSv_4.transform.position, this.prefab_manager.rSv_4.transform.rotation);
        this.clone.name = "Bot_g4";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rSv_4;
        this.Bot_pref(true);
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rVr_1.transform.position, this.prefab_manager.rVr_1.transform.rotation);
        this.clone.name = "Bot_v1";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rVr_1;
        this.Bot_pref(false);
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rVr_2.transform.position, this.prefab_manager.rVr_2.transform.rotation);
        this.clone.name = "Bot_v2";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rVr_2;
        this.Bot_pref(false);
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rVr_3.transform.position, this.prefab_manager.rVr_3.transform.rotation);
        this.clone.name = "Bot_v3";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rVr_3;
        this.Bot_pref(false);
        this.clone = (GameObject)GameObject.Instantiate(this.bots, this.prefab_manager.rVr_4.transform.position, this.prefab_manager.rVr_4.transform.rotation);
        this.clone.name = "Bot_v4";
        this.clone_anim = (Animat)this.clone.GetComponent(typeof(Animat));
        this.clone_anim.respawn = this.prefab_manager.rVr_4;
        this.Bot_pref(false);
    }
    public virtual void Moneybags_respawn()
    {
        // Each bag is network-instantiated in group 0, and its flag component is enabled only on
        // this peer.
        GameObject mon = (GameObject)Network.Instantiate(this.moneybag_obj, this.moneybag_resp1.position, this.moneybag_resp1.rotation, 0);
        ((flag)mon.GetComponent(typeof(flag))).enabled = true;
        mon = (GameObject)Network.Instantiate(this.moneybag_obj, this.moneybag_resp2.position, this.moneybag_resp2.rotation, 0);
        ((flag)mon.GetComponent(typeof(flag))).enabled = true;
        mon = (GameObject)Network.Instantiate(this.moneybag_obj, this.moneybag_resp3.position, this.moneybag_resp3.rotation, 0);
        ((flag)mon.GetComponent(typeof(flag))).enabled = true;
        mon = (GameObject)Network.Instantiate(this.moneybag_obj, this.moneybag_resp4.position, this.moneybag_resp4.rotation, 0);
        ((flag)mon.GetComponent(typeof(flag))).enabled = true;
        // This peer's own player spawns at respawn_svoi. Set_layer is sent AllBuffered with side
        // true and the saved name (empty if none), so peers connecting later also receive it.
        GameObject clone = (GameObject)Network.Instantiate(this.playerPrefab, this.respawn_svoi.position, this.transform.rotation, 0);
        clone.networkView.RPC("Set_layer", RPCMode.AllBuffered, new object[]
                                                            {
                                                                true,
                                                                PlayerPrefs.GetString("playerName", string.Empty)
                                                            });
        // An Euler x of 90 points the camera straight down; the y value sets which way the
        // top-down view faces.
        Vector3 v = new Vector3(90, 0, 0);
        Quaternion q = Camera.main.transform.rotation;
        q.eulerAngles = v; 
        Camera.main.transform.rotation = q;
    }

    public virtual void OnNetworkLoadedLevel()
    {
        // Only clients ask, and the server's Send_count decides the side.
        if (Network.isClient)
            this.networkView.RPC("Send_count", RPCMode.Server, new object[] {});
    }

    public virtual void Inst_player()
    {
        GameObject clone = null;
        if (!this.initplayer)
        {
            // The enemy side spawns at respawn_vragi with the camera yawed 180 degrees. The svoi
            // side spawns at respawn_svoi with yaw 0. Both send their side and saved name through
            // buffered Set_layer.
            if (!this.svoi)
            {
                clone = (GameObject)Network.Instantiate(this.playerPrefab, this.respawn_vragi.position, this.transform.rotation, 0);
                Vector3 v = new Vector3(90, 180, 0);
                Quaternion q = Camera.main.transform.rotation;
                q.eulerAngles = v; 
                Camera.main.transform.rotation = q;
                clone.networkView.RPC("Set_layer", RPCMode.AllBuffered, new object[]
                                                                    {
                                                                        false,
                                                                        PlayerPrefs.GetString("playerName", string.Empty)
                                                                    });
            }
            else
            {
                clone = (GameObject)Network.Instantiate(this.playerPrefab, this.respawn_svoi.position, this.transform.rotation, 0);
                clone.networkView.RPC("Set_layer", RPCMode.AllBuffered, new object[]
                                                                    {
                                                                        true,
                                                                        PlayerPrefs.GetString("playerName", string.Empty)
                                                                    });
                Vector3 v = new Vector3(90, 0, 0);
                Quaternion q = Camera.main.transform.rotation;
                q.eulerAngles = v; 
                Camera.main.transform.rotation = q;
            }
            // Set after spawning so later Re calls on this peer do nothing.
            this.initplayer = true;
        }
    }

    [RPC]
    public virtual void Send_count()
    {
        // The side alternates with the count of connections plus one. One client gives 2, a power
        // of two, so svoi is false. Two clients give 3, so svoi is true. Three clients give 4, so
        // svoi is false again.
        if (!Mathf.IsPowerOfTwo(Network.connections.Length + 1))
            this.svoi = true;
        else
            this.svoi = false;
        // The choice goes to every other peer, not just the requester. Clients that have already
        // spawned ignore it because of initplayer.
        this.networkView.RPC("Re", RPCMode.Others, new object[]
                                                       {
                                                           this.svoi
                                                       });
    }

    [RPC]
    public virtual void Re(bool sv)
    {
        // Stores the side sent by the server, then spawns unless this peer already has.
        this.svoi = sv;
        this.Inst_player();
    }

    public virtual void Main()
    {
        // Clears the spawn guard so Inst_player can run once.
        this.initplayer = false;
    }
}
