/*
 * Switches the hub between three cameras (yowie selection, free roaming outside, and the hut
 * interior) and animates close-up focus shots within the active one. ChangeCamera records the new
 * static currentLocation and snaps to it: it enables only the matching camera, restores that
 * camera's start pose, places or hides the yowie instances, and moves the player avatar, toggling
 * exterior and interior objects and ambient audio. focusCameraOn and undoFocus fill
 * FromPos/FromRot and ToPos/ToRot and start a countdown that Update blends over. An interior focus
 * also keeps toTransform, so the camera follows the target after the blend ends. Start must run
 * first, since it records the start poses and creates the yowie instances the other methods use.
 */
using System.Collections;
using UnityEngine;

public enum CameraChangeType
{
    SNAP,
    FANCY_TRANSITION
};

public enum CameraLocation
{
    YOWIE_SELECT,
    FREE_ROAMING,
    HUT_INTERIOR,
    HUT_INTERIOR_CHANGING_ROOM,
};

public class HubCameraManager : MonoBehaviour
{
    /// <summary>
    /// Interior close-up: the camera sits 3.5 units from the target on the pivot side and 1.3 units
    /// up. It first faces the target and is then yawed 25 degrees, so the target sits off-centre.
    /// </summary>
    private const float INTERIOR_CAMERA_CLOSE_UP_ANGLE = 25;
    private const float INTERIOR_CAMERA_CLOSE_UP_DISTANCE = 3.5f;
    private const float INTERIOR_CAMERA_CLOSE_UP_HEIGHT = 1.3f;
    /// <summary>
    /// Close-up yaw is the target yaw minus 168. The camera is placed in front of the target, where
    /// 180 would face it head-on, so the shot ends 12 degrees to one side of it.
    /// </summary>
    private const float YOWIE_CAMERA_CLOSE_UP_ANGLE = 168;

    /// <summary>
    /// Duration in seconds of the focus, undo and interior pivot blends; both update routines
    /// measure progress against this value.
    /// </summary>
    private const float TRANSITION_TIME = 0.75f;
    /// <summary>
    /// Pivot yaw for the changing room; the hut interior uses 0.
    /// </summary>
    private const float PIVOT_ROT = 45;

    /// <summary>
    /// Fixed interior camera poses indexed by room: 0 for HUT_INTERIOR and 1 for
    /// HUT_INTERIOR_CHANGING_ROOM, matching eulerPivotAnglesByRoomType.
    /// </summary>
    public Transform[] cameraTransformsByRoomType;

    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before the manager starts and after it
    /// is destroyed.
    /// </summary>
    public static HubCameraManager Instance;
    public GameObject[] exteriorHubHideableObjects;
    public GameObject[] interiorHubHidableObjects;
    public GameObject[] yowiePrefabs;
    /// <summary>
    /// Built in Start from yowiePrefabs, one slot per prefab. A null prefab leaves a null slot,
    /// which every loop over these instances skips.
    /// </summary>
    private GameObject[] yowieInstances;

    public GameObject[] exteriorEnviromentAudioSources;
    
    public Camera yowieCamera;
    public Camera freeRoamCamera;
    public Camera hutInteriorCamera;
    public Camera currentCamera;

    /// <summary>
    /// Parallel to gameExitPoints: the exit recorded by usedExitPoint selects the re-entry point at
    /// the same index.
    /// </summary>
    public Transform[] gameReentryStartPoints;
    /// <summary>
    /// Static, so it outlives this instance. -1 means no exit is recorded; a snap to FREE_ROAMING
    /// uses it once and resets it to -1.
    /// </summary>
    private static int lastExitPointIndex = -1;
    public Transform[] gameExitPoints;

    public Transform interiorCameraPivot;
    public Transform interiorPlayerStartPoint;
    public Transform interiorPlayerHutSpot;
    public Transform interiorPlayerChangingRoomSpot;
    public Transform playerStartPoint;
    public Transform yowieSelect;
    public Transform yowieHub;

