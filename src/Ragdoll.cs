/*
 * Switches a character's bones between animated and physics-driven states. Init finds eleven bones
 * by hierarchy path and makes each bone collider ignore the collider on this object's parent.
 * Start then puts every bone into the kinematic trigger state. On death, IamDead for bots or
 * PlayerIsDead for the player turns physics on and can push nearby bodies outward. It then hides
 * the given body and gun for five seconds, shows them again, makes the bones kinematic and
 * restarts the character through its own _Start.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class Ragdoll : MonoBehaviour
{
    /// <summary>
    /// _parent and _model give the first two names of every bone path in Init, so both must be set,
    /// with names that match the scene, before Start runs.
    /// </summary>
    public GameObject _model;
    public GameObject _parent;
    /// <summary>
    /// Filled by Init; each bone needs both a Rigidbody and a Collider, since every later method
    /// uses both.
    /// </summary>
    public GameObject taz;
    public GameObject spina;
    public GameObject head;
    public GameObject uparmR;
    public GameObject lowarmR;
    public GameObject uparmL;
    public GameObject lowarmL;
    public GameObject uplegR;
    public GameObject lowlegR;
    public GameObject uplegL;
    public GameObject lowlegL;

    /// <summary>
    /// Run with StartCoroutine; mina decides whether nearby bodies also get the explosion push, and
    /// Animat._Start only runs after Ragdoll_end.
    /// </summary>
    public virtual IEnumerator IamDead(GameObject bot, GameObject bot_gun,
            bool mina) //wait for ragdoll to react
    {
        Ragdoll_start();
        if (mina)
            Ragdoll_AddForce();
        bot.active = false;
        bot_gun.active = false;
        yield return new WaitForSeconds(5);
        bot.active = true;
        bot_gun.active = true;
        Ragdoll_end();
        ((Animat)bot.GetComponent(typeof(Animat)))._Start();
    }

    /// <summary>
    /// Same sequence as IamDead, but the restart goes through FPSWalker and the gun is hidden
    /// before the body.
    /// </summary>
    public virtual IEnumerator PlayerIsDead(FPSWalker bot_scr, GameObject bot, GameObject bot_gun, bool mina)
    {
        Ragdoll_start();
        if (mina)
            Ragdoll_AddForce();
        bot_gun.active = false;
        bot.active = false;
        yield return new WaitForSeconds(5);
        bot.active = true;
        bot_gun.active = true;
        Ragdoll_end();
        bot_scr._Start();
    }

    public virtual void Init()
    {
        // With parent "A" and model "B" this looks up "A/B/Bip01/Bip01 taz"; every bone must sit
        // at exactly its path.
        taz = GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz");
        spina = GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina");
        head = GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 head");
        uparmR =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 R kluch/Bip01 R UpperArm");
        lowarmR =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 R kluch/Bip01 R UpperArm/Bip01 R lowarm");
        uparmL =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 L kluch/Bip01 L UpperArm");
        lowarmL =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 spinaup/Bip01 neck/Bip01 L kluch/Bip01 L UpperArm/Bip01 L lowarm");
        uplegR =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 R Thigh");
        lowlegR =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 R Thigh/Bip01 R icra");
        uplegL =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 L Thigh");
        lowlegL =
            GameObject.Find(_parent.name + "/" + _model.name + "/Bip01/Bip01 taz/Bip01 spina/Bip01 L Thigh/Bip01 L icra");
        // Needs a Collider on the parent; without these calls the physical bones would push
        // against it.
        Transform parent = transform.parent;
        Physics.IgnoreCollision(taz.collider, parent.collider, true);
        Physics.IgnoreCollision(spina.collider, parent.collider, true);
        Physics.IgnoreCollision(head.collider, parent.collider, true);
        Physics.IgnoreCollision(uparmR.collider, parent.collider, true);
        Physics.IgnoreCollision(lowarmR.collider, parent.collider, true);
        Physics.IgnoreCollision(uparmL.collider, parent.collider, true);
        Physics.IgnoreCollision(lowarmL.collider, parent.collider, true);
        Physics.IgnoreCollision(uplegR.collider, parent.collider, true);
        Physics.IgnoreCollision(lowlegR.collider, parent.collider, true);
        Physics.IgnoreCollision(uplegL.collider, parent.collider, true);
        Physics.IgnoreCollision(lowlegL.collider, parent.collider, true);
    }

    public virtual void Start()
    {
        Init();
        // Bones start as kinematic triggers, so animation moves them until a death coroutine runs.
        Ragdoll_end();
    }

    public virtual void Ragdoll_AddForce()
    {
        // Mask 1 << 18 keeps only layer 18 within 1 unit of taz; each hit body gets force 1520,
        // radius 17 and upward modifier 2.
        Collider[] cols = Physics.OverlapSphere(taz.transform.position, 1, 1 << 18);
        foreach (Collider col in cols)
        {
            if (col && col.rigidbody)
                col.rigidbody.AddExplosionForce(1520, taz.transform.position, 17.0f, 2.0f);
        }
    }

    public virtual void Ragdoll_start()
    {
        // Each bone stops being kinematic, so forces move it, and stops being a trigger, so it
        // collides.
        lowlegR.rigidbody.isKinematic = false;
        lowlegR.collider.isTrigger = false;
        uplegR.collider.isTrigger = false;
        uplegR.rigidbody.isKinematic = false;
        lowlegL.rigidbody.isKinematic = false;
        lowlegL.collider.isTrigger = false;
        uplegL.collider.isTrigger = false;
        uplegL.rigidbody.isKinematic = false;
        taz.rigidbody.isKinematic = false;
        taz.collider.isTrigger = false;
        lowarmR.rigidbody.isKinematic = false;
        lowarmR.collider.isTrigger = false;
        uparmR.collider.isTrigger = false;
        uparmR.rigidbody.isKinematic = false;
        lowarmL.rigidbody.isKinematic = false;
        lowarmL.collider.isTrigger = false;
        uparmL.collider.isTrigger = false;
        uparmL.rigidbody.isKinematic = false;
        spina.collider.isTrigger = false;
        spina.rigidbody.isKinematic = false;
        head.rigidbody.isKinematic = false;
        head.collider.isTrigger = false;
    }

    public virtual void Ragdoll_end()
    {
        // Exact reverse of Ragdoll_start for the same eleven bones.
        taz.rigidbody.isKinematic = true;
        taz.collider.isTrigger = true;
        lowarmR.rigidbody.isKinematic = true;
        lowarmR.collider.isTrigger = true;
        uparmR.collider.isTrigger = true;
        uparmR.rigidbody.isKinematic = true;
        lowarmL.rigidbody.isKinematic = true;
        lowarmL.collider.isTrigger = true;
        uparmL.collider.isTrigger = true;
        uparmL.rigidbody.isKinematic = true;
        spina.collider.isTrigger = true;
        spina.rigidbody.isKinematic = true;
        head.rigidbody.isKinematic = true;
        head.collider.isTrigger = true;
        lowlegR.rigidbody.isKinematic = true;
        lowlegR.collider.isTrigger = true;
        uplegR.collider.isTrigger = true;
        uplegR.rigidbody.isKinematic = true;
        lowlegL.rigidbody.isKinematic = true;
        lowlegL.collider.isTrigger = true;
        uplegL.collider.isTrigger = true;
        uplegL.rigidbody.isKinematic = true;
    }

    public virtual void Main()
    {
    }
}
