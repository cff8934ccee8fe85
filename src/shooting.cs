/*
 * Runs one networked player's gun, carried bomb, mines and flag. Only the owning client reads
 * input in Update. A shot fills a shared Projectile, hands it to the scene's Projectile_manager,
 * and is repeated on other clients through Shoot_rpc. gun_enum chooses between gun (2) and bomb
 * (3), and throwing a bomb creates the next one through Creat_bomb. GetBomb and Show_gun are sent
 * to all clients so they match the owner. Main must run before Shoot, since it builds the
 * Projectile and the muzzle velocity.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class shooting : MonoBehaviour
{
    private Transform gtransform;
    public GameObject Projectile_manager_obj;
    private Projectile_manager Projectile_manager_script;
    /// <summary>
    /// Main turns this into Pvelocity, so 1000 gives (0, 0, 1000) in the gun's local space.
    /// </summary>
    public float speed;
    private Vector3 Pvelocity;
    /// <summary>
    /// Shots per second; Main stores the gap 1/fire_rate in fr, so 30 gives 1/30 s, until Buy_gun
    /// replaces it.
    /// </summary>
    public float fire_rate;
    private float nextshoot;
    private float fr;
    private int b_taud;
    /// <summary>
    /// Spread in degrees: each shot turns by a random yaw between -rnd and rnd.
    /// </summary>
    public float rnd;
    private Quaternion original_rotaion;
    /// <summary>
    /// One object reused for every shot and filled in by Shoot or Shoot_rpc before each
    /// Add_projectile call.
    /// </summary>
    private Projectile projectile;
    public float life;
    public float damage;
    [HideInInspector]
    public bool flag_on;
    [HideInInspector]
    public bool reload;
    [HideInInspector]
    public int ammo;
    [HideInInspector]
    public int full_ammo;
    [HideInInspector]
    public GameObject flag_go;
    public GameObject mins_svoi;
    public GameObject mins_vragi;
    public int count_min;
    public GameObject bombs;
    public int count_bomb;
    private GameObject clone;
    [HideInInspector]
    public GameObject clone_bomb;
    [HideInInspector]
    public int gun_enum;
    [HideInInspector]
    public GameObject father;
    public GameObject _gunmodel;
    [HideInInspector]
    public int _gun_id;
    public AudioSource a_shoot;
    public AudioClip a_reload;
    private NetworkView _networkView;
    private int scrwidth;
    private int scrheight;
    private bool ismine;
    public string achiv;
    public Texture2D HUDAmmo;

    public shooting()
    {
        this.speed = 1000;
        this.fire_rate = 30;
        this.b_taud = 4;
        this.rnd = 10;
        this.life = 3;
        this.damage = 20;
        this.ammo = 50;
        this.full_ammo = 50;
        this.count_min = 3;
        this.count_bomb = 3;
        this.gun_enum = 2;
        this.achiv = string.Empty;
    }

    /// <summary>
    /// Sets fire gap, magazine, spread and damage for IDs 0 to 2 and refills ammo. ID 0 gives 0.1 s
    /// between shots (ten per second), 20 rounds and 12 damage. Any other ID only changes _gun_id.
    /// </summary>
    public virtual void Buy_gun(int gun_id)
    {
        this._gun_id = gun_id;
        switch (gun_id)
        {
            case 0:
                fr = 0.1f;
                full_ammo = 20;
                ammo = full_ammo;
                rnd = 10;
                damage = 12;
                break;
            case 1:
                // 1/30 s, so thirty shots per second.
                fr = 0.033333335f;
                full_ammo = 120;
                ammo = full_ammo;
                rnd = 10;
                damage = 17;
                break;
            case 2:
                fr = 0.16666667f;
                full_ammo = 15;
                ammo = full_ammo;
                rnd = 1;
                damage = 48;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Moves the existing bomb here and shows it, has every client reparent it through GetBomb,
    /// then selects the bomb and hides the gun.
    /// </summary>
    public virtual void Take_bomb()
    {
        this.clone_bomb.transform.position = this.transform.position;
        this.clone_bomb.transform.rotation = this.transform.rotation;
        this.clone_bomb.renderer.enabled = true;
        this._networkView.RPC("GetBomb", RPCMode.All, new object[]
                        {
                            this.clone_bomb.networkView.viewID
                        });
        this.gun_enum = 3;
        this.clone_bomb.layer = 2;
        Physics.IgnoreCollision(this.clone_bomb.collider, this.father.collider, true);
        this._gunmodel.renderer.enabled = false;
    }

    /// <summary>
    /// Spawns a bomb on all clients and holds it as a kinematic trigger under this object, hidden
    /// unless the bomb is selected. Ignoring the collision keeps the held bomb from hitting its
    /// carrier.
    /// </summary>
    public virtual void Creat_bomb()
    {
        this.clone_bomb =
            (GameObject)Network.Instantiate(this.bombs, this.transform.position, this.transform.rotation, 0);
        if (this.gun_enum != 3)
            ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Visible(false);
        this.clone_bomb.rigidbody.isKinematic = true;
        this.clone_bomb.collider.isTrigger = true;
        this.clone_bomb.transform.parent = this.transform;
        this.clone_bomb.layer = 2;
        ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).parent = this.father;
        Physics.IgnoreCollision(this.clone_bomb.collider, this.father.collider, true);
    }

    [RPC]
    public virtual void Hide_gun()
    {
        if (this.clone_bomb)
            ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Visible(false);
        this._gunmodel.renderer.enabled = false;
    }

    /// <summary>
    /// gun_enum 2 is the gun and 3 is the bomb. Case 2 checks clone_bomb, which only the owner
    /// makes, as Hide_gun does.
    /// </summary>
    [RPC]
    public virtual void Show_gun()
    {
        switch (this.gun_enum)
        {
            case 3:
                ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Visible(true);
                // A shown bomb gets layer 15 here, as in Drop_bomb and the "2" key, while a held
                // hidden bomb gets layer 2.
                this.clone_bomb.layer = 15;
                break;
            case 2:
                this._gunmodel.renderer.enabled = true;
                if (this.clone_bomb)
                    ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Visible(false);
                break;
            default:
                break;
        }
    }

    public virtual void Start()
    {
        Manager_prefab manager =
            (Manager_prefab)GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
        this.Projectile_manager_obj = manager.Projectile_manager_obj;
        this.Projectile_manager_script =
            (Projectile_manager)this.Projectile_manager_obj.GetComponent(typeof(Projectile_manager));
        // Only the owner creates the held bomb and picks gun ID 0; other clients receive the bomb
        // through Network.Instantiate.
        if (this.networkView.isMine)
        {
            this.Creat_bomb();
            this.Buy_gun(0);
        }
    }

    /// <summary>
    /// Clears the carried state here and on father's ColectFlag, and starts the flag's Wait_flag.
    /// It then has every client place the flag with a forward push of 500, untags it and shows the
    /// gun everywhere.
    /// </summary>
    public virtual void Drop_flag()
    {
        ((flag)this.flag_go.GetComponent(typeof(flag))).tached = false;
        this.flag_on = false;
        ((ColectFlag)this.father.GetComponent(typeof(ColectFlag))).flag_on = false;
        ((flag)this.flag_go.GetComponent(typeof(flag))).StartCoroutine(((flag)
                this.flag_go.GetComponent(typeof(flag))).Wait_flag());
        this.flag_go.networkView.RPC("PutBag", RPCMode.All, new object[]
                        {
                            this.transform.TransformDirection(Vector3.forward * 500)
                        });
        this.flag_go.tag = "Untagged";
        this._networkView.RPC("Show_gun", RPCMode.All, new object[0]);
    }

    /// <summary>
    /// The held bomb becomes a free, solid body pushed 500 along this object's forward axis. It
    /// starts its Wait_bomb timer, can now hit its thrower, and is replaced by a new held bomb.
    /// Callers check that count_bomb is above zero.
    /// </summary>
    public virtual void Drop_bomb()
    {
        if (this.clone_bomb)
        {
            this.clone_bomb.collider.isTrigger = false;
            this.clone_bomb.rigidbody.isKinematic = false;
            this.clone_bomb.transform.parent = null;
            this.clone_bomb.renderer.enabled = true;
            this.count_bomb--;
            this.clone_bomb.tag = "Untagged";
            this.clone_bomb.rigidbody.AddForce(this.transform.TransformDirection(Vector3.forward * 500));
            ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).StartCoroutine(((dinamit)
                    this.clone_bomb.GetComponent(typeof(dinamit))).Wait_bomb());
            ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).parent = this.father;
            this.clone_bomb.layer = 15;
            Physics.IgnoreCollision(this.clone_bomb.collider, this.father.collider, false);
            // If this client does not own the bomb's view, the other clients are sent
            // Drop_nomine_bomb with the same push.
            if (!this.clone_bomb.networkView.isMine)
            {
                this.clone_bomb.networkView.RPC("Drop_nomine_bomb", RPCMode.Others, new object[]
                                {
                                    this.transform.TransformDirection(Vector3.forward * 500)
                                });
            }
            this.Creat_bomb();
        }
    }

    public virtual void OnGUI()
    {
        if (this.ismine)
        {
            GUI.Label(new Rect(650, 570, 100, 30), this.HUDAmmo);
            // Shows rounds as ammo over magazine size, e.g. "17/20".
            GUI.Label(new Rect(678, 575, 90, 20), this.ammo + "/" + this.full_ammo);
            GUI.Label(new Rect(1, 1, 800, 50), this.achiv);
        }
    }

    /// <summary>
    /// Plays the reload sound and blocks firing for two seconds, then fills the magazine.
    /// </summary>
    public virtual IEnumerator Reload()
    {
        reload = true;
        this.a_shoot.Stop();
        this.a_shoot.PlayOneShot(this.a_reload);
        yield return new WaitForSeconds(2);
        ammo = full_ammo;
        reload = false;
    }

    public virtual void Shoot()
    {
        // A random roll of -90 to 89 degrees about the barrel tilts the yaw axis, so the random
        // yaw of up to rnd can send the shot off-centre in any direction, not only sideways. The
        // saved rotation is put back afterwards so aim does not drift.
        this.original_rotaion = this.gtransform.rotation;
        this.gtransform.RotateAround(this.gtransform.position, this.gtransform.forward,
            UnityEngine.Random.Range(-90, 90));
        this.gtransform.Rotate(new Vector3(0, UnityEngine.Random.Range(-rnd, rnd), 0));
        this.projectile.p_position = this.gtransform.position;
        // Local Pvelocity becomes a world velocity along the turned barrel.
        this.projectile.p_velocity = this.gtransform.TransformDirection(this.Pvelocity);
        this.projectile.p_life = this.life;
        this.projectile.p_s_life = this.life;
        this.projectile.p_parent = this.father;
        this.projectile.p_energy = this.damage;
        this.projectile.p_ismine = true;
        this.Projectile_manager_script.Add_projectile(this.projectile);
        this.gtransform.rotation = this.original_rotaion;
        // Others receive the final position and velocity rather than the random angles, so their
        // copy flies the same path.
        this._networkView.RPC("Shoot_rpc", RPCMode.Others, new object[]
                        {
                            this.projectile.p_position,
                            this.projectile.p_velocity
                        });
    }

    public virtual void Update()
    {
        // Remote copies never read input; they change only through RPCs.
        if (this.networkView.isMine)
        {
            if (Input.GetButtonUp("Chat"))
                this.a_shoot.Stop();
            if (Input.GetButtonUp("Reload"))
                this.StartCoroutine(this.Reload());
            // Switching hides one weapon and shows the other, and puts the bomb on layer 2 when
            // hidden or 15 when shown.
            if (!this.flag_on)
            {
                if (Input.GetButtonUp("1"))
                {
                    if (this.gun_enum != 2)
                    {
                        this.gun_enum = 2;
                        if (this.clone_bomb)
                        {
                            ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Visible(false);
                            this.clone_bomb.layer = 2;
                        }
                        this._gunmodel.renderer.enabled = true;
                    }
                }
                else if (Input.GetButtonUp("2"))
                {
                    if (this.gun_enum != 3)
                    {
                        this.gun_enum = 3;
                        if (this.clone_bomb)
                        {
                            ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Visible(true);
                            this._gunmodel.renderer.enabled = false;
                            this.clone_bomb.layer = 15;
                        }
                    }
                }
            }
            if (Input.GetButtonUp("PutMin"))
            {
                if (this.count_min > 0)
                {
                    // Layer 10 on the carrier places mins_svoi and any other layer places
                    // mins_vragi, 0.9 units below the carrier.
                    if (this.father.layer == 10)
                        this.clone =
                            (GameObject)
                            Network.Instantiate(this.mins_svoi, this.father.transform.position - new Vector3(0, 0.9f, 0),
                                this.father.transform.rotation, 0);
                    else
                        this.clone =
                            (GameObject)
                            Network.Instantiate(this.mins_vragi, this.father.transform.position - new Vector3(0, 0.9f, 0),
                                this.father.transform.rotation, 0);
                    ((mina)this.clone.GetComponent(typeof(mina))).parent = this.father;
                    this.count_min--;
                }
            }
            // On release: drop the flag first. Otherwise, with the bomb selected and bombs left,
            // throw the held one, or spend a bomb to create one if none is held.
            if (Input.GetButtonUp("Fire1"))
            {
                this.a_shoot.Stop();
                if (this.flag_on)
                {
                    this.Drop_flag();
                }
                else if (this.gun_enum == 3)
                {
                    if (this.count_bomb > 0)
                    {
                        if (this.clone_bomb)
                        {
                            this.Drop_bomb();
                        }
                        else
                        {
                            this.count_bomb--;
                            this.Creat_bomb();
                        }
                    }
                }
            }
            else if (Input.GetButton("Fire1"))
            {
                if (Time.time > this.nextshoot)
                {
                    if (this.flag_on)
                    {
                        this.Drop_flag();
                    }
                    else
                    {
                        if (this.clone_bomb)
                        {
                            if (this.gun_enum == 3)
                            {
                                // Holding fire with the bomb selected starts its Detanate
                                // coroutine; the throw happens only on release.
                                if (!((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).on_ready)
                                {
                                    ((dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).StartCoroutine(((
                                                dinamit)this.clone_bomb.GetComponent(typeof(dinamit))).Detanate());
                                    this.nextshoot = Time.time + this.fr;
                                }
                            }
                        }
                    }
                    if (this.gun_enum == 2)
                    {
                        if (!this.flag_on)
                        {
                            if (!this.reload)
                            {
                                if (!this.a_shoot.isPlaying)
                                    this.a_shoot.Play();
                                this.Shoot();
                                this.nextshoot = Time.time + this.fr;
                                // Each shot spends one round; at zero, Reload refills after two
                                // seconds.
                                this.ammo--;
                                if (this.ammo <= 0)
                                    this.StartCoroutine(this.Reload());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a shot sent by the owner's Shoot. p_ismine false marks it as remote; life and damage
    /// come from this client's copy of the script.
    /// </summary>
    [RPC]
    public virtual void Shoot_rpc(Vector3 pos, Vector3 vel)
    {
        this.projectile.p_position = pos;
        this.projectile.p_velocity = vel;
        this.projectile.p_life = this.life;
        this.projectile.p_s_life = this.life;
        this.projectile.p_energy = this.damage;
        this.projectile.p_ismine = false;
        this.Projectile_manager_script.Add_projectile(this.projectile);
    }

    /// <summary>
    /// Runs on every client. Each one makes the bomb named by its network ID kinematic, then resets
    /// and reparents it.
    /// </summary>
    [RPC]
    public virtual void GetBomb(NetworkViewID bombID)
    {
        Transform bomb = NetworkView.Find(bombID).transform;
        bomb.rigidbody.isKinematic = true;
        bomb.collider.isTrigger = true;
        bomb.rigidbody.velocity = Vector3.zero;
        // Zero velocity and the holder's position put the bomb back in hand even if it was moving.
        bomb.position = this.transform.position;
        bomb.parent = this.transform;
    }

    public virtual void Main()
    {
        // Caches what Shoot, OnGUI and the RPCs read; the fr set here lasts until Buy_gun runs.
        this.gtransform = this.transform;
        this.Pvelocity += new Vector3(0, 0, speed);
        this.fr = 1 / this.fire_rate;
        this.projectile = new Projectile();
        this._networkView = this.networkView;
        this.scrwidth = Screen.width - 140;
        this.scrheight = Screen.height - 40;
        this.ismine = this.networkView.isMine;
    }
}
