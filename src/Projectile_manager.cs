/*
 * Simulates bullets as plain data instead of physics objects, moving them each fixed step and
 * drawing them through one particle emitter. Add_projectile queues a copy of a bullet. FixedUpdate
 * calls k_PROJECTILESSTEP, which ages, moves and line-casts every bullet, handles any hit, and
 * keeps the survivors for the next step. Update then rebuilds the emitter's particle array from
 * the live list, so each particle sits on its bullet. Main must run before the others, since it
 * caches the base script, the spark and blood transforms and the beam emitter they use.
 */
using System;
using UnityEngine;
using Array = UnityScript.Lang.Array;

[Serializable]
public class Projectile_manager : MonoBehaviour
{
	public Projectile_manager()
	{
		max_object_spped = 2000f;
		damage = 20f;
		projectiles_k = new Array();
	}

	/// <summary>
	/// Extra look-ahead speed: the linecast reaches this many units per second beyond the bullet's
	/// next position, along its heading.
	/// </summary>
	public float max_object_spped;

	public float damage;

	public GameObject baza;

	public baza_svoi baza_scr;

	/// <summary>
	/// Live bullets; after each non-empty step this is replaced by the survivors list.
	/// </summary>
	private Array projectiles_k;

	private Array life_projectiles;

	private Projectile temp_p;

	private Vector3 pos;

	private Vector3 Npos;

	public LayerMask Lmask;

	private RaycastHit hit;

	public GameObject sparks;

	private ParticleEmitter emiter;

	private ParticleEmitter[] sparks_emiters;

	private Transform sparkstransform;

	private Vector3 reflect_vec;

	public GameObject sparks_blood;

	private ParticleEmitter emiter_blood;

	private Transform sparkstransform_blood;

	private Vector3 reflect_vec_blood;

	public GameObject kinetic_beam_ps;

	private ParticleEmitter kinetic_beam_emiter;

	public Color kinetic_beam_color;

	public Particle[] kinetic_part_array;

	private int k_pl;

	private Particle k_part;

	private Projectile[] k_projectiles;

	private int i;

	private int k_l;

	private GameObject hitgo;

	private bool cameraDead;

	public virtual void Start()
	{
		sparks_emiters = sparks.GetComponentsInChildren<ParticleEmitter>();
	}

	/// <summary>
	/// Moves the spark object to the hit point and aims it along the bullet's velocity reflected
	/// about the surface normal, then fires every child emitter found in Start.
	/// </summary>
	public virtual void s_emit(Vector3 h_point, Vector3 vv, Vector3 nor)
	{
		sparkstransform.position = h_point;
		reflect_vec = Vector3.Reflect(vv, nor);
		sparkstransform.rotation = Quaternion.LookRotation(reflect_vec);
		foreach (ParticleEmitter sparks_emiter in sparks_emiters)
		{
			sparks_emiter.Emit();
		}
	}

	public virtual void s_emit_blood(Vector3 h_point, Vector3 vv, Vector3 nor)
	{
		sparkstransform_blood.position = h_point;
		reflect_vec_blood = Vector3.Reflect(vv, nor);
		sparkstransform_blood.rotation = Quaternion.LookRotation(reflect_vec_blood);
		emiter_blood.Emit();
	}

	public virtual void Add_projectile(Projectile proj)
	{
		// Stores a fresh copy, so later changes to the caller's object do not move the queued
		// bullet.
		projectiles_k.Add(new Projectile(proj.p_position, proj.p_velocity, proj.p_life, proj.p_s_life, proj.p_energy, proj.p_parent, proj.p_ismine));
	}

	public virtual void Update()
	{
		// With no bullets the emitter is emptied, so no particle flies on past its bullet.
		if (projectiles_k.length > 0)
		{
			// Each bullet becomes one particle taking its position, velocity and remaining life as
			// energy; the other particle fields keep the values set in Main.
			k_projectiles = (Projectile[])projectiles_k.ToBuiltin(typeof(Projectile));
			k_pl = k_projectiles.Length;
			kinetic_part_array = new Particle[k_pl];
			for (i = 0; i < k_pl; i++)
			{
				k_part.position = k_projectiles[i].p_position;
				k_part.velocity = k_projectiles[i].p_velocity;
				k_part.energy = k_projectiles[i].p_life;
				kinetic_part_array[i] = k_part;
			}
			kinetic_beam_emiter.particles = kinetic_part_array;
		}
		else
		{
			kinetic_beam_emiter.particles = new Particle[0];
		}
	}

	public virtual System.Collections.IEnumerator KillCamera(GameObject par)
	{
		// While cameraDead is set no second coroutine starts; the camera's rigidbody is left to
		// physics for four seconds and then frozen again.
		cameraDead = true;
		((FPSWalker)par.GetComponent(typeof(FPSWalker))).cameraDead = true;
		Camera.main.rigidbody.isKinematic = false;
		yield return new WaitForSeconds(4);
		Camera.main.rigidbody.isKinematic = true;
		cameraDead = false;
		((FPSWalker)par.GetComponent(typeof(FPSWalker))).cameraDead = false;
		((FPSWalker)par.GetComponent(typeof(FPSWalker))).Switch_Vid();
		PlayerPrefs.SetInt("Kill_Mihalkov", 1);
		((shooting)((FPSWalker)par.GetComponent(typeof(FPSWalker))).gun.GetComponent(typeof(shooting))).achiv += "KILL_MIHALKOV is unlock! ";
	}

