/*
 * Mine that, when told to detonate over the network, plays an explosion effect and sound where it
 * stands. Awake takes both from the prefab manager.
 */
using System;
using UnityEngine;

[Serializable]
public class mina : MonoBehaviour
{
	public GameObject explosion;

	public AudioSource a_explos;

	public GameObject parent;

	public virtual void Awake()
	{
		Manager_prefab prefabManager = (Manager_prefab)GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
		explosion = prefabManager.explosion_mina;
		a_explos = prefabManager.a_explos_mina;
	}

	[RPC]
	public virtual void Detanate(bool kill)
	{
		// Only the owning peer, with kill set and a parent, credits the kill: 100 money and a
		// Bomb_kills count.
		if (kill && parent && networkView.isMine)
		{
			((FPSWalker)parent.GetComponent(typeof(FPSWalker))).scoreBoard_scr.LocalPlayerHasKilled(false);
			((FPSWalker)parent.GetComponent(typeof(FPSWalker))).baza.money += 100;
			PlayerPrefs.SetInt("Bomb_kills", PlayerPrefs.GetInt("Bomb_kills", 0) + 1);
		}
		explosion.transform.position = transform.position;
		explosion.particleEmitter.Emit();
		AudioSource.PlayClipAtPoint(a_explos.clip, gameObject.transform.position);
	}

	public virtual void Main()
	{
	}
}
