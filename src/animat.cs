using UnityEngine;

[System.Serializable]
public class Animat : MonoBehaviour
	{
	//	непосредственно сама модель, с анимацирей и приметивом
	public GameObject _model;
	private GameObject _spinaup;
	// ссылка на рагдол менеджер
	public GameObject ragdol_manager;
	//	цель на карте, к выбору из базы склада или вражеской базы
	public GameObject cel;
	//	наше оружие всегда смотрит на перца
	public GameObject gun;
	// скрипт этого оружия, ща будит управлять стрельбой
	private  bot_shoot gun_scr;
	//	 постоянная цель
	public GameObject perf_cel;
	//	место базы где происходи ресспаун своих
	public GameObject baza_svoi;
	//	место базы где происхит респаун вражеских, если точки респавна отличаются, обязательно поставить кладовые на сцену
	public GameObject baza_vragi;
	//	выставлять только при попадании на нашу базу или респаун точку
	public GameObject respawn;
	//	хранилище бонусов, к которому они броседтся при опустении на базу, её постановка может быть не обязательна, 
				// желательно сделать одно хранилище на стороне как при неимении респавнов
	public GameObject sklad;
	//	жизнь бота
	public float life = 100;
	
	//	при аторая жизнь лучше костыля вряд ли  придумаем, бот впадает в панику когда жизней ниже
	public float low_live = 40;
	
	//	при достижении определенного уровня жизни бот начинает терять остатки крови
	public bool critic_life;
	

	//	скорость бегает
	public float speed = 6;
	
	//	гравитация
	public float gravity = 20f;
	
	//	настройка зрения
	public float radius_radar = 8f;
	//	радиус обзора
	public float radius_see = 8f;
	public LayerMask Radar_layer = 256;
	public LayerMask enemy_layer = 512;
	public LayerMask flags_layer = 2048;
	public float k1 = 20f;
	public float k2 = 6f;
	public float k3 = 1f;
	public float k4 = 20f;
	private Vector3 goNaG =Vector3.zero;
	private Vector3 moveDirection = Vector3.zero;

	//	направления лучей радара
	private Vector3[] look = new Vector3[] {new Vector3(1, 0, 0), new Vector3(0.8660254f, 0, 0.5f), new Vector3(0.5f, 0, 0.8660254f), new Vector3(0, 0, 1), new Vector3(-1, 0, 0), new Vector3(-0.8660254f, 0, 0.5f), new Vector3(-0.5f, 0, 0.8660254f), new Vector3(-0.8660254f, 0, -0.5f), new Vector3(-0.5f, 0, -0.8660254f), new Vector3(0, 0, -1), new Vector3(0.8660254f, 0, -0.5f), new Vector3(0.5f, 0, -0.8660254f)};
	private Vector3 tmpPos;
	
	//	бот стоит на земле
	private bool grounded;
	//	признак того что бот стоит на месте
	public bool stop;
	
	//	частицы крови
	public ParticleEmitter blood_splash;
	
	//	признак того что бот умер
	public bool dead;
	//	префаб трупа
	public GameObject telo_kuski;
	//	высчитываем от куда вести огонь, нацелился боту
	public Vector3 gunVector;
	
	//	 тут говориться что мы наступили на мину
	public bool onmina;

public virtual void  Creat_body (){
		GameObject body = (GameObject)UnityEngine.Object.Instantiate(telo_kuski, transform.position, transform.rotation);
		Destroy(body, 5);
	}
		
		
		// остановка бот
		public virtual System.Collections.IEnumerator Stay (){
		stop = true;
		yield return new WaitForSeconds(1);
		stop = false;
	}
		
		
		public virtual void  Take_cel (){
		// Random.Range with int bounds excludes the upper bound, so it returns 0..3 and the store
		// (sklad) is the target one time in four, baza_vragi otherwise.
		if (! (Random.Range(0, 4) > 2)) {
			perf_cel = baza_vragi;
		}
		else 
		{
			perf_cel = sklad;
		}
		
		// Sets both the permanent goal and the current goal, so Look_around can fall back to
		// perf_cel once no free flag is near.
		cel = perf_cel;
	}
		
		
		//	много много шаманства

public virtual void  _Start (){
	
	this.life = 100;
	
	//	нет сожалению но мы решили что стрелять будем только тогда когда в прицеле, 
				// там и прицла то нет, но это пока
	this.gun_scr.fire = false;
	
	//	сразу же телепортируем бота на респавн или просто препаляем модельку
	if (respawn) transform.position = respawn.transform.position;
	// Restores the model offset saved in Start, undoing the far-off placement used when a bot dies
	// with life below -10.
	_model.transform.localPosition = this.tmpPos;
	
	//	сбрасываем состояние бота
	this.goNaG = Vector3.zero;
	this.critic_life = false;
	this.gun_scr.critic_life = false;
	this.gun_scr.reload = false;
	this.onmina = false;
	this.stop = false;
	
	//	каждому боту добавляем 2 мины
	gun_scr.count_mins += 2;
	
	this.Take_cel();
	this.dead = false;
	
	//	а вот тут самое главное, запуск двух сопрограмм
	this.StartCoroutine(this._Update());
	this.StartCoroutine(this.goTo());
}

/// <summary>
/// Order matters: the gun must be parented and tmpPos saved before _Start, which moves the model
/// and relies on gun_scr being set.
/// </summary>
public virtual void  Start (){
	//	получаем список префабов и там раскаываем что нам ниужно
	Manager_prefab manager = (Manager_prefab) GameObject.FindWithTag("Prefab_manager").GetComponent(typeof (Manager_prefab));
		
		//	префаб кровинки
	this.blood_splash = manager.blood_splash;
	
	//	склад бонусов
	this.sklad = manager.cel;
	
	//	 ищем кость руки бота, она фиксированна, 
				// изменять которую нам вряд ли придется
	GameObject arm = GameObject.Find((((gameObject).name + "/") + (_model).name) + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 R kluch/Bip01 R UpperArm/Bip01 R lowarm/Bip01 R arm");
	
	// устанавливаем позицю оружия в руку бота.
	this.gun.transform.position = arm.transform.position;
	this.gun.transform.rotation = arm.transform.rotation;
	this.gun.transform.parent = arm.transform;
	
	this._spinaup = GameObject.Find((((this.gameObject).name + "/") + (_model).name) + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup");
	
	// Saved once at startup; every later _Start puts the model back to this local position.
	this.tmpPos = this._model.transform.localPosition;
	this._Start();
}

/// <summary>
/// Potential field steering: repulsion from nearby obstacles plus a constant pull toward cel,
/// blended with a fraction of the last direction.
/// </summary>
public virtual void  Search_path (){
	Vector3 direction = new Vector3(0, 0, 0);
	RaycastHit hit = new RaycastHit();
	Vector3 move_search;
	Vector3 currentPosition = this.transform.position - new Vector3(0, 0.7f, 0);
	Vector3 targetPosition = cel.transform.position;
	targetPosition.y = currentPosition.y;
	// Keeps k3 of the previous heading as momentum; if it has grown past 550 it is dropped so one
	// bad frame cannot pin the bot.
	direction = k3 * this.goNaG;
	if (direction.magnitude > 550) {
		direction = Vector3.zero;
	}
	foreach (Vector3 i in look) {
		// The rays are level, whatever height the bot stands at.
		if (Physics.Raycast(currentPosition, i, out hit, this.radius_radar, (int)this.Radar_layer)) {
			Vector3 point = hit.point;
			point.y = currentPosition.y;
			hit.point = point;
			move_search = currentPosition - hit.point;
			// Repulsion falls off as 1/d²: with k1 = 20, a wall 1 unit away pushes with 20, one 2
			// units away with 5.
			move_search = (this.k1 * move_search.normalized / move_search.sqrMagnitude);
			direction += move_search;
		}
	}
	// The goal pull has fixed size k2 (6) whatever the distance, so obstacles within about 1.8
	// units outweigh it.
	move_search = (this.k2 * (targetPosition - currentPosition).normalized);
	direction += move_search;
	this.goNaG = direction;
	
	// Values 0..11 index the 12 radar directions and add a jitter of length 5; 12..14 (1 in 5) add
	// none.
	int rnd = Random.Range(0, 15);
	if (rnd < 12) {
		this.goNaG += this.look[rnd] * 5;
	}
}

public virtual void  Look_around (){
	// radius_see + 1 means "nothing found"; OverlapSphere only returns colliders within
	// radius_see, so any hit is smaller.
	float distance_to_enemy_target = this.radius_see + 1;
	
	Collider enemy_target = null;
	Vector3 delta;
	Vector3 currentPosition = transform.position;
	Collider[] enemies = Physics.OverlapSphere(transform.position, this.radius_see, (int)this.enemy_layer);
	// At low health the bot is pushed away from each enemy with strength k4 / distance, so closer
	// enemies push harder.
	if (this.critic_life) {
		foreach (Collider en in enemies) {
			if (en) {
				delta = currentPosition - en.transform.position;
				delta.y = 0;
				delta = this.k4 * delta.normalized / delta.magnitude;
				this.goNaG += delta;
			}
		}
	}
	foreach (Collider el in enemies) {
		// Chooses the nearest enemy with no Radar_layer obstacle on the line between them.
		if ((el && ! Physics.Linecast(transform.position, el.transform.position, (int)this.Radar_layer)) && ! (distance_to_enemy_target <= Vector3.Distance(transform.position, el.transform.position))) {
			distance_to_enemy_target = Vector3.Distance(transform.position, el.transform.position);
			enemy_target = el;
		}
	}
	if (distance_to_enemy_target < this.radius_see + 1) {
		this.gunVector = enemy_target.transform.position;
		// Starts the gun coroutine only on the change from not firing to firing; Fire presumably
		// loops while fire is true, and restarting it every 0.1 s would stack loops.
		if (!this.gun_scr.fire) {
			this.gun_scr.fire = true;
			this.gun_scr.StartCoroutine(this.gun_scr.Fire());
		}
	}
	else 
	{
		this.gun_scr.fire = false;
		this.gunVector = this.cel.transform.position;
	}
	
	//	 делаем попытку захпардить флаг, но это когда флаг у врага и его наше цель
		if (! (this.GetComponent(typeof (ColectFlag_bot)) as ColectFlag_bot).flag_on) {
			// Reuses the sentinel trick with half the sight radius for flag search.
			distance_to_enemy_target = (this.radius_see / 2) + 1;
			enemies = Physics.OverlapSphere(transform.position, this.radius_see / 2, (int)this.flags_layer);
			foreach (Collider ef in enemies) {
				// Only flags that nobody carries and that no base has collected are candidates.
				if ((ef && ! (distance_to_enemy_target <= Vector3.Distance(transform.position, ef.transform.position))) && ! (ef.GetComponent(typeof (flag)) as flag).tached && ! (ef.GetComponent(typeof (flag)) as flag).collect_vragi && ! (ef.GetComponent(typeof (flag)) as flag).collect_svoi) {
					distance_to_enemy_target = Vector3.Distance(transform.position, ef.transform.position);
					enemy_target = ef;
				}
			}
			if (distance_to_enemy_target < (this.radius_see / 2) + 1) {
				this.cel = enemy_target.gameObject;
			}
			else 
			{
				this.cel = this.perf_cel;
			}
		}
		else 
		{
			// While carrying a flag the bot always heads for its own base.
			this.cel = this.baza_svoi;
		}
}

public virtual System.Collections.IEnumerator Blooding (){
		while (critic_life) {
			if (this.grounded) {
				blood_splash.transform.position = (transform.position - new Vector3(0, 0.9F, 0));
				blood_splash.Emit();
			}
			yield return new WaitForSeconds(.5F);
		}
	}

public virtual void  GetDamage ( float damage ){
	this.life -= damage;
	// Below low_live the bot either dies (life ≤ 0) or enters the bleeding state once; critic_life
	// guards against starting Blooding again.
	if (!(this.life >= this.low_live)) {
		bool fire_ragdoll = false;
		if (!(this.life > 0)) {
			this.critic_life = false;
			this.dead = true;
			
			// рагдолл
				_model.animation.Stop();
			this.gun_scr.a_shoot.Stop();
			
			//	если у бота был флаг, то мы его выкидывем
				if ((this.GetComponent(typeof (ColectFlag_bot)) as ColectFlag_bot).flag_on) {
				this.gun_scr.Drop();
				(this.GetComponent(typeof (ColectFlag_bot)) as ColectFlag_bot).flag_on = false;
			}
			// Overkill below -10 hides the model far away and spawns a gib body instead; a mine
			// kill in -10..0 asks for a launched ragdoll.
			if (!(this.life >= -10)) {
				_model.transform.localPosition = new Vector3(100, 200, 100);
				this.Creat_body();
			}
			else 
			if (this.onmina) {
				fire_ragdoll = true;
			}
			
			//	обращение к рагдол менеджеру, с просьбой запустить трупик.
				(this.ragdol_manager.GetComponent(typeof (Ragdoll)) as Ragdoll).StartCoroutine((this.ragdol_manager.GetComponent(typeof (Ragdoll)) as Ragdoll).IamDead(this.gameObject, this.gun, fire_ragdoll));
		}
		else 
		if (!this.critic_life) {
			// critical live!
			this.critic_life = true;
			this.StartCoroutine(this.Blooding());
			this.gun_scr.critic_life = true;
			this.gun_scr.StartCoroutine(this.gun_scr.Put_mins());
		}
	}
}

public virtual System.Collections.IEnumerator goTo (){
				while (!this.dead) {
			// движение по направлению цели. 
				if (this.grounded && ! this.stop) {
				this.moveDirection = this.goNaG;
				moveDirection.Normalize();
				this.moveDirection *= speed;
			}
				// Gravity builds up every frame while airborne; grounded frames replace
				// moveDirection with a fresh flat vector.
				this.moveDirection.y -= this.gravity * Time.deltaTime;
			if (this.onmina) {
				// A mine hit sets a one-time upward speed of 16, then the flag is cleared so the
				// jump happens once.
				this.moveDirection.y = 16;
				this.onmina = false;
			}
			
			//	тут происходит проинтегрированное перемещение бота с учетом столкновений с окружением
				CharacterController controller = this.GetComponent(typeof (UnityEngine.CharacterController)) as UnityEngine.CharacterController;
			
				// Move the controller
				CollisionFlags flags = controller.Move(this.moveDirection * Time.deltaTime);
			// grounded is known only after Move, so the next frame uses this result.
			this.grounded = (flags & UnityEngine.CollisionFlags.Below) != UnityEngine.CollisionFlags.None;
				yield return null;
		}
	}

public virtual System.Collections.IEnumerator _Update (){
	
		//	обновление информации о окружении
				while (!this.dead) {
			this.Look_around();
			this.Search_path();
			yield return new WaitForSeconds(0.1F);
		}
	}

public virtual void  LateUpdate (){
				//	это у нас вместо анимации, хотя если было бы время
	Vector3 saveRot = new Vector3(0, 0, 0);
	Vector3 dir = new Vector3(0, 0, 0);
	Vector3 aim = new Vector3(0, 0, 0);
	dir = this.moveDirection;
	dir.y = 0;
	aim = this.gunVector - this.transform.position;
	aim.y = 0;
	// Stands idle when speed is at most 10 % of speed; otherwise runs forward if aim and movement
	// are within 90°, else runs backward facing away from motion.
	if (!(this.moveDirection.magnitude <= 0.1F * this.speed)) if (!(Vector3.Angle(dir, aim) > 90)) {
		this._model.animation.Play("run");
		transform.LookAt(transform.position + this.moveDirection);
	}
	else 
	{
		this._model.animation.Play("runback");
		transform.LookAt(transform.position - this.moveDirection);
	}
	else 
	{
		this._model.animation.Stop();
		this._model.animation.Play("idle");
		// No LookAt set the yaw this frame: this undoes the turn below, so a standing bot keeps its
		// heading.
		transform.eulerAngles = new Vector3(0, transform.eulerAngles.y+90, 0);
	}
	
	//	тут никакая не анимация, тут устанавливаем угол поовората (можно одной строкой но нужно сохранить Y)
				transform.eulerAngles = new Vector3(0, transform.eulerAngles.y-90, 0);
	
	//	вычисляе позицию на которую надо повернуться, я клятый идиот плохо изучил вектора, поэтом здесь полно лишних действий
				saveRot = this._spinaup.transform.eulerAngles;
	this._spinaup.transform.LookAt(this.gunVector);
	// Only the spine's yaw follows the aim point; its pitch and roll keep their animated values.
	this._spinaup.transform.eulerAngles = new Vector3(saveRot.x, this._spinaup.transform.eulerAngles.y-90, saveRot.z);
	
	//	калякия маляка с оружием
				saveRot = this.gun.transform.eulerAngles;
	this.gun.transform.LookAt(this.gunVector);
}

public virtual void  Main (){
	// получаем из оружия скрипт автомата, чтобы делать из него очереди
				gun_scr = this.gun.GetComponent(typeof (bot_shoot)) as bot_shoot;
}
}
