/*
 * Drives one race car's gameplay state. Start loads stats from configuration, and SetDriver
 * creates the balloon marker that item changes are reported to. GetItem stores a trap prefab for
 * the car, and UseItem spawns or applies it; AI cars call UseItem on a random timer. HitTrap
 * applies glue, ice or electric penalties, and coroutines restore the configured values
 * afterwards. An active barrier absorbs one rock collision or one trap. Speed and crash scores go
 * to the ScoreData component.
 */
using NorriLix;
using System;
using System.Collections;
using UnityEngine;

public class CarScript : MonoBehaviour
{
    [HideInInspector]
    public ClientData driverData;
    public RCCCarControllerV2 carCtrl;
    public GameObject item;
    public TypeItem typeItem = TypeItem.None;
    public TypeItem stateEffect = TypeItem.None;
    public string id;
    [HideInInspector]
    public ScoreData score;
    [Header("Particle Fx")]
    public GameObject cfxBarrier;
    public GameObject cfxGlue;
    public GameObject cfxIce;
    public GameObject cfxElec;
    float countEffTimeSec;
    public bool isBarrier;
    public GameObject balloonPf;

    CarConfig carCF;
    CarData carData;

    float countTime;
    [HideInInspector]
    public bool isAIControl;
    RCCAICarController aiCarControl;
    RCCAIWaypointsContainer waypointsContainer;
    BalloonScript balloon;
    Coroutine barrierRoutine;
    public bool isForward;

    float minimumCollisionForce = 5f;

    void Awake()
    {
        PB.Init();
        if (carCtrl == null)
        {
            carCtrl = GetComponent<RCCCarControllerV2>();
        }

        score = GetComponent<ScoreData>();
    }

    void Start()
    {
        // Configured stats for this id replace the controller's values. The car starts without
        // player control until ActiveControl is called.
        carCF = Local.GetConfig(typeof(CarConfig)) as CarConfig;
        carData = carCF.GetCarDataById(id);
        carCtrl.maxspeed = carData.MaxSpeed;
        carCtrl.engineTorque = carData.MaxEngineTorque;
        carCtrl.highspeedsteerAngle = carData.MaxSteerAngleAtHiSpd;
        carCtrl.brake = carData.MaxBrakeTorque;
        carCtrl.canControl = false;
    }

    void Update()
    {
        // An AI car holding an item schedules UseItem after Random.Range(2, 10), which is 2 to 9
        // whole seconds because the integer maximum is exclusive. The IsInvoking check stops a new
        // Invoke being queued every frame while one is pending.
        if (isAIControl && typeItem != TypeItem.None && !Singleton<HostGamePlayController>.Instance.isEndGame && !IsInvoking("UseItem"))
        {
            Invoke("UseItem", UnityEngine.Random.Range(2, 10));
        }
    }

