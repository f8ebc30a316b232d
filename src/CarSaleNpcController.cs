/*
 * Runs a buyer who walks by NavMeshAgent to a spot at a car sale area, waits there to be haggled
 * with, and then buys the car, walks away or is knocked down. Init stores the car and the target
 * and starts CheckDestination. On arrival, CheckDestination snaps the buyer into place and allows
 * Haggle, which hands the car's prices and this buyer to CarSaleTradeManager. Abandon sends him to
 * a random point, and the same coroutine destroys him there. A fast car or a fast body on layer 6
 * entering his trigger hands his child bodies to physics and removes him from the area.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Managers;
using UnityEngine;
using UnityEngine.AI;

public class CarSaleNpcController : MonoBehaviour
{
    [SerializeField] private InteractInfo interactInfo;
    [SerializeField] private Animator animator;
    private NavMeshAgent agent;

    private CarSaleAreaController carSaleAreaController;
    private Transform destination;

    [SerializeField] private Rigidbody child;
    [SerializeField] private CustomerData customerData;

    private Rigidbody[] rigidbodies;

    private bool isDied;
    private new Collider collider;

    private bool canHaggle;

    private Item _carData;

    private bool haggleDone;

    private void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        interactInfo.enabled = false;
        rigidbodies = child.GetComponentsInChildren<Rigidbody>();

        // Every body under child, child included, starts kinematic so the animator drives the pose
        // until a hit releases them.
        for (int i = rigidbodies.Count() - 1; i >= 0; i--)
        {
            rigidbodies[i].isKinematic=true;
        }

        collider = GetComponent<Collider>();
        
    }
    
    public void Init(CarSaleAreaController saleAreaController, Transform pos, Item carData)
    {
        _carData = carData;
        
        destination = pos;
        
        carSaleAreaController = saleAreaController;
        
        // CheckDestination, Haggle and the hit handling all use the area controller and
        // destination set here, so Init must run first.
        agent.SetDestination(destination.position);
      
        StartCoroutine(CheckDestination());
    }

    private IEnumerator CheckDestination()
    {
        animator.SetBool("Walking", true);
      
        // Arrival means being within 1 unit of the point 1 unit above the destination, since the
        // test compares the squared distance with 1.
        yield return new WaitUntil(() => (destination.position + Vector3.up - transform.position).sqrMagnitude <= 1f);

        // After Abandon, the second trip ends here, so a leaving buyer is removed instead of
        // becoming haggleable again.
        if (haggleDone)
        {
            Destroy(gameObject);
            yield break;
        }

        interactInfo.enabled = true;
        // Snapping to the exact spot and rotation removes whatever offset, up to 1 unit, the
        // arrival test allowed.
        agent.transform.position = destination.position + Vector3.up;
        transform.rotation = destination.rotation;
        canHaggle = true;
        animator.SetBool("Walking", false);
        agent.isStopped = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only cars whose Speed is above 10 knock the buyer down.
        if (other.CompareTag("Car") && other.GetComponent<car>().Speed > 10f)
        {
            // Turning off the collider keeps further contacts from running this code again.
            collider.enabled = false;
            
            isDied = true;
            
            agent.isStopped = true;
            child.isKinematic = false;
            
            foreach (var item in rigidbodies)
            {
                item.isKinematic = false;
            }

            animator.enabled = false;
            
            carSaleAreaController.RemoveNpc(gameObject);
            
            // The body stays for 5 seconds before it is removed.
            Destroy(gameObject,5f);
        }
        // Any layer 6 object with a Rigidbody moving faster than 4 units per second has the same
        // effect.
        if (other.gameObject.layer == 6 && other.TryGetComponent(out Rigidbody rb))
        {
            if (rb.velocity.magnitude > 4f)
            {
                collider.enabled = false;
                
                isDied = true;
            
                agent.isStopped = true;
                child.isKinematic = false;
            
                foreach (var item in rigidbodies)
                {
                    item.isKinematic = false;
                }

                animator.enabled = false;
            
                carSaleAreaController.RemoveNpc(gameObject);
            
                Destroy(gameObject,5f);
            }
        }
    }

    public void Haggle()
    {
        if (!canHaggle) return;
        // canHaggle is set only on a first arrival and cleared by Abandon, so clicks while he is
        // walking do nothing.
        CarSaleTradeManager.Instance.StartHaggle(carSaleAreaController.transform.position,destination,_carData.price,_carData.basePrice,customerData,_carData,this);
    }

    public void Accept()
    {
        interactInfo.enabled = false;
        animator.SetTrigger("Accept");
        // The area is told the car sold before the buyer is removed.
        carSaleAreaController.CarSold();
        Destroy(gameObject);
    }

    public void Thinking()
    {
        animator.SetTrigger("Thinking");
    }
    
    public void Refuse()
    {
        animator.SetTrigger("Refuse");
    }

    public void Abandon()
    {
        interactInfo.enabled = false;
        // Marks the haggle as finished so the next arrival removes the buyer, and he can't be
        // clicked again.
        haggleDone = true;
        canHaggle = false;
        Refuse();
        // The one-second delay lets the Refuse animation start before walking resumes.
        Invoke(nameof(WalkToGo),1f);
    }

    void WalkToGo()
    {
        agent.isStopped = false;
        destination = NpcSpawner.Instance.GetRandomWalkingPosition(35f, transform.position);
        agent.SetDestination(destination.position);
        StartCoroutine(CheckDestination());
        // The area drops the buyer as soon as he starts leaving, not when he is destroyed.
        carSaleAreaController.RemoveNpc(gameObject);
    }
}
