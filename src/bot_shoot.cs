/*
 * Drives a bot's gun. Fire adds a projectile to the shared Projectile_manager every 0.08 seconds
 * while fire is set, no flag is carried and no reload is under way, and it starts Reload when ammo
 * runs out. Put_mins lays one mine per second while critic_life holds and mines are left, and Drop
 * releases a carried flag. Fire needs Main to have run first, because Main caches the transform,
 * sets the forward velocity and creates the projectile record that Fire fills.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class bot_shoot : MonoBehaviour {
	private Transform gtransform;
	public GameObject  Projectile_manager_obj;
	private Projectile_manager Projectile_manager_script;
	public float speed = 1000;
	public bool fire;
	public float rnd = 10;
	private Vector3 Pvelocity;
	private Quaternion original_rotaion;
	private Projectile projectile;
	private float low_live;
	private GameObject clone;
	public float life = 3;
	public float damage = 20;
	public bool flag_on;
	public GameObject flag_go;
	public int count_mins = 1;
	public bool critic_life;
	public GameObject mins;
	public AudioSource a_shoot;
	public GameObject father;

	public int ammo = 50;
	public int full_ammo = 50;
	public bool reload;

	public IEnumerator Put_mins()
	{
		while (critic_life){
			if (count_mins > 0){
                // Network.Instantiate in group 0 places the mine 0.8 units below the bot on every
                // peer.
                clone = (GameObject) Network.Instantiate(mins, transform.position - new Vector3(0, 0.8f, 0), transform.rotation, 0);
				// The mine's layer follows the owner's layer: layer 9 gives layer 13, and any
				// other layer gives layer 12.
				if (father.layer == 9){
					clone.layer = 13;
				} else {
					clone.layer = 12;
				}
				count_mins -= 1;
			}
			yield return new WaitForSeconds(1);
		}
	}


	public void Start()
	{
		// Start needs an object tagged "Prefab_manager" that carries a Manager_prefab component,
		// or the lookup fails.
		Manager_prefab manager = (Manager_prefab) GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
		Projectile_manager_obj = manager.Projectile_manager_obj;
		Projectile_manager_script = (Projectile_manager) Projectile_manager_obj.GetComponent(typeof(Projectile_manager));
	}


	/// <summary>
	/// Setting reload ends the Fire loop at its next check; ammo refills after 2 seconds, and
	/// clearing fire lets Animat start the next burst.
	/// </summary>
	public IEnumerator Reload()
	{
		reload = true;
		a_shoot.Stop();
		yield return new WaitForSeconds(2);
		ammo = full_ammo;
		reload = false;
		fire = false;
	}


	public void Drop()
	{
		((flag) flag_go.GetComponent(typeof(flag))).tached = false;
		// Turning physics back on and unparenting the flag lets it fall free, and it is pushed
		// with a force of 150 along the bot's forward direction.
		flag_go.rigidbody.isKinematic = false;
		flag_go.collider.isTrigger = false;
		flag_go.rigidbody.AddForce(transform.TransformDirection(Vector3.forward*150));
		flag_go.transform.parent = null;
		flag_on = false;
	}


	public IEnumerator Fire()
	{
		while (fire && !flag_on && !reload)
		{
			if (!a_shoot.isPlaying){
				a_shoot.Play();
			}
			original_rotaion = gtransform.rotation;
			// The gun is rolled by a random -90 to 89 degrees about its forward axis and then
			// yawed by up to rnd degrees, which spreads the shots.
			gtransform.RotateAround(gtransform.position, gtransform.forward, UnityEngine.Random.Range(-90, 90));
			gtransform.Rotate(new Vector3(0, UnityEngine.Random.Range(-rnd, rnd), 0));

			projectile.p_position = gtransform.position;
			projectile.p_velocity = gtransform.TransformDirection(Pvelocity);
			projectile.p_life = life;
			projectile.p_s_life = life;
			projectile.p_energy = damage;
			projectile.p_parent = null;
			projectile.p_ismine = true;
			
			Projectile_manager_script.Add_projectile(projectile);
			ammo -= 1;
						
			// Restoring the rotation stops the spread from building up over the shots.
			gtransform.rotation = original_rotaion;
			// With 50 rounds a burst lasts about 4 seconds; Reload then sets reload, and the loop
			// stops at its next check.
			if (ammo <= 0){
				StartCoroutine(Reload());
			}
			yield return new WaitForSeconds(0.08f);
		}
		a_shoot.Stop();
	}


	public void Main()
	{
		gtransform = transform;
				// The velocity points along local z at speed, and Fire turns it into world space
				// for each shot.
				Pvelocity += new Vector3(0, 0, speed);
				projectile = new Projectile();
	}
}
