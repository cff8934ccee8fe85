/*
 * Holds scene references set in the inspector, such as the network and projectile managers,
 * effects, sounds, bases and respawn points, so other scripts can reach them through one object.
 * bot_shoot, for example, finds this object by the "Prefab_manager" tag.
 */
using System;
using UnityEngine;

[Serializable]
public class Manager_prefab : MonoBehaviour {
	public GameObject network_manager;
	public ParticleEmitter blood_splash;
	public GameObject Projectile_manager_obj;
	public GameObject baza;
	public Transform respawn_svoi;
	public Transform respawn_vragi;
	public GameObject explosion;
	public GameObject smoke;
	public GameObject blood;
	public AudioSource a_explos;
	public GameObject bomb;
	public GameObject explosion_mina;
	public AudioSource a_explos_mina;
	public GameObject baza_svoi;
	public GameObject baza_vragi;
	public GameObject cel;
	public GameObject rSv_2;
	public GameObject rSv_3;
	public GameObject rSv_4;
	public GameObject rVr_1;
	public GameObject rVr_2;
	public GameObject rVr_3;
	public GameObject rVr_4;
}
