using UnityEngine;


[System.Serializable]
public class ColectFlag_bot : MonoBehaviour
	{
	
	//позиция руки игрока
		public GameObject gunpoint;
	
	//	тук переменная что у игрока уже есть флаг, нужна чтобы другой флаг не цеплял.
	public bool flag_on;
	

	public virtual void  OnTriggerEnter (Collider col ){
		if (this.flag_on) {	
			// Layer 10 scores at baza_svoi and layer 9 at baza_vragi; only bots carrying a flag
			// reach this check.
			if ((this.gameObject.layer == 10) && (col.gameObject.tag=="baza_svoi")
				|| (this.gameObject.layer == 9) && (col.gameObject.tag=="baza_vragi")) {
			//	 добавлен флаг грусти бота, при успешном действии он его некоторое время грустит
				(this.GetComponent(typeof (Animat)) as Animat).StartCoroutine((this.GetComponent(typeof (Animat)) as Animat).Stay());
			
			//	выкидуем флаг.
				(this.gunpoint.GetComponent(typeof (bot_shoot)) as bot_shoot).Drop();
			
			//	после успешного сброса флага бот больше не пытается его достать и пытается пройти в другую точку.
				(this.GetComponent(typeof (Animat)) as Animat).Take_cel();
			this.flag_on = false;
			}
		}
		
		// Each team triggers only the other team's mines: layer 10 on 13, layer 9 on 12.
		if ((this.gameObject.layer == 10) && (col.gameObject.layer == 13)
			|| (this.gameObject.layer == 9) && (col.gameObject.layer == 12)) {
		//	бот наступил на мину противника.
			(col.gameObject.GetComponent(typeof (mina)) as mina).Detanate(false);
			((Animat) this.GetComponent(typeof (Animat))).onmina=true;
		//	как и любое попадание урон получается в 20 единиц жизни
			(this.GetComponent(typeof (Animat)) as Animat).GetDamage(20);
			// Buffered RPCs are removed before the networked destroy so late joiners do not
			// rebuild the mine.
			Network.RemoveRPCs((col.gameObject.GetComponent(typeof(NetworkView)) as NetworkView).viewID);
			Network.Destroy(col.gameObject);
		} 
	}
	

	public virtual void  OnControllerColliderHit ( ControllerColliderHit hit  ){
	//	подбираем флаг, если у бота его ещё нет.
		if (!flag_on && hit != null) {
			if (hit.gameObject.tag == "flag") {
				flag flag_script = hit.gameObject.GetComponent(typeof (flag)) as flag;
				// A flag already carried or already collected by its own side cannot be picked up.
				if (!flag_script.tached && ! flag_script.collect_svoi) {
					flag_script.tached = true;
					this.flag_on = true;
					// Kinematic and trigger so the carried flag follows the gunpoint without
					// physics or blocking the bot.
					hit.rigidbody.isKinematic = true;
					hit.collider.isTrigger = true;
				//	ставим флаг спереди бота
					hit.gameObject.transform.position = gunpoint.transform.position;
					hit.gameObject.transform.rotation = gunpoint.transform.rotation;
					hit.gameObject.transform.parent = gunpoint.transform;
					(this.gunpoint.GetComponent(typeof (bot_shoot)) as bot_shoot).flag_on = true;
					(this.gunpoint.GetComponent(typeof (bot_shoot)) as bot_shoot).fire = false;
					(this.gunpoint.GetComponent(typeof (bot_shoot)) as bot_shoot).flag_go = hit.gameObject;
				}
			}
		}
	}
	
	
	public virtual void  Main () {
	}
}