    /// <summary>
    /// Static and changed only by ChangeCamera; it selects which camera every focus, undo and
    /// update routine drives.
    /// </summary>
    public static CameraLocation currentLocation = CameraLocation.HUT_INTERIOR_CHANGING_ROOM;
    private Transform fromTransform;
    /// <summary>
    /// Interior target being followed, set only by an interior focusCameraOn. While it is set,
    /// isFocused is true, updateTracking follows it and the pivot blend leaves the camera alone.
    /// </summary>
    private Transform toTransform;
    /// <summary>
    /// Room indexes for the pivot blend. snapToCamera assigns them together with
    /// pivotTransitionTime, so they are valid whenever that countdown is positive.
    /// </summary>
    private int fromInteriorIndex = -1;
    private int toInteriorIndex = -1;

    private Vector3 yowieSelectStartPos = new Vector3();
    private Vector3 freeCameraStartPos = new Vector3();
    /// <summary>
    /// Free-roam pose captured when a focus starts and restored by undoFocus; the StartPos fields
    /// instead hold the scene poses captured once in Start.
    /// </summary>
    private Vector3 freeCameraTempStartPos = new Vector3();
    /// <summary>
    /// Endpoints of the focus blend run by updateFocusTransition.
    /// </summary>
    private Vector3 FromPos;
    private Vector3 ToPos;

    private Quaternion yowieSelectStartRot;
    private Quaternion freeCameraStartRot;
    private Quaternion freeCameraTempStartRot;

    private Quaternion FromRot;
    private Quaternion ToRot;

    private float[] eulerPivotAnglesByRoomType = { 0, PIVOT_ROT };
    /// <summary>
    /// Seconds left in the interior pivot blend; 0 or less means none is running.
    /// </summary>
    private float pivotTransitionTime = 0;
    private float currentInteriorRotation;

    /// <summary>
    /// Seconds left in the focus blend; isDoingTransition decides whether Update blends or tracks.
    /// </summary>
    private float transitionTime = 0;
    private bool isDoingTransition = false;

    /// <summary>
    /// True only while an interior focus target is held, because toTransform is assigned only in
    /// the interior branch of focusCameraOn; a free-roam or yowie-select focus never makes it true.
    /// </summary>
    public bool isFocused()
    {
        return toTransform != null;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
        Instance = this;
        // Exterior ambient audio starts off; movePlayerToExterior turns it back on.
        changeEnviromentAudio(false);
        if (yowieCamera != null)
        {
            // Scene poses are recorded before any camera moves, so snapToCamera and undoFocus can
            // return to them.
            yowieSelectStartPos = yowieCamera.transform.position;
            yowieSelectStartRot = yowieCamera.transform.rotation;
            yowieCamera.gameObject.SetActive(false);
        }
        
        if (freeRoamCamera != null)
        {
            freeRoamCamera.gameObject.SetActive(false);
            freeCameraStartPos = freeRoamCamera.transform.position;
            freeCameraStartRot = freeRoamCamera.transform.rotation;
        }

        if (hutInteriorCamera != null)
        {
            hutInteriorCamera.gameObject.SetActive(false);
        }

        yowieInstances = new GameObject[yowiePrefabs.Length];
        for (int counter = 0; counter < yowiePrefabs.Length; counter++)
        {
            if (yowiePrefabs[counter] == null)
                continue;

            yowieInstances[counter] = (GameObject)GameObject.Instantiate(yowiePrefabs[counter]);
            // Instantiated copies get "(Clone)" appended; removing it lets focusOnYowie and
            // setUpYowie match the prefab names.
            yowieInstances[counter].name = yowieInstances[counter].name.Replace("(Clone)", string.Empty);
            yowieInstances[counter].SetActive(false);
        }
    }

    void Update()
    {
        // The pivot blend runs every frame whatever the focus state, so a room change and a focus
        // can animate together.
        updatePivotTransition();

        if (!isDoingTransition)
            updateTracking();
        else
            updateFocusTransition();
    }

