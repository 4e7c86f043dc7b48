/*
 * Drives the player avatar: each frame it updates footstep trackers, turns user input into a
 * NavMeshAgent destination, and picks idle or run animation from how far the avatar really moved
 * since the last frame. Input is read only while movement is allowed and a registered controls
 * layer is interactive; point-and-click is tried first, the keyboard only when it gave nothing.
 * Vector3.zero means no destination throughout, so the world origin can never be a target.
 */
using UnityEngine;
using System;
using System.Collections;

public class ExteriorPlayerControls : MonoBehaviour
{
	private const string IDLE_ANIM_NAME = "Idle";
	private const string WALK_ANIM_NAME = "Run";
	private const string RUN_ANIM_NAME = "Run";

	private const float WALK_THRESHOLD = 1f;
	private const float RUN_THRESHOLD = 4f;
	private const float IDLE_TIME = 3f;

	private NavMeshAgent agent;
	private Animator animator;
	private Vector3 lastPos;

	public Vector3 newTargetPosition;
    public Transform leftFoot;
    public Transform rightFoot;
    private FootTracker leftFootTracker;
    private FootTracker rightFootTracker;

	public AvatarState currentState;

	public Camera cameraToUseForRaycast;

	public bool doAllowUserMovement = false;

	private static String[] IDLE_GESTURE_TRIGGERS = new[] {"Idle_Gesture_01", "Idle_Gesture_02", "Idle_Gesture_03", "Idle_Gesture_04", "Idle_Gesture_05"};
	private String chosenGesture = string.Empty;

	private bool isControlsLayerInteractive { get { return _controlsLayer != null && _controlsLayer.IsInteractive; } }

	private float idleTimer;

	private int idleHash;


	// Use this for initialization
	void Start ()
	{
		idleHash = Animator.StringToHash("Base Layer.Idle");

		currentState = AvatarState.IDLE;
		agent = gameObject.GetComponent<NavMeshAgent>();
		if(agent == null)
		{
			agent = gameObject.AddComponent<NavMeshAgent>();
		}

        leftFootTracker = new FootTracker(gameObject.transform, leftFoot);
        rightFootTracker = new FootTracker(gameObject.transform, rightFoot);

		animator = gameObject.GetComponentInChildren<Animator>();
		lastPos = transform.position;
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (agent == null)
            return;

        leftFootTracker.Update();
        rightFootTracker.Update();

		if(doAllowUserMovement && isControlsLayerInteractive)
		{
			newTargetPosition = updatePointAndClickNavigation();

			if(newTargetPosition == Vector3.zero)
			{
				newTargetPosition = updateKeyboardNavigation();
			}
		}
		else
		{
			// With user input off, an idle avatar plays a random gesture when the timer runs out
			// and then every 6 seconds; any other state resets it to IDLE_TIME. The timer starts
			// at 0, so the first idle frame gestures at once.
			if(currentState == AvatarState.IDLE)
			{
				idleTimer -= Time.deltaTime;
				if(idleTimer <= 0)
				{
					StartCoroutine(setRandomIdleGesture());
					idleTimer = 6.0f;
				}
			}
			else
			{
				idleTimer = IDLE_TIME;
			}
		}


		// When input is not read, a value other code wrote to the public newTargetPosition still
		// reaches the agent here; it is cleared at the end of every frame.
		if(newTargetPosition != Vector3.zero)
		{
			agent.SetDestination(newTargetPosition);
		}

		updateAnimationState();

		lastPos = transform.position;
		newTargetPosition = Vector3.zero;
	}


	IEnumerator setRandomIdleGesture()
	{
		chosenGesture = IDLE_GESTURE_TRIGGERS[UnityEngine.Random.Range(0, IDLE_GESTURE_TRIGGERS.Length)];
		animator.SetBool(chosenGesture, true);
		yield return new WaitForSeconds(IDLE_TIME);
		animator.SetBool(chosenGesture, false);
	}


	private void updateAnimationState()
	{
		// Speed comes from real displacement, not the agent, e.g. 0.05 units in 1/60 s is 3 units
		// per second, which selects WALK.
		float speed = (transform.position - lastPos).magnitude / Time.deltaTime;
		if (animator == null)
		    return;
		if (speed < WALK_THRESHOLD)
		{
			if(currentState != AvatarState.IDLE)
			{
				currentState = AvatarState.IDLE;
				animator.SetBool(RUN_ANIM_NAME, false);
			}
		}
        else if (currentState != AvatarState.WALK)
        {
            currentState = AvatarState.WALK;
            startRunning();
        }
	}


    private void startRunning()
    {
        // Outside the idle state, for instance mid-gesture, the run clip is forced directly; from
        // idle the Run bool alone drives the transition.
        if (animator.GetCurrentAnimatorStateInfo(0).nameHash != idleHash)
        {
            animator.Play(RUN_ANIM_NAME);
            animator.CrossFade(RUN_ANIM_NAME, .1f);
        }

        animator.SetBool(RUN_ANIM_NAME, true);
    }


	private Vector3 updatePointAndClickNavigation()
	{
		RaycastHit hit = new RaycastHit();
		Camera camera = cameraToUseForRaycast == null ? Camera.main : cameraToUseForRaycast;
		bool didHit = Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, 100);
		if(didHit)
		{
			InteractiveArea interactiveArea = hit.collider.gameObject.GetComponent<InteractiveArea>();
			if(interactiveArea != null)
			{
				interactiveArea.onMouseOver();
			}

			if(!_isControlsLayerClicked)
				return Vector3.zero;

			_isControlsLayerClicked = false;
			// Any area under the pointer gets a hover call every frame, click or not. A click on
			// plain ground returns the hit point; a click on an interactive area triggers it and
			// returns zero, so the avatar stays put.
			if(interactiveArea == null)
			{
				return hit.point;
			}
			else
			{
				interactiveArea.onUserInteraction();
			}
		}

		// A click whose ray hit nothing is dropped here, so it cannot fire later when the pointer
		// moves over something.
		_isControlsLayerClicked = false;
		return Vector3.zero;
	}


	private Vector3 updateKeyboardNavigation()
	{
		Vector3 keyboardInput = Vector3.zero;

		if( Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W) )
		{
			keyboardInput += transform.forward;
		}
		if( Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S) )
		{
			keyboardInput -= transform.forward;
		}
		if( Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D) )
		{
			keyboardInput += transform.right;
		}
		if( Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A) )
		{
			keyboardInput -= transform.right;
		}

		// The target is one unit step per held key from the avatar, relative to its own facing,
		// e.g. W plus D gives a point forward-right about 1.41 units away; opposite keys cancel to
		// zero, meaning no move.
		if(keyboardInput == Vector3.zero)
			return keyboardInput;
		else
			return transform.position + keyboardInput;
	}



	public void OnControlsLayerActivated(ExteriorPlayerControlsLayer layer)
	{
		// The first layer to activate is kept and later ones are ignored; deactivation only clears
		// the layer that matches.
		if(_controlsLayer == null)
			_controlsLayer = layer;
	}

	public void OnControlsLayerDeactivated(ExteriorPlayerControlsLayer layer)
	{
		if(_controlsLayer == layer)
			_controlsLayer = null;
	}

	public void OnControlsLayerClicked()
	{
		_isControlsLayerClicked = true;
	}

	private ExteriorPlayerControlsLayer _controlsLayer;

	private bool _isControlsLayerClicked;
}
