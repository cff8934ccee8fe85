/// <summary>
/// Drives a networked player character: the owning copy reads movement and jump input, moves
/// through the CharacterController, turns body, spine bone and gun toward the mouse raycast hit,
/// and smoothly follows with the main camera. Animation changes are mirrored to other peers through
/// the SetAnimation RPC. Health arrives through the GetDamage and GetLife RPCs: low health starts a
/// bleeding coroutine, and zero or less runs the death path. Start wires references from the object
/// tagged "Prefab_manager", parents the gun to the hand bone and then calls _Start. Main caches the
/// controller, network view and transform that the per-frame code relies on, and Set_layer picks
/// the side.
/// </summary>
[System.Serializable]
public class FPSWalker : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Model whose animation component plays every clip; its local position is saved in tmpPos and
    /// restored by _Start after a heavy death moves it away.
    /// </summary>
    public UnityEngine.GameObject _model;
    public float speed = 6f;
    public UnityEngine.GameObject gun;
    public float jumpSpeed = 8f;
    public float gravity = 20f;
    /// <summary>
    /// Current health; _Start sets it to 120 rather than this default, and GetDamage overwrites it
    /// with its argument.
    /// </summary>
    public float life = 100f;
    public float low_life = 35f;
    public bool critic_life = false;

    [UnityEngine.HideInInspector]
    public UnityEngine.Vector3 moveDirection = UnityEngine.Vector3.zero;

    public UnityEngine.ParticleEmitter blood_splash;
    public UnityEngine.Transform respawn;