    /// <summary>
    /// Once an interior focus blend has finished, recomputes the close-up pose from the target's
    /// current position each frame so the camera follows it; other locations have nothing to track.
    /// </summary>
    void updateTracking()
    {
        if (toTransform == null)
            return;

        switch (currentLocation)
        {
            case CameraLocation.HUT_INTERIOR:
            case CameraLocation.HUT_INTERIOR_CHANGING_ROOM:
                // Horizontal direction from target to pivot: y is flattened and the vector
                // renormalised, so the offset is a fixed 3.5 units in the horizontal plane. For
                // example, with the pivot at the origin and the target at (0,0,-5), forward is
                // (0,0,1), so the camera sits at (0,1.3,-1.5) looking along -z and is then yawed
                // 25 degrees.
                Vector3 forward = (interiorCameraPivot.position - toTransform.position).normalized;
                forward.y = 0;
                forward.Normalize();

                hutInteriorCamera.transform.position = trackTransformInterirorPos(toTransform, forward);
                hutInteriorCamera.transform.forward = -forward;
                hutInteriorCamera.transform.Rotate(new Vector3(0, INTERIOR_CAMERA_CLOSE_UP_ANGLE, 0));
                break;
        }
    }

    /// <summary>
    /// Blends the active location's camera from FromPos/FromRot to ToPos/ToRot as transitionTime
    /// counts down. timePc is the elapsed fraction of TRANSITION_TIME: with 0.75 set and 0.3 s
    /// elapsed, 0.45 remains and timePc is 0.4.
    /// </summary>
    void updateFocusTransition()
    {
        transitionTime -= Time.deltaTime;
        float timePc = Mathf.Clamp01(1 - transitionTime / TRANSITION_TIME);

        Camera cameraToMove = null;
        switch (currentLocation)
        {
            case CameraLocation.FREE_ROAMING:
                cameraToMove = freeRoamCamera;
                break;
            case CameraLocation.HUT_INTERIOR:
            case CameraLocation.HUT_INTERIOR_CHANGING_ROOM:
                cameraToMove = hutInteriorCamera;

                // The interior target may move, so ToPos and ToRot are recomputed every frame. The
                // camera rotation is set here only to read back ToRot; the Slerp below overwrites
                // it in the same frame.
                if (toTransform != null)
                {
                    Vector3 forward = (interiorCameraPivot.position - toTransform.position).normalized;
                    forward.y = 0;
                    forward.Normalize();

                    ToPos = trackTransformInterirorPos(toTransform, forward);
                    hutInteriorCamera.transform.forward = -forward;
                    hutInteriorCamera.transform.Rotate(new Vector3(0, INTERIOR_CAMERA_CLOSE_UP_ANGLE, 0));
                    ToRot = hutInteriorCamera.transform.rotation;
                }
                break;
            case CameraLocation.YOWIE_SELECT:
                cameraToMove = yowieCamera;
                break;
        }

        if (timePc < 1)
        {
            cameraToMove.transform.position = Vector3.Lerp(FromPos, ToPos, timePc);
            cameraToMove.transform.rotation = Quaternion.Slerp(FromRot, ToRot, timePc);
        }
        else
        {
            // Finished: the camera lands exactly on the end pose. An interior focus keeps
            // toTransform, so updateTracking takes over from the next frame.
            isDoingTransition = false;
            transitionTime = 0;
            fromTransform = null;

            cameraToMove.transform.position = ToPos;
            cameraToMove.transform.rotation = ToRot;
        }
    }

