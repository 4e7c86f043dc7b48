/*
 * Makes a scene object clickable. onUserInteraction either sends the player's avatar walking
 * toward the area with its NavMeshAgent or, when the avatar is already within
 * interactivityDistance, calls onAreaActivated, which subclasses override. Update runs two
 * per-frame checks: it hides rollOverObject on the first frame after onMouseOver stops being
 * called, and it counts down the cooldown that allows one activation per second.
 */
using UnityEngine;

public class InteractiveArea : MonoBehaviour
{
    protected const float ACTIVATION_COOLDOWN = 1.0f;

    public GameObject[] relatedGeometry;
    public GameObject rollOverObject;

    public Transform areaObervationPosition;

    public float interactivityDistance = 6;

    protected float activationCooldownTimer;

    protected bool isMouseOver;

	// Use this for initialization
	void Start ()
    {
        setup();
	}

    protected virtual void setup()
    {
        gameObject.layer = LayerMask.NameToLayer("Default");
    }

    public virtual void onUserInteraction()
    {
        GameObject currentAvatarGameObject = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();

        if (currentAvatarGameObject == null)
        {
            return;
        }

        float distanceToArea = Vector3.Distance(transform.position, currentAvatarGameObject.transform.position);
        // The test is strictly greater, so at exactly interactivityDistance the area activates.
        // Walking does not activate the area; a later call made from within range does.
        bool isUserWalkingToArea = distanceToArea > interactivityDistance;

        if(isUserWalkingToArea)
        {
            NavMeshAgent agent = currentAvatarGameObject.GetComponent<NavMeshAgent>();

            if (areaObervationPosition != null)
            {
                agent.destination = areaObervationPosition.position;
            }
            else
            {
                // With no observation point set, aim at a spot on the line from the area toward
                // the avatar, flattened to the horizontal. Example: interactivityDistance 6 gives
                // a spot about 4 units from the area on the avatar's side, inside the activation
                // range.
                Vector3 heading = transform.position - currentAvatarGameObject.transform.position;
                heading.y = 0;
                heading.Normalize();

                Vector3 distanceObservationPosition = transform.position - heading * interactivityDistance * 0.6666f;
                agent.destination = distanceObservationPosition;
            }
        }
        else
        {
            onAreaActivated();
        }
    }

    protected virtual void onAreaActivated()
    {
        if (activationCooldownTimer > 0)
        {
            return;
        }

        // Update subtracts frame time from this value, so further activations are ignored for one
        // second.
        activationCooldownTimer = ACTIVATION_COOLDOWN;

        Debug.Log("InteractiveArea: Area [" + this.name + "] was activated!");
    }

    public virtual void onMouseOver()
    {
        if (rollOverObject == null)
        {
            return;
        }

        if (!rollOverObject.activeInHierarchy)
        {
            rollOverObject.SetActive(true);
        }

        isMouseOver = true;
    }

    void Update()
    {
        if (rollOverObject != null && rollOverObject.activeInHierarchy)
        {
            if (isMouseOver)
            {
                isMouseOver = false;
            }
            else
            {
                rollOverObject.SetActive(false);
            }
        }

        if (activationCooldownTimer > 0)
        {
            activationCooldownTimer -= Time.deltaTime;
        }
    }

    void OnDrawGizmosSelected()
    {
        GizmosPlus.drawCircle(transform.position, transform.up, interactivityDistance, 30);
    }
}