	public virtual bool k_PROJECTILESSTEP()
	{
		// Returning false on an empty list makes FixedUpdate keep the list instead of taking an
		// old survivors list.
		if (projectiles_k.length == 0)
		{
			return false;
		}
		else
		{
			life_projectiles = new Array();
			k_projectiles = (Projectile[])projectiles_k.ToBuiltin(typeof(Projectile));
			k_l = k_projectiles.Length;
			for (i = 0; i < k_l; i++)
			{
				temp_p = k_projectiles[i];
				// A bullet whose life drops to zero or below is not carried over.
				temp_p.p_life -= Time.deltaTime;
				if (!(temp_p.p_life <= 0f))
				{
					pos = temp_p.p_position;
					Npos = pos + temp_p.p_velocity * Time.deltaTime;
					// The cast starts at the current point and ends past the next point by
					// max_object_spped times the step, so hits are found ahead of where the bullet
					// will land.
					if (Physics.Linecast(pos, Npos + temp_p.p_velocity.normalized * max_object_spped * Time.deltaTime, out hit, Lmask.value))
					{
						hitgo = hit.collider.gameObject;
						s_emit(hit.point, temp_p.p_velocity, hit.normal);
						// Only the local player's bullets push rigidbodies, can start the camera
						// death and deal damage; any bullet still makes sparks.
						if (temp_p.p_ismine)
						{
							if (hit.rigidbody != null)
							{
								hit.rigidbody.AddForceAtPosition(temp_p.p_velocity.normalized * temp_p.p_energy, hit.point, ForceMode.Force);
							}
							if (hitgo.tag == "MainCamera" && !cameraDead && temp_p.p_parent != null)
							{
								StartCoroutine(KillCamera(temp_p.p_parent));
							}
						}
						if (hitgo.layer == 9 || hitgo.layer == 10)
						{
							if (temp_p.p_ismine && hitgo.tag == "Player")
							{
								float hit_life = ((FPSWalker)hitgo.GetComponent(typeof(FPSWalker))).life;
								// A kill counts when the target's life is at most the bullet's
								// energy: life 30 hit by energy 20 leaves 10 and no kill, while
								// life 20 is killed. A kill on another layer earns 100 money and a
								// Shoot_kills count; on the same layer, if the target is not the
								// shooter, it costs 100. Hitting oneself gives neither.
								if (!(hit_life > temp_p.p_energy) && temp_p.p_parent != null)
								{
									if (temp_p.p_parent.layer != hitgo.layer)
									{
										((FPSWalker)temp_p.p_parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(false);
										baza_scr.money += 100;
										PlayerPrefs.SetInt("Shoot_kills", PlayerPrefs.GetInt("Shoot_kills", 0) + 1);
									}
									else if (temp_p.p_parent != hitgo)
									{
										((FPSWalker)temp_p.p_parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(true);
										baza_scr.money -= 100;
									}
								}
								// The new life is sent to every peer by RPC and can go below zero:
								// life 20 hit by energy 30 sends -10.
								hitgo.networkView.RPC("GetDamage", RPCMode.All, hit_life - temp_p.p_energy);
							}
							else if (temp_p.p_ismine && hitgo.tag == "animat")
							{
								if (temp_p.p_parent && temp_p.p_parent.layer != hitgo.layer && !(((Animat)hitgo.GetComponent(typeof(Animat))).life > temp_p.p_energy))
								{
									((FPSWalker)temp_p.p_parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(false);
									baza_scr.money += 100;
									PlayerPrefs.SetInt("Shoot_kills", PlayerPrefs.GetInt("Shoot_kills", 0) + 1);
								}
								((Animat)hitgo.GetComponent(typeof(Animat))).GetDamage(temp_p.p_energy);
							}
							// Blood is shown for any hit on these two layers, whoever fired.
							s_emit_blood(hit.point, temp_p.p_velocity, hit.normal);
						}
					}
					else
					{
						// Bullets that hit anything are dropped; only misses move on and survive.
						temp_p.p_position = Npos;
						life_projectiles.Add(temp_p);
					}
				}
			}
			return true;
		}
	}

	public virtual void FixedUpdate()
	{
		if (k_PROJECTILESSTEP())
		{
			projectiles_k = life_projectiles;
		}
	}

	public virtual void Main()
	{
		baza_scr = (baza_svoi)baza.GetComponent(typeof(baza_svoi));
		sparkstransform = sparks.transform;
		emiter_blood = sparks_blood.particleEmitter;
		sparkstransform_blood = sparks_blood.transform;
		kinetic_beam_emiter = kinetic_beam_ps.particleEmitter;
		// Shared particle template: Update overwrites position, velocity and energy for each
		// bullet but keeps this size and start energy.
		k_part.size = 0.333f;
		k_part.energy = 1f;
		k_part.startEnergy = 1f;
	}
}