    /// <summary>
    /// Turns the interior pivot, and moves the interior camera between the two room poses, while
    /// pivotTransitionTime counts down. timePc can pass 1 on the last frame, but LerpAngle, Lerp
    /// and Slerp clamp it, so that frame lands on the target room. Halfway from room 0 to room 1
    /// the pivot is at 22.5 degrees.
    /// </summary>
    void updatePivotTransition()
    {
        if (pivotTransitionTime <= 0)
            return;

        pivotTransitionTime -= Time.deltaTime;
        float timePc = 1 - (pivotTransitionTime / TRANSITION_TIME);

        interiorCameraPivot.rotation = Quaternion.Euler(new Vector3(0, Mathf.LerpAngle(eulerPivotAnglesByRoomType[fromInteriorIndex], eulerPivotAnglesByRoomType[toInteriorIndex], timePc), 0));
        // While a target is focused, tracking owns the camera, so only the pivot turns.
        if (toTransform != null)
            return;

        hutInteriorCamera.transform.position = Vector3.Lerp(cameraTransformsByRoomType[fromInteriorIndex].position, cameraTransformsByRoomType[toInteriorIndex].position, timePc);
        hutInteriorCamera.transform.rotation = Quaternion.Slerp(cameraTransformsByRoomType[fromInteriorIndex].rotation, cameraTransformsByRoomType[toInteriorIndex].rotation, timePc);
    }

    /// <summary>
    /// Close-up position: 3.5 units along forward from the target and 1.3 units up. A target at
    /// (2,0,0) with forward (1,0,0) gives (5.5,1.3,0).
    /// </summary>
    private Vector3 trackTransformInterirorPos(Transform toTrack, Vector3 forward)
    {
        return toTrack.position + forward * INTERIOR_CAMERA_CLOSE_UP_DISTANCE + Vector3.up * INTERIOR_CAMERA_CLOSE_UP_HEIGHT;
    }

    private Quaternion trackTransformInterirorRot(Transform toTrack, Vector3 forward)
    {
        return Quaternion.Euler(new Vector3(0, Vector3.Angle(-forward, Vector3.forward) + INTERIOR_CAMERA_CLOSE_UP_ANGLE, 0));
    }

    /// <summary>
    /// Names are compared case-insensitively against the instance names with "(Clone)" stripped.
    /// The first match is focused with the default duration and plays its select animation; a miss
    /// only logs.
    /// </summary>
    public void focusOnYowie(string yowieName)
    {
        for (int counter = 0; counter < yowieInstances.Length; counter++)
        {
            if (yowieInstances[counter] == null || yowieInstances[counter].name.ToLower() != yowieName.ToLower())
                continue;

            focusCameraOn(yowieInstances[counter].transform, true, TRANSITION_TIME);

            StartCoroutine(StartYowieOnSelectAnim(yowieInstances[counter].GetComponentInChildren<Animator>()));
            return;
        }

        Debug.Log("HubCameraManager: Unable to find YOWIE. Cannot Focus.");
    }

    /// <summary>
    /// Waits one second, then holds OnSelect true for a single frame so the animator sees it once,
    /// like a trigger.
    /// </summary>
    IEnumerator StartYowieOnSelectAnim(Animator animator)
    {
        yield return new WaitForSeconds(1);

        animator.SetBool("OnSelect", true);
        yield return new WaitForEndOfFrame();
        animator.SetBool("OnSelect", false);
    }