// Track whether the character is standing on ground.
    private bool grounded = true;

    private UnityEngine.CharacterController controller;

    [UnityEngine.HideInInspector]
    public scoreBoard scoreBoard_scr;

    public UnityEngine.GameObject telo_kuski;

    private UnityEngine.CollisionFlags flags;

    public UnityEngine.GameObject ragdol_manager;

    private UnityEngine.Vector3 tmpPos;

    /// <summary>
    /// Either 1 or -1, set by Set_layer; it flips both input axes for the side whose camera is
    /// yawed 180 degrees, so pressing up still moves away from the viewer.
    /// </summary>
    private int sign = 1;

    [UnityEngine.HideInInspector]
    public baza_svoi baza;

    private UnityEngine.NetworkView _networkView;

    public UnityEngine.Camera _camera;
    public UnityEngine.GameObject name_green_text;
    public UnityEngine.GameObject name_red_text;
    public UnityEngine.Transform hand;
    public ushort dead_count;
    /// <summary>
    /// Camera height above the follow target; Main sets 14 and Switch_Vid adds or removes 4.
    /// </summary>
    private float cam_height;
    public UnityEngine.GameObject _spinaup;
    private UnityEngine.Vector3 _vec;

    private float smoothTime = 0.33f;

    /// <summary>
    /// Per-axis SmoothDamp velocities; they must persist between frames for the damping to stay
    /// continuous.
    /// </summary>
    private UnityEngine.Vector3 velocity;

    public UnityEngine.LayerMask mouse_layer = 65792;

    public UnityEngine.AudioClip a_footstep1;

    public UnityEngine.AudioClip a_footstep2;

    public UnityEngine.AudioSource a_audioFoot;

    /// <summary>
    /// Camera z offset behind the follow target, negated by Set_layer for the non-svoi side.
    /// </summary>
    private float cam_shift = 6f;

    /// <summary>
    /// Active z offset: 0 in the top-down view, cam_shift in the angled view.
    /// </summary>
    private float cam_shift2;

    /// <summary>
    /// True for the top-down view; Main starts it true with cam_shift2 at 0, matching that view.
    /// </summary>
    private bool vid;

    /// <summary>
    /// When set, LateUpdate launches the character upward once at twice jumpSpeed, and GetDamage
    /// passes it to the ragdoll on a light death.
    /// </summary>
    public bool onmina;

    private UnityEngine.Ray ray;

    private UnityEngine.RaycastHit hit;

    private UnityEngine.Vector3 rot;

    private UnityEngine.Vector3 move_dir;

    private UnityEngine.Vector3 aim_dir;

    private bool moved;

    private UnityEngine.Transform _transform;

    private UnityEngine.Transform _cameratransform;

    /// <summary>
    /// While true the camera stops following in LateUpdate.
    /// </summary>
    public bool cameraDead;

    public virtual void _Start()
    {
        life = 120f;
        onmina = false;
        moveDirection = UnityEngine.Vector3.zero;
        // A zero respawn position is treated as unset, and the current position is kept.
        if (respawn.position != UnityEngine.Vector3.zero)
        {
            this.transform.position = respawn.position;
        }
        critic_life = false;
        ((shooting)gun.GetComponent(typeof(shooting))).reload = false;
        // Undoes the off-screen offset applied on a heavy death.
        _model.transform.localPosition = tmpPos;
        this.networkView.RPC("SetAnimation", UnityEngine.RPCMode.Others, new System.Object[] { (int)_anim.idle });
    }

    public virtual void Start()
    {
        Manager_prefab manager = (Manager_prefab)UnityEngine.GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
        blood_splash = manager.blood_splash;
        baza = (baza_svoi)manager.baza.GetComponent(typeof(baza_svoi));
        scoreBoard_scr = (scoreBoard)manager.network_manager.GetComponent(typeof(scoreBoard));
        // Appending the view ID makes the name unique, so the Find paths below resolve to this
        // player's bones, not another player's copy.
        this.gameObject.name = this.gameObject.name + this.networkView.viewID;
        hand = UnityEngine.GameObject.Find(this.gameObject.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 R kluch/Bip01 R UpperArm/Bip01 R lowarm/Bip01 R arm").transform;
        gun.transform.position = hand.position;
        gun.transform.rotation = hand.rotation;
        gun.transform.parent = hand;
        _spinaup = UnityEngine.GameObject.Find(this.gameObject.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup");
        // Captured before _Start runs, since _Start restores the model to this position.
        tmpPos = _model.transform.localPosition;
        // Only the owning copy takes the main camera; other copies never run the camera code, so
        // their camera fields stay unset.
        if (_networkView.isMine)
        {
            _camera = UnityEngine.Camera.main;
            _cameratransform = _camera.transform;
            baza.player_gun = (shooting)gun.GetComponent(typeof(shooting));
            baza.player = this;
        }
        this._Start();
    }

    public virtual void Creat_body()
    {
        // Spawns a telo_kuski copy at the current pose and destroys it after 5 seconds; it needs
        // _transform from Main.
        UnityEngine.GameObject body = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(telo_kuski, _transform.position, _transform.rotation);
        UnityEngine.Object.Destroy(body, 5);
    }

    public virtual System.Collections.IEnumerator Blooding()
    {
        // The flag is rechecked every 0.5 seconds, so clearing critic_life ends the loop within
        // one wait; splashes are emitted only while grounded, 0.9 below the origin.
        while (critic_life)
        {
            if (grounded)
            {
                blood_splash.transform.position = _transform.position - new UnityEngine.Vector3(0, 0.9f, 0);
                blood_splash.Emit();
            }
            yield return new UnityEngine.WaitForSeconds(0.5f);
        }
    }

    [UnityEngine.RPC]
    public virtual void GetDamage(float life_damage)
    {
        // The argument replaces life rather than being subtracted. With low_life 35: 50 does
        // nothing, 20 starts bleeding, and 0 or less runs the death path.
        life = life_damage;
        if (!(life >= low_life))
        {
            bool onmin = false;
            if (!(life > 0))
            {
                if (_networkView.isMine)
                {
                    if (((ColectFlag)GetComponent(typeof(ColectFlag))).flag_on)
                    {
                        ((shooting)gun.GetComponent(typeof(shooting))).Drop_flag();
                    }
                    scoreBoard_scr.LocalPlayerDied();
                    // The checked cast throws if the stored count is negative or above 65535.
                    dead_count = checked((ushort)UnityEngine.PlayerPrefs.GetInt("Dead", 0));
                    UnityEngine.PlayerPrefs.SetInt("Dead", dead_count + 1);
                    // Fires only when this death brings the count to exactly 100, so the unlock
                    // happens once.
                    if (dead_count + 1 == 100)
                    {
                        UnityEngine.PlayerPrefs.SetInt("Undead", 1);
                        ((shooting)gun.GetComponent(typeof(shooting))).achiv += "UNDEAD is unlock! ";
                    }
                }
                _model.animation.Stop();
                ((shooting)gun.GetComponent(typeof(shooting))).a_shoot.Stop();
                if (_networkView.isMine)
                {
                    baza.showmenu = true;
                }
                // Below -18 (for example -30), the model is moved far away and a body copy is
                // spawned. From -18 to 0 the ragdoll gets onmin true when onmina is set. The
                // ragdoll coroutine then runs in either case.
                if (!(life >= -18))
                {
                    _model.transform.localPosition = new UnityEngine.Vector3(200, 400, 200);
                    Creat_body();
                }
                else if (onmina)
                {
                    onmin = true;
                }
                ((Ragdoll)ragdol_manager.GetComponent(typeof(Ragdoll))).StartCoroutine(((Ragdoll)ragdol_manager.GetComponent(typeof(Ragdoll))).PlayerIsDead(this, gameObject, gun, onmin));
            }
            else if (!critic_life)
            {
                // Checking the flag first means at most one Blooding coroutine runs per bleeding
                // period.
                critic_life = true;
                StartCoroutine(Blooding());
            }
        }
    }

    [UnityEngine.RPC]
    public virtual void GetLife(float damage)
    {
        // Adds to life and clears critic_life, which stops Blooding at its next check. A later
        // GetDamage below low_life starts bleeding again.
        life += damage;
        critic_life = false;
    }

    public virtual void Switch_Vid()
    {
        UnityEngine.Vector3 tmp;
        UnityEngine.Quaternion qtmp;
        // Toggles between a 90 degree top-down pitch and a 60 degree angled pitch, with yaw 0 for
        // layer 10 and 180 otherwise. From Main's state, the first call gives the angled view:
        // height 14 becomes 10 and the offset becomes cam_shift.
        if (!vid)
        {
            vid = true;
            if (gameObject.layer == 10)
            {
                tmp = new UnityEngine.Vector3(90, 0, 0);
                qtmp = _cameratransform.rotation;
                qtmp.eulerAngles = tmp;
                _cameratransform.rotation = qtmp;
            }
            else
            {
                tmp = new UnityEngine.Vector3(90, 180, 0);
                qtmp = _cameratransform.rotation;
                qtmp.eulerAngles = tmp;
                _cameratransform.rotation = qtmp;
            }
            cam_shift2 = 0;
            cam_height += 4;
        }
        else
        {
            vid = false;
            if (gameObject.layer == 10)
            {
                tmp = new UnityEngine.Vector3(60, 0, 0);
                qtmp = _cameratransform.rotation;
                qtmp.eulerAngles = tmp;
                _cameratransform.rotation = qtmp;
            }
            else
            {
                tmp = new UnityEngine.Vector3(60, 180, 0);
                qtmp = _cameratransform.rotation;
                qtmp.eulerAngles = tmp;
                _cameratransform.rotation = qtmp;
            }
            cam_shift2 = cam_shift;
            cam_height -= 4;
        }
    }

    public virtual void LateUpdate()
    {
        float vec;
        UnityEngine.Vector3 cam_pos;
        float cam_pos_shift;
        if (_networkView.isMine)
        {
            // GetButtonUp fires once per release, so holding the button toggles only once.
            if (UnityEngine.Input.GetButtonUp("Vid"))
            {
                Switch_Vid();
            }
            if (grounded)
            {
                moveDirection = new UnityEngine.Vector3(sign * UnityEngine.Input.GetAxis("Horizontal"), 0, sign * UnityEngine.Input.GetAxis("Vertical"));
                moveDirection *= speed;
                moved = false;
                // After scaling by speed 6, an axis magnitude above about 0.053 (sqrt 0.1 / 6)
                // counts as moving.
                if (!(moveDirection.sqrMagnitude <= 0.1f))
                {
                    moved = true;
                    if (!a_audioFoot.isPlaying)
                    {
                        // Alternates the two footstep clips, starting the next one only after the
                        // previous one finishes.
                        if (a_audioFoot.clip != a_footstep1)
                        {
                            a_audioFoot.clip = a_footstep1;
                        }
                        else
                        {
                            a_audioFoot.clip = a_footstep2;
                        }
                        a_audioFoot.Play();
                    }
                }
                // Checked only while grounded, so holding Jump re-launches on each landing.
                if (UnityEngine.Input.GetButton("Jump"))
                {
                    moveDirection.y = jumpSpeed;
                    _model.animation.Stop();
                    _model.animation.Play("jump");
                    _networkView.RPC("SetAnimation", UnityEngine.RPCMode.Others, (int)_anim.jump);
                }
            }
            if (onmina)
            {
                moveDirection.y = 2 * jumpSpeed;
                onmina = false;
            }
            // Gravity is applied on grounded frames too, so Move keeps pushing into the floor and
            // CollidedBelow stays set for the grounded check below.
            moveDirection.y -= gravity * UnityEngine.Time.deltaTime;
            flags = controller.Move(moveDirection * UnityEngine.Time.deltaTime);
            grounded = (((int)(flags & UnityEngine.CollisionFlags.CollidedBelow)) != 0);
            // All aiming, turning and camera following happen only when the mouse ray hits
            // mouse_layer within 50 units.
            ray = _camera.ScreenPointToRay(UnityEngine.Input.mousePosition);
            if (UnityEngine.Physics.Raycast(ray, out hit, 50.0f, (int)mouse_layer))
            {
                // Raises the hit by 0.9 before every LookAt below uses it.
                hit.point = new UnityEngine.Vector3(hit.point.x, hit.point.y + 0.9f, hit.point.z);
                // Saved so that only yaw changes after LookAt; pitch and roll are restored at 337.
                rot = _transform.eulerAngles;
                if (moved)
                {
                    move_dir = moveDirection;
                    move_dir.y = 0;
                    aim_dir = hit.point - _transform.position;
                    aim_dir.y = 0;
                    // Move and aim within 90 degrees plays run and faces the move direction;
                    // otherwise runback plays and the body faces away from the move. For example,
                    // moving +z while aiming -z gives 180 degrees, so runback.
                    if (!(UnityEngine.Vector3.Angle(move_dir, aim_dir) > 90))
                    {
                        if (!_model.animation.IsPlaying("run"))
                        {
                            _networkView.RPC("SetAnimation", UnityEngine.RPCMode.Others, (int)_anim.run);
                            _model.animation.Play("run");
                        }
                        _transform.LookAt(_transform.position + moveDirection);
                    }
                    else
                    {
                        if (!_model.animation.IsPlaying("runback"))
                        {
                            _networkView.RPC("SetAnimation", UnityEngine.RPCMode.Others, (int)_anim.run_back);
                            _model.animation.Play("runback");
                        }
                        _transform.LookAt(_transform.position - moveDirection);
                    }
                }
                else
                {
                    // The jump check keeps an airborne jump clip from being cut to idle.
                    if (!(_model.animation.IsPlaying("jump") || _model.animation.IsPlaying("idle")))
                    {
                        _model.animation.Stop();
                        _networkView.RPC("SetAnimation", UnityEngine.RPCMode.Others, (int)_anim.idle);
                        _model.animation.Play("idle");
                    }
                    _transform.LookAt(hit.point);
                }
                _transform.eulerAngles = new UnityEngine.Vector3(rot.x, _transform.eulerAngles.y - 90, rot.z);
                rot = _spinaup.transform.eulerAngles;
                _spinaup.transform.LookAt(hit.point);
                _spinaup.transform.eulerAngles = new UnityEngine.Vector3(rot.x, _spinaup.transform.eulerAngles.y - 90, rot.z);
                gun.transform.LookAt(hit.point);
                if (!cameraDead)
                {
                    // The camera targets the midpoint of player and aim point, damping each axis
                    // separately. For example, player (0,0,0) and raised hit (10,0.9,0) give
                    // target (5, 0.45 + cam_height, 0 - cam_shift2).
                    _vec = (this.transform.position + hit.point) * 0.5f;
                    vec = UnityEngine.Mathf.SmoothDamp(_cameratransform.position.x, _vec.x, ref velocity.x, smoothTime);
                    cam_pos = _cameratransform.position;
                    cam_pos.x = vec;
                    _cameratransform.position = cam_pos;
                    vec = UnityEngine.Mathf.SmoothDamp(_cameratransform.position.y, _vec.y + cam_height, ref velocity.y, smoothTime);
                    cam_pos = _cameratransform.position;
                    cam_pos.y = vec;
                    _cameratransform.position = cam_pos;
                    cam_pos_shift = UnityEngine.Mathf.SmoothDamp(_cameratransform.position.z, _vec.z - cam_shift2, ref velocity.z, smoothTime);
                    cam_pos = _cameratransform.position;
                    cam_pos.z = cam_pos_shift;
                    _cameratransform.position = cam_pos;
                }
            }
        }
    }

    [UnityEngine.RPC]
    public virtual void SetAnimation(int a)
    {
        // Remote copies mirror the owner's clip choice; unknown values are ignored.
        switch (a)
        {
            case (int)_anim.idle:
                {
                    _model.animation.Play("idle");
                    break;
                }

            case (int)_anim.run:
                {
                    _model.animation.Play("run");
                    break;
                }

            case (int)_anim.run_back:
                {
                    _model.animation.Play("runback");
                    break;
                }

            case (int)_anim.jump:
                {
                    _model.animation.Play("jump");
                    break;
                }

            case (int)_anim.stop:
                {
                    _model.animation.Stop();
                    break;
                }
        }
    }

    [UnityEngine.RPC]
    public virtual void Set_layer(bool svoi, string name)
    {
        Manager_prefab manager = (Manager_prefab)UnityEngine.GameObject.FindWithTag("Prefab_manager").GetComponent(typeof(Manager_prefab));
        // The money coroutine runs only on the owning copy.
        if (this.networkView.isMine)
        {
            baza = (baza_svoi)manager.baza.GetComponent(typeof(baza_svoi));
            baza.StartCoroutine(baza.Give_Money(svoi));
        }
        // svoi gives layer 10 and sign 1; otherwise layer 9, sign -1 and a negated cam_shift,
        // which the camera picks up at the next switch to the angled view.
        if (svoi)
        {
            gameObject.layer = 10;
            sign = 1;
            respawn = manager.respawn_svoi;
        }
        else
        {
            gameObject.layer = 9;
            sign = -1;
            // Negated on every call, so two non-svoi calls cancel each other out.
            cam_shift = cam_shift * -1;
            respawn = manager.respawn_vragi;
        }
        UnityEngine.GameObject name_text;
        UnityEngine.Vector3 tmp;
        UnityEngine.Quaternion qtmp;
        // Green or red label with the name, turned to match the camera yaw for that side, then
        // bound to this transform through _target_tran.
        if (svoi)
        {
            name_text = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(name_green_text, this.transform.position, this.transform.rotation);
            ((UnityEngine.TextMesh)name_text.GetComponent(typeof(UnityEngine.TextMesh))).text = name;
            tmp = new UnityEngine.Vector3(90, 0, 0);
            qtmp = name_text.transform.rotation;
            qtmp.eulerAngles = tmp;
            name_text.transform.rotation = qtmp;
        }
        else
        {
            name_text = (UnityEngine.GameObject)UnityEngine.GameObject.Instantiate(name_red_text, this.transform.position, this.transform.rotation);
            ((UnityEngine.TextMesh)name_text.GetComponent(typeof(UnityEngine.TextMesh))).text = name;
            tmp = new UnityEngine.Vector3(90, 180, 0);
            qtmp = name_text.transform.rotation;
            qtmp.eulerAngles = tmp;
            name_text.transform.rotation = qtmp;
        }
        ((NameText)name_text.GetComponent(typeof(NameText)))._target_tran = this.gameObject.transform;
    }

    public virtual void Main()
    {
        // LateUpdate, Blooding, Creat_body and Start read the controller, _networkView and
        // _transform cached here, so this must run before them.
        critic_life = false;
        controller = (UnityEngine.CharacterController)GetComponent(typeof(UnityEngine.CharacterController));
        _networkView = this.networkView;
        cam_height = 14;
        vid = true;
        _transform = transform;
    }
}
