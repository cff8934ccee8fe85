using UnityEngine;

using System.Collections;
using System.Collections.Generic;

//	турель, может стрелять по тем кого видит, не умеет ходить нихера, 
	//	скорость полета настрла на неуязвимоть от оружия ближнего боя. пока не проверим не успокоемся)
	[System.Serializable]
public class Turial : MonoBehaviour
	{
	//	трансформа турели
	private Transform gtransform;
	
	//	ссылка на менеджер снарядов
	public GameObject Projectile_manager_obj;
	//	 скрипт менеджера снарядов
	private Projectile_manager Projectile_manager_script;
	
	//	скорость седора.
	public float speed = 1000;
	private Vector3 Pvelocity;
	
	//	признак стрельбы
	public bool fire;
	//	разброс в полете
	public float rnd = 10;
	
	//	последнее положение прицла.
	private Quaternion original_rotaion;
	private  Projectile projectile;
	
	//	врема жизни сета
	public float p_life = 3;
	
	//	не используется, хватит и трансформы.
	public GameObject parent;
	
	//	урон от снаряда.
	public float damage = 20;
	
	//	ссылка на источник звука выстрела
	public AudioSource a_shoot;
	
	//	жизнь турели
	public float life = 400;
	
	//	признак "сдох..."
	public bool dead;
	
	//	радиус видимости.
	public float radius_see = 10;
	
	//	слой врагов и слой препятствий.
	public LayerMask enemy_layer;
	public LayerMask Radar_layer;
	
	[RPC]
	 public virtual void  _Start (){
		// The turret switches itself on and starts its loop.
		gameObject.active = true;
		this.dead = false;
		this.fire = false;
		this.life = 400;
		StartCoroutine(this._Update());
	}
	
	public virtual void  Start (){
		this._Start();
	}
	
	[RPC]
	 public virtual void  GetDamage ( float damage  ){
		this.life = this.life - damage;
		// Death at zero or below stops sound and firing and hides the turret; dead also ends
		// _Update.
		if (this.life <= 0) {
			this.dead = true;
			this.a_shoot.Stop();
			this.fire = false;
		//	 пока что девать труп некуда -турель должна улетать и больше себя не проявлять 
			gameObject.active = false;
		}
	}
	
	
	///////////////Взор
	public virtual void  Look_around (){
		float distance_to_enemy_target = this.radius_see + 1;
		Collider enemy = null;
		Collider[] enemies = Physics.OverlapSphere(transform.position, radius_see, this.enemy_layer);
		foreach (Collider el in enemies) {
			if (el && !Physics.Linecast(transform.position, el.transform.position,this.Radar_layer) && !(distance_to_enemy_target <= Vector3.Distance(transform.position, el.transform.position))) {
				distance_to_enemy_target = Vector3.Distance(transform.position, el.transform.position);
				enemy = el;
			}
		}
		// radius_see + 1 is the "no target" sentinel; any visible enemy is nearer.
		if (distance_to_enemy_target < this.radius_see + 1) {
			transform.LookAt(enemy.transform);
			
			// Fire is started only when firing turns on, so only one loop runs.
			if (!this.fire) {
				this.fire = true;
				this.StartCoroutine(this.Fire());
			}
		}
		else 
			{
			fire = false;
		}
	}
		
		
		
		
	//	основной цикл работы.	
		public virtual IEnumerator _Update (){
		while (!this.dead) {
			this.Look_around();
			yield return new WaitForSeconds(0.1F);
		}
	}
	
	
	//	стрельба
		public virtual IEnumerator Fire (){
		while (fire) {
			if (! a_shoot.isPlaying) a_shoot.Play();			
			
			// разброс будущей траектории седора в градусах а потом все 
			original_rotaion = gtransform.rotation;

			// Rolls the turret a random whole -90..89° about its forward axis, then yaws by up to
			// ±rnd, spreading shots in a cone.
			gtransform.RotateAround(gtransform.position,gtransform.forward,Random.Range(-90, 90));

			gtransform.Rotate (new Vector3(0, Random.Range(-rnd, rnd), 0));
					
			//	собираем снаряд
			this.projectile.p_position = gtransform.position;
			// Pvelocity is (0, 0, speed) in local space, so shots leave along the scattered
			// forward axis at speed 1000.
			this.projectile.p_velocity = gtransform.TransformDirection (Pvelocity);
			this.projectile.p_life = p_life;
			this.projectile.p_s_life = p_life;
			this.projectile.p_energy = damage;
			this.projectile.p_ismine = Network.isServer;
			
			//	передаем менеджеру снарядов
			this.Projectile_manager_script.Add_projectile(projectile);
			
			//	возвращаем позицию
			gtransform.rotation = original_rotaion;
			
			//	0.08 -скорострелочность турели
				yield return new WaitForSeconds(0.08f); 
		}
		this.a_shoot.Stop();
	}
	
	//	чтож на то оно и входная точка что у нас тут есть.
	public virtual void  Main (){
		
		//	кореневая позиция.
		gtransform = transform;
		
		//	получаем скрипт менеджера снарядов
		Projectile_manager_script = (Projectile_manager) Projectile_manager_obj.GetComponent(typeof (Projectile_manager));
		
		//	создаем вектор скорости седа.
		Pvelocity += new Vector3(0, 0, speed);		
		
		projectile = new Projectile();
	}
		
}