    /// <summary>
    /// Starts a blend from the active camera's current pose towards a close-up of target; where the
    /// close-up ends depends on currentLocation.
    /// </summary>
    public void focusCameraOn(Transform target, bool doAimRightOfTarget, float transisionTime = TRANSITION_TIME)
    {
        // Only the target's horizontal facing is used, so a tilted target still gets a level
        // offset.
        Vector3 forward = new Vector3(target.forward.x, 0, target.forward.z).normalized;

        // Clearing toTransform first stops any earlier interior tracking; only the interior case
        // sets it again.
        toTransform = null;
        fromTransform = null;

        switch (currentLocation)
        {
            case CameraLocation.FREE_ROAMING:
                FromPos = freeRoamCamera.transform.position;
                FromRot = freeRoamCamera.transform.rotation;

                // Saved so undoFocus can return the free-roam camera here.
                freeCameraTempStartPos = FromPos;
                freeCameraTempStartRot = FromRot;

                // The camera is detached from the player and its follow script is disabled, so
                // neither moves it during the blend; undoFocus re-enables the script.
                freeRoamCamera.transform.parent = null;
                SimpleTargetCamBase freeCamTrack = freeRoamCamera.GetComponent<SimpleTargetCamBase>();
                freeCamTrack.enabled = false;

                // Four units in front of the target and one unit up. A target at the origin facing
                // +z gives ToPos (0,1,4) and a yaw of -168.
                ToPos = target.position + forward * 4 + Vector3.up * 1;
                
                ToRot = Quaternion.Euler(new Vector3(0, target.eulerAngles.y - YOWIE_CAMERA_CLOSE_UP_ANGLE, 0));
                break;
            case CameraLocation.HUT_INTERIOR:
            case CameraLocation.HUT_INTERIOR_CHANGING_ROOM:
                FromPos = hutInteriorCamera.transform.position;
                FromRot = hutInteriorCamera.transform.rotation;
                // No fixed end pose here: updateFocusTransition computes it each frame from this
                // target.
                toTransform = target;  
                break;
            case CameraLocation.YOWIE_SELECT:
                FromPos = yowieCamera.transform.position;
                FromRot = yowieCamera.transform.rotation;

                ToPos = target.position + forward * 4 + Vector3.up * 1;
                ToRot = Quaternion.Euler(new Vector3(0, target.eulerAngles.y - YOWIE_CAMERA_CLOSE_UP_ANGLE, 0));
                break;
        }

        transitionTime = transisionTime;
        isDoingTransition = true;
    }

    /// <summary>
    /// Records the index of the exit point whose name matches exactly, or -1 when none does. The
    /// next snap to FREE_ROAMING places the player at the re-entry point with that index and then
    /// clears it.
    /// </summary>
    public void usedExitPoint(string exitPointName)
    {
        lastExitPointIndex = -1;
        for (int counter = 0; counter < gameExitPoints.Length; counter++)
        {
            if (gameExitPoints[counter] == null || gameExitPoints[counter].name != exitPointName)
                continue;

            lastExitPointIndex = counter;
            break;
        }
        Debug.Log("Last exit point set to [" + lastExitPointIndex + "]");
    }

    /// <summary>
    /// Blends the active camera back to its unfocused pose over TRANSITION_TIME and drops any
    /// tracked target.
    /// </summary>
    public void undoFocus()
    {
        toTransform = null;
        fromTransform = null;

        switch (currentLocation)
        {
            case CameraLocation.FREE_ROAMING:
                // If a focus blend is still running, the reverse blend starts from the pose that
                // blend was heading for, not from the camera's current pose.
                FromPos = isDoingTransition ? ToPos : freeRoamCamera.transform.position;
                FromRot = isDoingTransition ? ToRot : freeRoamCamera.transform.rotation;

                // Re-enabling the follow script reverses what focusCameraOn disabled.
                SimpleTargetCamBase freeCamTrack = freeRoamCamera.GetComponent<SimpleTargetCamBase>();
                freeCamTrack.enabled = true;

                ToPos = freeCameraTempStartPos;
                ToRot = freeCameraTempStartRot;
                break;
            case CameraLocation.HUT_INTERIOR:
            case CameraLocation.HUT_INTERIOR_CHANGING_ROOM:
                FromPos = isDoingTransition ? ToPos : hutInteriorCamera.transform.position;
                FromRot = isDoingTransition ? ToRot : hutInteriorCamera.transform.rotation;

                // Room index 0 for HUT_INTERIOR and 1 for the changing room.
                ToPos = cameraTransformsByRoomType[currentLocation == CameraLocation.HUT_INTERIOR ? 0 : 1].position;
                ToRot = cameraTransformsByRoomType[currentLocation == CameraLocation.HUT_INTERIOR ? 0 : 1].rotation;
                break;
            case CameraLocation.YOWIE_SELECT:
                FromPos = isDoingTransition ? ToPos : yowieCamera.transform.position;
                FromRot = isDoingTransition ? ToRot : yowieCamera.transform.rotation;

                ToPos = yowieSelectStartPos;
                ToRot = yowieSelectStartRot;
                break;
        }

        transitionTime = TRANSITION_TIME;
        isDoingTransition = true;
    }

