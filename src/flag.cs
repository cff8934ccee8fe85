/*
 * Networked money bag that reports when it enters or leaves either base and can be carried or
 * dropped. Trigger events send buffered RPCs, so players who join later also receive the latest
 * state. The base's Moneybag_Enter is told which base was touched and whether the bag entered or
 * left. GetBag and PutBag switch the bag between riding on a gun and free physics.
 */
using System;
using UnityEngine;

[Serializable]
public class flag : MonoBehaviour
{
	public flag()
	{
		tached = false;
		collect_svoi = false;
		collect_vragi = false;
	}

	public bool tached;

	public bool collect_svoi;

	public bool collect_vragi;

	private baza_svoi baza;

	public virtual void Start()
	{
		Manager_prefab prefabManager = (Manager_prefab)GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
		baza = (baza_svoi)prefabManager.baza.GetComponent(typeof(baza_svoi));
	}

	public virtual System.Collections.IEnumerator Wait_flag()
	{
		// Retags the object as flag one second after the coroutine starts.
		yield return new WaitForSeconds(1);
		gameObject.tag = "flag";
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "baza_svoi")
		{
			networkView.RPC("Collect", RPCMode.AllBuffered, true);
			baza.networkView.RPC("Moneybag_Enter", RPCMode.AllBuffered, true, true);
		}
		else if (other.gameObject.tag == "baza_vragi")
		{
			networkView.RPC("Collect", RPCMode.AllBuffered, false);
			baza.networkView.RPC("Moneybag_Enter", RPCMode.AllBuffered, false, true);
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "baza_svoi")
		{
			baza.networkView.RPC("Moneybag_Enter", RPCMode.AllBuffered, true, false);
			networkView.RPC("AnCollect", RPCMode.AllBuffered);
		}
		else if (other.gameObject.tag == "baza_vragi")
		{
			baza.networkView.RPC("Moneybag_Enter", RPCMode.AllBuffered, false, false);
			networkView.RPC("AnCollect", RPCMode.AllBuffered);
		}
	}

	[RPC]
	public virtual void Collect(bool svoi)
	{
		// At most one of the two collect flags is ever set.
		if (svoi)
		{
			collect_svoi = true;
			collect_vragi = false;
		}
		else
		{
			collect_svoi = false;
			collect_vragi = true;
		}
	}

	[RPC]
	public virtual void AnCollect()
	{
		collect_svoi = false;
		collect_vragi = false;
	}

	[RPC]
	public virtual void GetBag(NetworkViewID gunID)
	{
		Transform gun = NetworkView.Find(gunID).transform;
		// Kinematic and trigger, so the bag follows the gun's transform without colliding; it is
		// snapped to the gun's position and then parented to it.
		tached = true;
		rigidbody.isKinematic = true;
		collider.isTrigger = true;
		transform.position = gun.position;
		transform.parent = gun;
	}

	[RPC]
	public virtual void PutBag(Vector3 vec)
	{
		// Physics is restored before the force is added, so the throw takes effect.
		rigidbody.isKinematic = false;
		tached = false;
		collider.isTrigger = false;
		transform.parent = null;
		rigidbody.AddForce(vec);
	}

	public virtual void Main()
	{
	}
}
