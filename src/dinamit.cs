/*
 * Networked explosive that, after Detanate's delay, plays effects on every client and runs
 * Damage's three overlap-sphere passes: destroying objects, damaging players and animats with kill
 * credit and achievements, then pushing rigidbodies. Start takes the explosion, blood and smoke
 * objects and the audio from the object tagged Prefab_manager, so those effects are shared scene
 * objects moved to each hit point and emitted, not spawned. RPCs mirror the ready flag, effects
 * and removals to other clients, and non-owned copies are made kinematic. Damage reads parent for
 * team checks and credit, so it must hold the thrower's object first.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class dinamit : MonoBehaviour
{
	public GameObject parent;
	public GameObject _model;
	public GameObject explosion;
	public float damage;
	public float _radius;
	public LayerMask destroy_layer;
	public LayerMask damage_layer;
	public LayerMask force_layer;
	private ParticleEmitter[] emiter;
	public float detan_time;
	public bool on_ready;
	public float power;
	public GameObject blood;
	private ParticleEmitter blood_emiter;
	public GameObject smoke;
	private ParticleEmitter smoke_emiter;
	public GameObject medickit;
	public AudioSource a_explos;
	public GameObject bomb;
	/// <summary>
	/// The masks are bit sets: 16384 selects layer 14, the layer Damage checks for item drops, 512
	/// selects layer 9 and 32768 layer 15.
	/// </summary>
	public dinamit()
	{
		damage = 38;
		_radius = 7;
		this.destroy_layer = 16384;
		this.damage_layer = 512;
		this.force_layer = 32768;
		detan_time = 4;
		power = 150;
	}
	
	public virtual void Start()
	{
		on_ready = false;
		if (!networkView.isMine) rigidbody.isKinematic = true;
		Manager_prefab manager = (Manager_prefab)GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
		explosion = manager.explosion;
		smoke = manager.smoke;
		a_explos = manager.a_explos;
		blood = manager.blood;
		bomb = manager.bomb;
		emiter = explosion.GetComponentsInChildren<ParticleEmitter>();
		blood_emiter = blood.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
		smoke_emiter = smoke.GetComponent(typeof(ParticleEmitter)) as ParticleEmitter;
	}
	
	/// <summary>
	/// Retags the object as bomb 0.4 seconds after the call.
	/// </summary>
	public virtual IEnumerator Wait_bomb()
	{
		yield return new WaitForSeconds(0.4f);
		gameObject.tag = "bomb";
	}
	
	public virtual void Visible(bool visible)
	{
		_model.renderer.enabled = visible;
	}
	
	[RPC]
	public virtual void e_emit()
	{
		explosion.transform.position = gameObject.transform.position;
		for (int i = 0;
		i < emiter.Length ; i++) 
		{
			emiter[i].Emit();
		}
	}
	
	[RPC]
	public virtual void b_emit(Vector3 pos)
	{
		blood.transform.position = pos;
		blood.transform.LookAt(pos);
		blood_emiter.Emit();
	}
	/// <summary>
	/// Random.Range with int bounds excludes the maximum, so type is 0 or 1 and each call spawns a
	/// bomb or a medkit with equal chance.
	/// </summary>
	public virtual void DropItem(Transform Item_tran)
	{
		int type = UnityEngine.Random.Range(0, 2);
		if (type == 0)
		{
			Network.Instantiate(bomb, Item_tran.position, Item_tran.rotation, 0);
		}
		else
		{
			if (type == 1)
			{
				Network.Instantiate(medickit, Item_tran.position, Item_tran.rotation, 0);
			}
		}
	}
	public virtual IEnumerator Damage()
	{
		// Uses half the radius, 3.5 by default. Each hit is removed on all clients through a
		// buffered RPC, which needs a NetworkView on the hit object.
		Collider[] colliders = Physics.OverlapSphere(transform.position, _radius / 2, destroy_layer);
		for (int i = 0;
		i < colliders.Length; i++) 
		{
			Collider hit = colliders[i];
			if (hit)
			{
				
				smoke.transform.position = hit.transform.position;
				smoke_emiter.Emit();
				if (hit.gameObject.layer == 14)
				{
					DropItem(hit.gameObject.transform);
				}
				networkView.RPC("Destroy_obj", RPCMode.AllBuffered, new object[]{((NetworkView)hit.gameObject.GetComponent(typeof(NetworkView))).viewID});
				
			}
		}
		int damage_proc;
		colliders = Physics.OverlapSphere(transform.position, _radius, damage_layer);
		for (int i = 0;
		i < colliders.Length; i++) 
		{
			Collider hit = colliders[i];
			if (hit)
			{
				// Multiplier on damage: 3 inside half the radius (114 with the default 38),
				// otherwise 2 (76).
				if (Vector3.Distance(hit.transform.position, transform.position)  < _radius / 2)
				{
					damage_proc = 3;
				}
				else
				{
					damage_proc = 2;
				}
				if (hit.gameObject.tag == "Player")
				{
					GameObject hitgo = hit.gameObject;
					float hit_life = ((FPSWalker)hitgo.GetComponent(typeof(FPSWalker))).life;
					// Compares current life against the hit to detect a kill. An enemy-layer kill
					// credits the thrower with 100 money; a same-layer kill of someone else costs
					// 100; killing oneself changes nothing. The victim gets the new life value,
					// not the damage.
					if (hit_life <= damage_proc * damage)
					{
						if (parent.layer != hitgo.layer)
						{
							((FPSWalker)parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(false);
							((FPSWalker)parent.GetComponent(typeof(FPSWalker))).baza.money += 100;
							PlayerPrefs.SetInt("Bomb_kills", (PlayerPrefs.GetInt("Bomb_kills", 0) + 1));
							// The unlock happens only when the saved kill count equals exactly 50.
							if (PlayerPrefs.GetInt("Bomb_kills", 0) == 50)
							{
								PlayerPrefs.SetInt("Bomberman", 1);
								((shooting)((FPSWalker)parent.GetComponent(typeof(FPSWalker))).gun.GetComponent(typeof(shooting))).achiv += "BOMBERMAN is unlock! ";
							}
						}
						else
						{
							if (parent != hitgo)
							{
								((FPSWalker)parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(true);
								((FPSWalker)parent.GetComponent(typeof(FPSWalker))).baza.money -= 100;
							}
						}
					}
					((FPSWalker)hitgo.GetComponent(typeof(FPSWalker))).networkView.RPC("GetDamage", RPCMode.All, new object[]{hit_life - damage_proc * damage});
				}
				else
				{
					if (hit.gameObject.tag == "animat")
					{
						// Only enemy-layer animats earn credit, and damage is applied by a direct
						// call instead of an RPC.
						if (parent.layer != hit.gameObject.layer && ((Animat)hit.gameObject.GetComponent(typeof(Animat))).life <= damage_proc * damage)
						{
							((FPSWalker)parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(false);
							((FPSWalker)parent.GetComponent(typeof(FPSWalker))).baza.money += 100;
							PlayerPrefs.SetInt("Bomb_kills", (PlayerPrefs.GetInt("Bomb_kills", 0) + 1));
							if (PlayerPrefs.GetInt("Bomb_kills", 0) == 50)
							{
								PlayerPrefs.SetInt("Bomberman", 1);
								((shooting)((FPSWalker)parent.GetComponent(typeof(FPSWalker))).gun.GetComponent(typeof(shooting))).achiv += "BOMBERMAN is unlock! ";
							}
						}
						((Animat)hit.gameObject.GetComponent(typeof(Animat))).GetDamage(damage_proc * damage);
					}
				}
				networkView.RPC("b_emit", RPCMode.All, new object[]{hit.transform.position});
			}
		}
		yield return null;
		yield return null;
		yield return null;
		colliders = Physics.OverlapSphere(transform.position, _radius, force_layer);
		for (int i = 0;
		i < colliders.Length; i++) 
		{
			Collider hit = colliders[i];
			if ((hit != null) && hit.rigidbody)
			{
				// Force reaches 5 units past the blast radius (12 by default), with an upward
				// modifier of 2.
				hit.rigidbody.AddExplosionForce(power, transform.position, _radius + 5, 2);
			}
		}
	}
	/// <summary>
	/// Waits detan_time, 4 seconds by default. The four-frame wait outlasts the three frames Damage
	/// yields, so its force pass runs before this object is removed, which would stop the
	/// coroutine.
	/// </summary>
	public virtual IEnumerator Detanate()
	{
		networkView.RPC("On_ready", RPCMode.Others, new object[]{});
		on_ready = true;
		yield return new WaitForSeconds(detan_time);
		networkView.RPC("e_emit", RPCMode.All, new object[]{});
		networkView.RPC("a_explos_f", RPCMode.All, new object[]{});
		StartCoroutine(Damage());
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		Network.RemoveRPCs(networkView.viewID);
		Network.Destroy(gameObject);
	}
	[RPC]
	public virtual void On_ready()
	{
		on_ready = true;
	}
	
	[RPC]
	public virtual void a_explos_f()
	{
		AudioSource.PlayClipAtPoint(a_explos.clip, gameObject.transform.position);
	}
	
	[RPC]
	public virtual void Destroy_obj(NetworkViewID ID)
	{
		// Resolves the object from the view ID sent by Damage.
		Destroy(NetworkView.Find(ID).gameObject);
	}
	
	/// <summary>
	/// Releases the held bomb: solid collider, physics on, no parent. Only the owning instance
	/// applies the throw force.
	/// </summary>
	[RPC]
	public virtual void Drop_nomine_bomb(Vector3 vec)
	{
		collider.isTrigger = false;
		rigidbody.isKinematic = false;
		transform.parent = null;
		if (networkView.isMine)
		{
			rigidbody.AddForce(vec);
		}
	}
	public virtual void Main()
	{
		on_ready = false;
	}
	
}