    /// <summary>
    /// Any running focus blend and tracked target are dropped before switching. currentLocation is
    /// updated first, so snapToCamera sees the new value while receiving the old one as a
    /// parameter.
    /// </summary>
    public void ChangeCamera(CameraLocation newLocation, CameraChangeType changeType)
    {
        CameraLocation lastLocation = currentLocation;
        currentLocation = newLocation;
        isDoingTransition = false;

        transitionTime = 0;
        toTransform = null;
        fromTransform = null;

        if (changeType == CameraChangeType.SNAP)
        {
            snapToCamera(newLocation, lastLocation);
        }
        else
        {
            Debug.Log("Camera transitions have not been set up yet!");
        }
    }

    /// <summary>
    /// Activates only the camera for the new location, with the hut camera serving both interior
    /// locations. It then sets that camera's pose and places the yowies and the player. oldLocation
    /// decides whether the player is warped and whether the interior pivot animates.
    /// </summary>
    private void snapToCamera(CameraLocation cameraLocation, CameraLocation oldLocation)
    {
        if (yowieCamera != null)
        {
            yowieCamera.gameObject.SetActive(cameraLocation == CameraLocation.YOWIE_SELECT);
        }

        if (freeRoamCamera != null)
        {
            // Unparented before it may be disabled, because movePlayerToExterior parents it to the
            // player avatar.
            freeRoamCamera.transform.parent = null;
            freeRoamCamera.gameObject.SetActive(cameraLocation == CameraLocation.FREE_ROAMING);
        }

        if (hutInteriorCamera != null)
        {
            hutInteriorCamera.gameObject.SetActive(cameraLocation == CameraLocation.HUT_INTERIOR || cameraLocation == CameraLocation.HUT_INTERIOR_CHANGING_ROOM);
        }

        switch (cameraLocation)
        {
            case CameraLocation.YOWIE_SELECT:
                if (yowieCamera != null)
                {
                    yowieCamera.transform.position = yowieSelectStartPos;
                    yowieCamera.transform.rotation = yowieSelectStartRot;
                    currentCamera = yowieCamera;
                }

                setUpYowie(yowieSelect);
                break; 
            case CameraLocation.FREE_ROAMING:
                if (freeRoamCamera != null)
                {
                    freeRoamCamera.transform.position = freeCameraStartPos;
                    freeRoamCamera.transform.rotation = freeCameraStartRot;
                    currentCamera = freeRoamCamera;
                }

                setUpYowie(yowieHub);
                
                // Warps when arriving from elsewhere or when an exit point is recorded; a
                // FREE_ROAMING to FREE_ROAMING snap with no exit leaves the player where they are.
                // For example, after usedExitPoint matched index 2, the player goes to
                // gameReentryStartPoints[2] and the index resets to -1, so it applies once.
                bool doWarp = (oldLocation != CameraLocation.FREE_ROAMING || lastExitPointIndex >= 0);
                movePlayerToExterior(lastExitPointIndex < 0 ? playerStartPoint : gameReentryStartPoints[lastExitPointIndex], oldLocation, doWarp);
                
                if (lastExitPointIndex >= 0)
                    lastExitPointIndex = -1;
                break;
            case CameraLocation.HUT_INTERIOR_CHANGING_ROOM:
                currentInteriorRotation = PIVOT_ROT;
                // Arriving from any location except yowie select, the pivot and camera animate
                // from room 0 to room 1; from yowie select they snap straight to room 1.
                if (oldLocation != CameraLocation.YOWIE_SELECT)
                {
                    toInteriorIndex = 1;
                    fromInteriorIndex = 0;
                    pivotTransitionTime = TRANSITION_TIME;
                }
                else
                {
                    interiorCameraPivot.localEulerAngles = new Vector3(0, currentInteriorRotation, 0);
                    if (hutInteriorCamera != null)
                    {
                        hutInteriorCamera.transform.rotation = cameraTransformsByRoomType[1].rotation;
                        hutInteriorCamera.transform.position = cameraTransformsByRoomType[1].position;
                        currentCamera = hutInteriorCamera;
                    }
                }

                hideYowie();
                // For the changing room, the same spot is both the entry point and the walk
                // destination.
                movePlayerToInterior(interiorPlayerChangingRoomSpot, interiorPlayerChangingRoomSpot);
                break;
            case CameraLocation.HUT_INTERIOR:
                currentInteriorRotation = 0;
                // Only a move from the changing room animates back from room 1 to room 0; every
                // other arrival snaps.
                if (oldLocation == CameraLocation.HUT_INTERIOR_CHANGING_ROOM)
                {
                    toInteriorIndex = 0;
                    fromInteriorIndex = 1;
                    pivotTransitionTime = TRANSITION_TIME;
                }
                else
                {
                    interiorCameraPivot.localEulerAngles = new Vector3(0, currentInteriorRotation, 0);
                    if (hutInteriorCamera != null)
                    {
                        hutInteriorCamera.transform.rotation = cameraTransformsByRoomType[0].rotation;
                        hutInteriorCamera.transform.position = cameraTransformsByRoomType[0].position;
                        currentCamera = hutInteriorCamera;
                    }
                }

                hideYowie();
                movePlayerToInterior(interiorPlayerStartPoint, interiorPlayerHutSpot);
                break;
        }
    }

