/*
 * Handles what the local player's character touches: mines entered as triggers deal damage and are
 * removed from the network, while medkits, money-bag flags and bombs are picked up through
 * controller collisions. Effects reach other peers through RPCs on this object, the gun point, the
 * flag or the mine. Start disables the component on every peer except the owner. Before any
 * contact, FPSWalker must be set by Start and the AudioSource by Main.
 */
using UnityEngine;
using System;

[Serializable]
public class ColectFlag : MonoBehaviour
{

    public GameObject gunpoint;
    public bool flag_on;
    private FPSWalker fpswalker;
    private AudioSource _audio;
    /// <summary>
    /// Damage dealt per mine. The constructor sets 40, but a value serialized in the inspector
    /// replaces it.
    /// </summary>
    public float mina_damage;

    public ColectFlag()
    {
        this.mina_damage = 40f;
    }

    public virtual void Start()
    {
        // Disabling the component on non-owning peers means only the owner reacts to contacts and
        // sends the RPCs below.
        if (this.networkView.isMine)
            this.fpswalker = (FPSWalker)this.GetComponent(typeof(FPSWalker));
        else
            this.enabled = false;
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        // Detanate gets true when the hit kills: with life 40 and damage 40, 40 > 40 is false, so
        // true is sent.
        if (col.gameObject.tag == "mina")
        {
            ((mina)col.gameObject.GetComponent(typeof(mina))).networkView.RPC("Detanate", RPCMode.All, !(this.fpswalker.life > this.mina_damage));
            this.fpswalker.onmina = true;
            // GetDamage receives the new absolute life rather than the damage, for example 100 -
            // 40 = 60.
            this.networkView.RPC("GetDamage", RPCMode.All, this.fpswalker.life - this.mina_damage);
            // The mine's buffered RPCs are cleared, so peers joining later do not replay them for
            // a destroyed object.
            Network.RemoveRPCs(((NetworkView)col.gameObject.GetComponent(typeof(NetworkView))).viewID);
            Network.Destroy(col.gameObject);
        }
    }

    public virtual void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit != null && hit.gameObject.tag == "medickit")
        {
            Network.Destroy(hit.gameObject);
            Network.RemoveRPCs(((NetworkView)hit.gameObject.GetComponent(typeof(NetworkView))).viewID);
            this._audio.Play();
            this.networkView.RPC("GetLife", RPCMode.All, 50f);
        }
        // Flag and bomb pickups are skipped while a flag is carried; nothing in this class clears
        // flag_on again.
        if (!this.flag_on && hit != null)
        {
            if (hit.gameObject.tag == "flag")
            {

                flag mon = (flag)hit.gameObject.GetComponent(typeof(flag));
                // tached marks a flag as already taken, so a later player touching it gets
                // nothing.
                if (!mon.tached)
                {
                    mon.tached = true;
                    this._audio.Play();
                    this.flag_on = true;
                    ((shooting)this.gunpoint.GetComponent(typeof(shooting))).flag_on = true;
                    ((shooting)this.gunpoint.GetComponent(typeof(shooting))).flag_go = hit.gameObject;
                    this.gunpoint.networkView.RPC("Hide_gun", RPCMode.All, new object[0]);
                    // GetBag tells the flag the view ID of this player's gun.
                    hit.gameObject.networkView.RPC("GetBag", RPCMode.All, new object[] { this.fpswalker.gun.networkView.viewID });

                }
            }
            else
                if (hit.gameObject.tag == "bomb")
                {
                    this._audio.Play();
                    dinamit bomb = (dinamit)hit.gameObject.GetComponent(typeof(dinamit));
                    shooting pl_shooting = (shooting)this.gunpoint.GetComponent(typeof(shooting));
                    // A bomb that is not on_ready is a plain pickup: count_bomb goes up by one and
                    // the bomb is removed. An on_ready bomb replaces the held clone_bomb only if
                    // none is held or the held one is not on_ready. Otherwise only the sound
                    // plays.
                    if (!bomb.on_ready)
                    {
                        pl_shooting.count_bomb++;
                        Network.RemoveRPCs(((NetworkView)hit.gameObject.GetComponent(typeof(NetworkView))).viewID);
                        Network.Destroy(hit.gameObject);
                    }
                    else
                    {
                        if (!pl_shooting.clone_bomb || !((dinamit)pl_shooting.clone_bomb.GetComponent(typeof(dinamit))).on_ready)
                        {
                            if (pl_shooting.clone_bomb)
                            {
                                Network.RemoveRPCs(((NetworkView)pl_shooting.clone_bomb.GetComponent(typeof(NetworkView))).viewID);
                                Network.Destroy(pl_shooting.clone_bomb);
                            }
                            pl_shooting.clone_bomb = hit.gameObject;
                            pl_shooting.Take_bomb();
                        }

                    }
                   
                }
        }
    }

    public virtual void Main()
    {
        this._audio = (AudioSource)this.GetComponent(typeof(AudioSource));
    }
}
