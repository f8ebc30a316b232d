/*
 * Handles one spot where the player lists a car for sale. A car with a CarIdentifier that enters
 * the trigger while the spot is free shows the area, starts a placement check and drops the sign;
 * the same car leaving undoes all three. After CarOnSale marks the car for sale, buyers spawn on
 * timers, up to three at a time. Each buyer takes a free npcPoints slot and is tracked in
 * spawnedNpcs until RemoveNpc, ClearNpcs or CarSold. While busy, the area ignores other cars, and
 * ShowArea and CloseArea do nothing.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CarSaleAreaController : MonoBehaviour
{
    [SerializeField]
    CarSaleManager carSaleManager;

    [SerializeField]
    int id;

    [SerializeField]
    GameObject area;

    [SerializeField]
    Transform areaFrame;

    [SerializeField]
    CarSaleSignController sign;

    [SerializeField]
    ParticleSystem signParticle;

    [SerializeField]
    float npcSpawnDistance = 35f;

    [SerializeField]
    List<Transform> npcPoints;

    /// <summary>
    /// Set by ActiveSale and cleared by DeactiveSale; while true, ShowArea, CloseArea and the enter
    /// trigger return early.
    /// </summary>
    bool isBusy;

    public GameObject _car;

    /// <summary>
    /// Maps each buyer to the npcPoints slot it holds; any slot found among the values is taken.
    /// </summary>
    Dictionary<GameObject, Transform> spawnedNpcs = new Dictionary<GameObject, Transform>();

    public int Id { get { return id; } }

    public bool IsBusy { get { return isBusy; } }

    Coroutine coroutine;

    int npcCounter;
    float npcSpawnTime;

    private void Awake()
    {
        area.SetActive(false);
        sign.gameObject.SetActive(false);

        npcCounter = 0;
    }

    public void ShowArea()
    {
        if (isBusy) return;

        area.SetActive(true);
    }

    public void CloseArea()
    {
        if (isBusy) return;

        area.SetActive(false);
    }

    public void ActiveSale(GameObject car)
    {      
        _car = car;
        isBusy = true;
      
        // Killing tweens first keeps a pending hide from DeactiveSale from deactivating the sign
        // after it drops. The sign is lifted to y 2 and falls to y 0, becoming usable only on
        // arrival.
        sign.transform.DOKill();
        var pos = sign.transform.position;
        pos.y = 2f;
        sign.transform.position = pos;
        sign.gameObject.SetActive(true);
        pos.y = 0;
        sign.ShowSaleSign();
        sign.transform.DOMove(pos, 0.65f).SetEase(Ease.InOutBack).OnComplete(() =>
        {
            sign.Usable();
        });
    }

    public void LoadSale(GameObject car)
    {
        ActiveSale(car);
        sign.Accept();
    }

    public void DeactiveSale()
    {     
        _car = null;
        isBusy = false;
        sign.UnUsable();

        sign.transform.DOKill();
        var pos = sign.transform.position;
        pos.y = 2f;
        sign.transform.DOMove(pos, 0.35f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            sign.gameObject.SetActive(false);
        });
    }

    public void CheckArea(GameObject car)
    {
        _car = car;

        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }

        coroutine = StartCoroutine(CheckCarInRightPlace());
    }

    public void StopCheck()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (isBusy || !other.TryGetComponent(out CarIdentifier _)) return;

        // ShowArea must run before ActiveSale, which sets isBusy and would make ShowArea return
        // early.
        ShowArea();
        CheckArea(other.gameObject);
        ActiveSale(other.gameObject);
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject != _car) return;

        StopCheck();
        // DeactiveSale clears isBusy first; otherwise CloseArea would return without hiding the
        // area.
        DeactiveSale();
        CloseArea();
    }

    IEnumerator CheckCarInRightPlace()
    {
        // Polls every 0.2 s while the car exists. A yaw within 10 degrees of 90 or 270, at under 1
        // unit from the area centre, punches the frame. The extra 0.201 s wait makes the gap 0.401
        // s, longer than the 0.4 s punch.
        while (_car)
        {
            var angle = Mathf.Abs(_car.transform.eulerAngles.y);

            if ((angle > 80 && angle < 100) || (angle > 260 && angle < 280))
            {
                if (Vector3.Distance(_car.transform.position, transform.position) < 1)
                {                   
                    areaFrame.DOComplete();
                    areaFrame.localScale = Vector3.one;
                    areaFrame.DOPunchScale(Vector3.one * 0.08f, 0.4f, 1, 2f);

                    yield return new WaitForSeconds(0.201f);
                }
            }

            yield return new WaitForSeconds(.2f);
        }
    }

    public void CarOnSale(bool check, float price)
    {
        _car.GetComponent<VehicleUseController>().OnSale(check);

        var item = _car.GetComponent<CarIdentifier>().itemData;

        item.state = check ? ItemState.FOR_SALE : ItemState.USED;

        // Any pending spawn is cancelled first, so toggling the sale never stacks timers; the
        // first buyer then comes after npcSpawnTime.
        CancelInvoke("SpawnNpc");

        if (check)
        {
            item.price = price;

            item.saleAreaId = id;

            GetNpcSpawnTime();

            Invoke("SpawnNpc", npcSpawnTime);
        }
        else
        {
            CancelInvoke("SpawnNpc");
            ClearNpcs();
        }
    }

    /// <summary>
    /// The delay comes from the price and base price of the car the sign holds.
    /// </summary>
    public void GetNpcSpawnTime()
    {
        npcSpawnTime = carSaleManager.GetNpcSpawnTime(sign.carData.price, sign.carData.basePrice);
    }

    /// <summary>
    /// At most three buyers per car, each on a free npcPoints slot; delays grow as 3, then 6 times
    /// the base spawn time.
    /// </summary>
    public void SpawnNpc()
    {
        if (npcCounter == 3)
        {
            CancelInvoke("SpawnNpc");
            return;
        }

        Vector3 npcSpawnArea = NpcSpawner.Instance.GetRandomSpawnPoint(npcSpawnDistance, transform.position);

        GameObject npc = Instantiate(carSaleManager.GetAnNpc(), npcSpawnArea, Quaternion.identity);

        // First throws when every slot is taken, so npcPoints needs at least three entries.
        Transform npcPoint = npcPoints.First(x => !spawnedNpcs.ContainsValue(x));

        npc.GetComponent<CarSaleNpcController>().Init(this, npcPoint, sign.carData);

        npcCounter++;

        spawnedNpcs.Add(npc, npcPoint);

        if(npcCounter != 3)
        Invoke("SpawnNpc", npcSpawnTime * 3 * npcCounter);
    }

    public void ClearNpcs()
    {
        npcCounter = 0;

        foreach (var item in spawnedNpcs.Keys)
        {
            Destroy(item);
        }

        spawnedNpcs.Clear();
    }

    /// <summary>
    /// When one of three buyers leaves, the next spawn is scheduled; a buyer counts once.
    /// </summary>
    public void RemoveNpc(GameObject npc)
    {
        if (!spawnedNpcs.Remove(npc)) return;

        npcCounter--;

        // At three buyers no timer is pending, so only a drop to two schedules one, npcSpawnTime *
        // 6 later.
        if(npcCounter == 2)
        {
            Invoke("SpawnNpc", npcSpawnTime * 3 * npcCounter);
        }
    }

    public void CarSold()
    {
        // RemoveCar reports whether the car is a gallery model; such a car is only deactivated,
        // while any other is destroyed.
        bool isGalleryModel = Managers.SaveManager.Instance.RemoveCar(sign.carData);

        //destroy the car on the area
        VehicleManager.Instance.RemoveCarToOwnedVehicles(_car);
        if (!isGalleryModel)
        {
            Destroy(_car);
        }
        else
        {
            _car.SetActive(false);
        }


        CancelInvoke("SpawnNpc");
        ClearNpcs();

        // Same order as on exit: isBusy must be false before CloseArea hides the area.
        DeactiveSale();
        CloseArea();
    }
}