    /// <summary>
    /// Shows the exterior objects, hides the interior ones and turns ambient audio on. It then
    /// positions the player and attaches the free-roam camera to follow it.
    /// </summary>
    private void movePlayerToExterior(Transform placePlayerAt, CameraLocation oldLocation, bool doWarp = false)
    {
        hideOrShowObjects(exteriorHubHideableObjects, true);
        hideOrShowObjects(interiorHubHidableObjects, false);

        changeEnviromentAudio(true);

        // When the facade reports no active avatar, the positional overload is called with the
        // placement pose. In that case the avatar is always warped and sent a step forward.
        bool avatarExists = YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance;
        if (!avatarExists)
        {
            YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject(placePlayerAt.position, placePlayerAt.rotation);
        }
        
        GameObject player = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
        NavMeshAgent playerNavMesh = player.GetComponent<NavMeshAgent>();
        
        if (doWarp || !avatarExists)
        {
            playerNavMesh.Warp(placePlayerAt.position);
            player.transform.rotation = placePlayerAt.rotation;
        }

        ExteriorPlayerControls playerMovement = player.GetComponent<ExteriorPlayerControls>();
        playerMovement.doAllowUserMovement = true;
        playerMovement.cameraToUseForRaycast = freeRoamCamera;

        // The camera is parented 6.5 units up and 6 units behind the player, looking at a point 5
        // units ahead. A player at the origin facing +z puts the camera at (0,6.5,-6), aimed at
        // (0,0,5).
        freeRoamCamera.transform.parent = player.transform;
        freeRoamCamera.transform.position = player.transform.position + Vector3.up * 6.5f - player.transform.forward * 6;
        freeRoamCamera.transform.LookAt(player.transform.position + player.transform.forward * 5);

        SimpleTargetCamBase camScript = freeRoamCamera.GetComponent<SimpleTargetCamBase>();
        if (camScript != null)
        {
            camScript.SetTargetObject(player, Vector3.forward * 5);
        }

        if (doWarp || !avatarExists)
        {
            // After a warp, the agent is sent 2 units ahead so it walks a short step forward.
            playerNavMesh.SetDestination(player.transform.position + player.transform.forward * 2);
        }
    }