    void FixedUpdate()
    {
        if (Singleton<HostGamePlayController>.Instance.timeStarted)
        {
            if (isForward)
            {
                // Inside FixedUpdate, Time.deltaTime is the fixed step. With a 0.02 s step, a
                // velocity score is added every 50 steps, about once per simulated second, while
                // isForward is true.
                countTime += Time.deltaTime;
                if (countTime >= 1)
                {
                    score.SetVelocityScore(carCtrl.speed);
                    countTime = 0;
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // A barrier is used up by hitting a Rock-tagged object, which destroys the rock. The
        // collision can still count as a crash below.
        if (isBarrier)
        {
            if (collision.gameObject.CompareTag("Rock"))
            {
                Destroy(collision.gameObject);
                isBarrier = false;
                Singleton<SFXController>.Instance.StopSound();
            }
        }

        // Collisions with no contacts, or a relative speed under 5, are not scored. For example,
        // 4.9 is ignored and 5.0 counts.
        if (collision.contacts.Length < 1 || collision.relativeVelocity.magnitude < minimumCollisionForce)
            return;

        score.SetScoreCrash();
    }

    public void ActiveControl()
    {
        carCtrl.canControl = true;
    }

    public void DisableControl()
    {
        carCtrl.canControl = false;
    }

    public void AIControl()
    {
        // Returning early stops repeated calls from adding a second AI controller.
        if (isAIControl)
        {
            return;
        }

        DisableControl();
        isAIControl = true;

        aiCarControl = gameObject.AddComponent<RCCAICarController>();

        waypointsContainer = FindObjectOfType(typeof(RCCAIWaypointsContainer)) as RCCAIWaypointsContainer;

        if (!waypointsContainer)
        {
            Debug.LogError("Waypoints Container Couldn't Found!");
        }

        // The AI starts at the closest waypoint rather than the first one.
        aiCarControl.currentWaypoint = NearestWayPoint();
    }

    public void GetItem(TypeItem _typeItem)
    {
        typeItem = _typeItem;
        // The prefab index is the enum's integer value minus one, so the type whose value is 1
        // uses itemPrf[0].
        item = Singleton<ItemManager>.Instance.itemPrf[(int)_typeItem - 1];

        Traps tp = item.GetComponent<Traps>();
        // The type is written onto the prefab's own Traps component, so every instance spawned
        // from it later carries that type.
        tp.typeItem = _typeItem;

        score.SetScoreItem();
        // itemId stays empty for Default and unlisted types.
        string itemId = string.Empty;
        switch (_typeItem)
        {
            case TypeItem.Default:
                break;
            case TypeItem.Glue:
                itemId = "glue";
                break;
            case TypeItem.Iec:
                itemId = "ice";
                break;
            case TypeItem.Electric:
                itemId = "elec";
                break;
            case TypeItem.Obstruct:
                itemId = "rock";
                break;
            case TypeItem.Barrier:
                itemId = "barrier";
                break;
            default:
                break;
        }

        balloon.SetItemImage(_typeItem);

        // Only remote human drivers are told their item. Local games and AI cars skip the network
        // send.
        if (!Singleton<HostGamePlayController>.Instance.IsLocal && !isAIControl)
        {
            Singleton<HostCarController>.Instance.SendItemId(driverData.uid, itemId);
        }
    }

    public void UseItem()
    {
        // With nothing held, the call does nothing and the balloon is left unchanged.
        if (item == null)
        {
            return;
        }


        switch (typeItem)
        {
            case TypeItem.Default:
                break;
            case TypeItem.Glue:
                Instantiate(item, transform.position, Quaternion.identity);
                break;
            case TypeItem.Iec:
                Instantiate(item, transform.position, Quaternion.identity);
                break;
            case TypeItem.Electric:
                // The electric projectile spawns one unit above the car with gravity off. It gets
                // a single forward force of 2000 and is destroyed after 3 s.
                GameObject obj = Instantiate(item, transform.position + Vector3.up, transform.rotation) as GameObject;
                Rigidbody rb = obj.AddComponent<Rigidbody>();
                rb.useGravity = false;
                rb.AddForce(transform.forward * 2000f);
                Destroy(obj, 3f);
                Singleton<SFXController>.Instance.ElectricalSFX();
                break;
            case TypeItem.Obstruct:
                Instantiate(item, transform.position, Quaternion.identity);
                break;
            case TypeItem.Barrier:
                // A barrier lasts 10 s. Stopping the previous coroutine means a second barrier
                // restarts the full 10 s instead of being cut short by the earlier timer.
                isBarrier = true;
                CreateEff(cfxBarrier, 10f);
                countEffTimeSec = 0;
                if (barrierRoutine != null)
                    StopCoroutine(barrierRoutine);
                barrierRoutine = StartCoroutine(CountEffectBarrier(10f));
                Singleton<SFXController>.Instance.BarrierSFX();

                break;
            default:
                break;
        }


        // Every use clears the balloon slot and the held item, so each pickup can be used once.
        balloon.ItemNull();

        item = null;
        typeItem = TypeItem.None;
    }

    public void HitTrap(TypeItem _typeItem, Traps _effect)
    {

        // An active barrier takes the whole hit: it ends, and the trap's effect is not applied.
        if (isBarrier)
        {
            isBarrier = false;
            Singleton<SFXController>.Instance.StopSound();
        }
        else
        {
            switch (_typeItem)
            {
                case TypeItem.Default:
                    break;
                case TypeItem.Glue:
                    // Glue caps max speed at the trap's slowSpeed. The coroutine restores the
                    // configured MaxSpeed after effectTime.
                    carCtrl.maxspeed = _effect.slowSpeed;
                    StartCoroutine(CountEffectTimeSlow(_effect.effectTime, _effect.slowSpeed));
                    Singleton<SFXController>.Instance.GlueSFX();
                    break;
                case TypeItem.Iec:
                    // Ice halves the high-speed steer angle, for example 30 to 15, until
                    // effectTime passes.
                    carCtrl.highspeedsteerAngle = carData.MaxSteerAngleAtHiSpd / 2;
                    StartCoroutine(CountEffectSteerAnger(_effect.effectTime));
                    Singleton<SFXController>.Instance.IceSFX();
                    break;
                case TypeItem.Electric:
                    // The engine is toggled off and control removed. The coroutine toggles the
                    // engine back and restores control, so these two KillOrStartEngine calls form
                    // a pair.
                    carCtrl.KillOrStartEngine();
                    carCtrl.canControl = false;
                    StartCoroutine(CountEffectKillEngine(_effect.effectTime));
                    break;
                case TypeItem.Obstruct:
                    break;
                case TypeItem.Barrier:
                    break;
                default:
                    break;

            }
        }
    }

    public void SetDriver(ClientData _data, Color color)
    {
        if (_data != null)
        {
            driverData = _data;
        }
        else
        {
            // A missing driver becomes a placeholder named "Computer" using the host's AI picture.
            driverData = new ClientData();
            driverData.userName = "Computer";
            driverData.picture = Singleton<HostGamePlayController>.Instance.aiPicture;
        }


        // The balloon goes under the UI balloon panel, with false keeping its prefab layout, and
        // is bound to this car.
        GameObject obj = (GameObject)Instantiate(balloonPf);
        obj.transform.SetParent(Singleton<GamePlayUICtrl>.Instance.BalloonPanel, false);
        balloon = obj.GetComponent<BalloonScript>();
        balloon.SetUpBalloon(transform, driverData, color);
    }

    int NearestWayPoint()
    {
        int closestWayPointIndex = 0;
        int wayPointCounter = 0;

        // The scan starts with waypoint 0's distance, and the strict < keeps the earlier index on
        // ties. For example, distances 5, 3, 3 return index 1.
        Vector3 tempDistance = waypointsContainer.waypoints[0].transform.position - transform.position;

        foreach (var item in waypointsContainer.waypoints)
        {
            Vector3 distance = item.transform.position - transform.position;
            if (distance.magnitude < tempDistance.magnitude)
            {
                tempDistance = distance;
                closestWayPointIndex = wayPointCounter;
            }

            wayPointCounter++;
        }

        return closestWayPointIndex;
    }

    void CreateEff(GameObject _Obj, float _time)
    {
        // Effects are parented to the car, sit 3 units above its origin, and are destroyed after
        // _time.
        GameObject obj = Instantiate(_Obj, Vector3.zero, Quaternion.identity) as GameObject;
        obj.transform.SetParent(transform);
        obj.transform.localPosition = new Vector3(0, 3, 0);
        Destroy(obj.gameObject, _time);
    }

    IEnumerator CountEffectTimeSlow(float waitTime, float speed)
    {
        CreateEff(cfxGlue, waitTime);

        // Brake input jumps to 100, eases toward 50 during the first half-second, then eases
        // toward 0. Gas is forced to 0 each frame because Mathf.Lerp clamps t; for example, 0.016
        // × 100000 is 1600, which clamps to 1.
        carCtrl.brakeInput = 100;
        float counttime = 0f;
        while (counttime < waitTime)
        {
            carCtrl.gasInput = Mathf.Lerp(carCtrl.gasInput, 0, Time.deltaTime * 100000f);
            if (counttime < 0.5f)
            {
                carCtrl.brakeInput = Mathf.Lerp(carCtrl.brakeInput, 50f, Time.deltaTime * 10f);
            }
            else
            {
                carCtrl.brakeInput = Mathf.Lerp(carCtrl.brakeInput, 0, Time.deltaTime * 10f);
            }

            counttime += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(0.01f);
        // Once the effect time has passed, the configured max speed is restored.
        carCtrl.maxspeed = carData.MaxSpeed;
    }

    IEnumerator CountEffectKillEngine(float _waitTime)
    {
        // A 0.5 s spark effect appears at once and again after each further second. With
        // effectTime 3, sparks appear at about 0, 1 and 2 s.
        CreateEff(cfxElec, 0.5f);
        float _counttime = 0;
        float _countEff = 0;
        while (_counttime < _waitTime)
        {
            if (_countEff >= 1f)
            {
                CreateEff(cfxElec, 0.5f);
                _countEff = 0;
            }

            _countEff += Time.deltaTime;
            _counttime += Time.deltaTime;
            yield return null;
        }

        carCtrl.canControl = true;
        carCtrl.KillOrStartEngine();
    }

    IEnumerator CountEffectSteerAnger(float _waitTime)
    {
        // The ice visual lasts exactly as long as the steering penalty.
        CreateEff(cfxIce, _waitTime);
        yield return new WaitForSeconds(_waitTime);
        carCtrl.highspeedsteerAngle = carData.MaxSteerAngleAtHiSpd;

    }

    IEnumerator CountEffectBarrier(float _waitTime)
    {
        // This runs even if a rock or trap already cleared isBarrier, so StopSound is called again
        // in that case.
        yield return new WaitForSeconds(_waitTime);
        isBarrier = false;
        Singleton<SFXController>.Instance.StopSound();
    }
}