    /// <summary>
    /// Swaps to the interior objects, silences ambient audio and walks the player to moveTo with
    /// user movement disabled.
    /// </summary>
    private void movePlayerToInterior(Transform ifNotDownstairsPlacePlayerAt, Transform moveTo)
    {
        hideOrShowObjects(exteriorHubHideableObjects, false);
        hideOrShowObjects(interiorHubHidableObjects, true);

        changeEnviromentAudio(false);

        if (!YOWAPP_AvatarFacade.Instance.doesCurretPlayersAvatarHaveAnActiveInstance)
        {
            YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject(ifNotDownstairsPlacePlayerAt.position, ifNotDownstairsPlacePlayerAt.rotation);
        }
        
        GameObject player = YOWAPP_AvatarFacade.Instance.getCurrentPlayersAvatarGameObject();
        NavMeshAgent playerNavMesh = player.GetComponent<NavMeshAgent>();

        // A player higher than 10 units is warped to the first transform before walking; otherwise
        // it walks from where it stands.
        if (player.transform.position.y > 10)
        {
            playerNavMesh.Warp(ifNotDownstairsPlacePlayerAt.position);
            player.transform.rotation = ifNotDownstairsPlacePlayerAt.rotation;
        }

        playerNavMesh.SetDestination(moveTo.position);

        ExteriorPlayerControls playerMovement = player.GetComponent<ExteriorPlayerControls>();
        playerMovement.doAllowUserMovement = false;
    }

    /// <summary>
    /// Write-only toggles for the two object groups, using the same helper that skips nulls.
    /// </summary>
    public bool exteriorObjectsVisible
    {
        set {
            hideOrShowObjects(exteriorHubHideableObjects, value);
        }
    }

    public bool interiorObjectsVisible
    {
        set
        {
            hideOrShowObjects(interiorHubHidableObjects, value);
        }
    }

    /// <summary>
    /// Skips null arrays and null entries, so scenes may leave slots unassigned.
    /// </summary>
    void hideOrShowObjects(GameObject[] objectsToShowOrHide, bool doShow)
    {
        if (objectsToShowOrHide == null || objectsToShowOrHide.Length == 0)
            return;

        for (int counter = 0; counter < objectsToShowOrHide.Length; counter++)
        {
            if (objectsToShowOrHide[counter] == null)
                continue;

            objectsToShowOrHide[counter].SetActive(doShow);
        }
    }

    void hideYowie()
    {
        for (int counter = 0; counter < yowieInstances.Length; counter++)
        {
            if (yowieInstances[counter] == null)
                continue;

            yowieInstances[counter].SetActive(false);
        }
    }

    /// <summary>
    /// Shows each yowie instance only if root has a child whose name starts with the instance's
    /// name, and moves it to that child's pose. If several children match, the last one wins. A
    /// null root leaves the instances as they are.
    /// </summary>
    void setUpYowie(Transform root)
    {
        if (root == null)
            return;

        for (int counter = 0; counter < yowieInstances.Length; counter++)
        {
            if (yowieInstances[counter] == null)
                continue;

            bool shouldShow = false;
            for (int subCatCounter = 0; subCatCounter < root.childCount; subCatCounter++)
            {
                Transform child = root.GetChild(subCatCounter);
                if (child.name.StartsWith(yowieInstances[counter].name))
                {
                    shouldShow = true;
                    yowieInstances[counter].transform.position = child.position;
                    yowieInstances[counter].transform.rotation = child.rotation;
                }
            }

            yowieInstances[counter].SetActive(shouldShow);
        }
    }

    /// <summary>
    /// Skips null entries and entries whose activeInHierarchy already matches the requested state.
    /// </summary>
    private void changeEnviromentAudio(bool doTurnOn)
    {
        if (exteriorEnviromentAudioSources == null || exteriorEnviromentAudioSources.Length == 0)
            return;

        for (int counter = 0; counter < exteriorEnviromentAudioSources.Length; counter++)
        {
            if (exteriorEnviromentAudioSources[counter] == null || exteriorEnviromentAudioSources[counter].activeInHierarchy == doTurnOn)
                continue;

            exteriorEnviromentAudioSources[counter].SetActive(doTurnOn);
        }
    }
}
