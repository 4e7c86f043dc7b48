/*
 * Moves the game camera each frame from a target position. The target drifts toward the mouse
 * while drift is on, is clamped to a rectangle around the origin, and eases its depth toward five
 * times the player's size scale. A slow depth sway and a short shake after Hit are then added on
 * top. recalculateCameraValues reads the controller's current play bounds and player size, and
 * reruns only when the screen size, coverage fraction, bounds or scale have changed. It stores the
 * values it compared against.
 */
using UnityEngine;

public class SnappyCamera : MonoBehaviour {
  public static SnappyCamera Instance;
  private PositionTracker tracker;

  /// <summary>
  /// Range the target's x and y are clamped to; it stays all zero, pinning x and y at the origin,
  /// until recalculateCameraValues runs with a controller present.
  /// </summary>
  private Rect movementBounds = new Rect(0, 0, 0, 0);

  private const float PADDING_TRACKING_TIME = 0.1f;
  private const float NO_PADDING_TRACKING_TIME = 0.3f;
  public static bool DO_USE_SCREEN_MOVE_PADDING = false;

  private const float SCREEN_MOVE_PADDING = 0.35f;
  public float cameraDistance = -1;
  /// <summary>
  /// Fraction of the play bounds the view spans on its fitted axis; the controller sets it from the
  /// player's size level.
  /// </summary>
  public float decimalOfPlayAreaCoverage = 0.80f;
  /// <summary>
  /// These start at -1 so the first Update always sees a change and recalculates.
  /// </summary>
  public float lastCoverageDecimal = -1;
  public float lastScreenWidth = -1;
  public float lastScreenHeight = -1;
  private Rect lastPlayerBounds;
  public float cameraViewAreaHeight;
  public float cameraViewAreaWidth;
  private Vector3 targetPos;
  public bool driftEnabled;

  private const float DRIFT_SPEED = 1f;

  private const float SWAY_AMOUNT = 0.5f;
  private const float SWAY_PERIOD = 15f;

  private float camDistVel;
  private float hitWobbleAmount = 0f;
  private float hitWobbleAmountVel = 0f;
  private float prevScale;

  // hit wobble
  private float lastHitTime = -999;
  private const float HIT_DECAY_TIME = 0.5f;
  private const float HIT_WOBBLE_FREQ = 8f;
  private const float HIT_WOBBLE_ROTATION_FREQ = 3f;
  private const float HIT_WOBBLE_AMOUNT = 0.4f;
  private const float HIT_WOBBLE_ROTATION_AMOUNT = 2f;

  /// <summary>
  /// Depth-only sway from the product of three sines at 1, 2.222 and 1.413 cycles per 15 seconds,
  /// giving an irregular drift that never exceeds 0.5 units.
  /// </summary>
  Vector3 sway {
    get {
      return Vector3.forward * Mathf.Sin(Time.time * Mathf.PI * 2 * 1f * 1f / SWAY_PERIOD) * Mathf.Sin(Time.time * Mathf.PI * 2 * 2.222f * 1f / SWAY_PERIOD) * Mathf.Sin(Time.time * Mathf.PI * 2 * 1.413f * 1f / SWAY_PERIOD) * SWAY_AMOUNT;
    }
  }
  /// <summary>
  /// Depth shake at 8 Hz whose envelope falls linearly from 1 at Hit to 0 after 0.5 s; e.g. 0.25 s
  /// after a hit the peak is 0.2 units. The -999 start keeps it at zero before any hit.
  /// </summary>
  Vector3 hitWobble {
    get {
      return Vector3.forward * Mathf.Sin((Time.time - lastHitTime) * Mathf.PI * 2 * HIT_WOBBLE_FREQ) * Mathf.Max(0, 1f - (Time.time - lastHitTime) / HIT_DECAY_TIME) * HIT_WOBBLE_AMOUNT;
    }
  }
  /// <summary>
  /// Same envelope as hitWobble, but a 3 Hz roll of up to 2 degrees about the z axis.
  /// </summary>
  Vector3 hitWobbleRotation {
    get {
      return Vector3.forward * Mathf.Sin((Time.time - lastHitTime) * Mathf.PI * 2 * HIT_WOBBLE_ROTATION_FREQ) * Mathf.Max(0, 1f - (Time.time - lastHitTime) / HIT_DECAY_TIME) * HIT_WOBBLE_ROTATION_AMOUNT;
    }
  }
  /// <summary>
  /// cameraDistance is positive when the camera starts at negative z.
  /// </summary>
  void Awake() {
    Instance = this;
    tracker = new PositionTracker(DO_USE_SCREEN_MOVE_PADDING ? PADDING_TRACKING_TIME : NO_PADDING_TRACKING_TIME);
    targetPos = transform.position;
    cameraDistance = -transform.position.z;
  }
  void Update() {
    // Recalculates only when a compared input changed since the last run.
    if (Screen.width != lastScreenWidth
      || Screen.height != lastScreenHeight
      || decimalOfPlayAreaCoverage != lastCoverageDecimal
      || SnappySnacksController.Instance != null 
        && SnappySnacksController.Instance.currentPlayerMovementBounds != lastPlayerBounds
      || SnappySnacksController.Instance.currPlayerSizeLevel.normScale != prevScale) {
      recalculateCameraValues();
    }
    prevScale = SnappySnacksController.Instance.currPlayerSizeLevel.normScale;
    // Target distance is five units per unit of player scale, e.g. 5 at scale 1 and 9 at scale
    // 1.8; this overwrites the value recalculateCameraValues sets.
    cameraDistance = 5f * SnappySnacksController.Instance.currPlayerSizeLevel.normScale;
    if (driftEnabled) {
      // Mouse offset from the screen centre, mapped from -1 at one edge to 1 at the other, so at
      // the right edge the target drifts right at 1 unit per second and at the centre it stays
      // still.
      Vector3 dir = new Vector3(Input.mousePosition.x / (Screen.width * .5f) - 1, Input.mousePosition.y / (Screen.height * .5f) - 1);
      targetPos += (Vector3.right * dir.x * Time.deltaTime * DRIFT_SPEED + Vector3.up * dir.y * Time.deltaTime * DRIFT_SPEED);
    }
    // Eases depth toward -cameraDistance over about half a second, so size changes zoom rather
    // than jump.
    targetPos.z = Mathf.SmoothDamp(targetPos.z, -cameraDistance, ref camDistVel, 0.5f, float.MaxValue, Time.deltaTime);
    // Clamped after drift, so drift can't carry the target past movementBounds.
    targetPos.x = Mathf.Clamp(targetPos.x, movementBounds.x, movementBounds.x + movementBounds.width);
    targetPos.y = Mathf.Clamp(targetPos.y, movementBounds.y, movementBounds.y + movementBounds.height);
    // Sway and wobble are added to the output only and never stored in targetPos, so they don't
    // build up from frame to frame.
    transform.position = targetPos + sway + hitWobble;
    // Overwrites the whole rotation each frame, so the camera has no rotation apart from the hit
    // roll.
    transform.eulerAngles = hitWobbleRotation;
  }
  /// <summary>
  /// Restarts the wobble envelope; the controller calls this from PlayerHit.
  /// </summary>
  public void Hit() {
    lastHitTime = Time.time;
  }
  /// <summary>
  /// Fits the view to the player bounds on the tighter axis and rebuilds movementBounds from the
  /// player's scale.
  /// </summary>
  void recalculateCameraValues() {
    if (SnappySnacksController.Instance == null) { return; }
    var playerMovementBounds = SnappySnacksController.Instance.currentPlayerMovementBounds;

    float playerBoundRatio = playerMovementBounds.width / playerMovementBounds.height;

    cameraViewAreaHeight = 0;
    cameraViewAreaWidth = 0;

    // calc camera height/width
    if (playerBoundRatio > camera.aspect) {//y-axis lock-in
      // Bounds wider than the screen fit on height: bounds 40 by 10 (ratio 4) on a 16:9 camera
      // with coverage 0.8 give height 8 and width about 14.2.
      cameraViewAreaHeight = (playerMovementBounds.height) * decimalOfPlayAreaCoverage;
      cameraViewAreaWidth = cameraViewAreaHeight * camera.aspect;
    }
    else {//x-axis lock-in
      // Narrower bounds fit on width instead, and height follows from the aspect.
      cameraViewAreaWidth = (playerMovementBounds.width) * decimalOfPlayAreaCoverage;
      cameraViewAreaHeight = cameraViewAreaWidth / camera.aspect;
    }
    
    // calc camera distance
    cameraDistance = 5f * SnappySnacksController.Instance.currPlayerSizeLevel.normScale;
    
    // calc movement bounds
    float xRatio = cameraViewAreaWidth / playerMovementBounds.width;
    float yRatio = cameraViewAreaHeight / playerMovementBounds.height;
    // The clamp rectangle shrinks as the player grows: scale 0.5 or less gives 18 by 5, 1.8 or
    // more gives 12 by 0 (y pinned), and 1.15 gives 15 by 2.5.
    movementBounds.width = Mathf.Lerp(18, 12, Mathf.InverseLerp(0.5f, 1.8f, SnappySnacksController.Instance.currPlayerSizeLevel.normScale));
    movementBounds.height = Mathf.Lerp(5, 0, Mathf.InverseLerp(0.5f, 1.8f, SnappySnacksController.Instance.currPlayerSizeLevel.normScale));
    // Centering after sizing keeps the size and puts x at minus half the width, e.g. -7.5 for
    // width 15.
    movementBounds.center = new Vector2(0, 0);

    // store off last values to make sure they didnt change
    lastPlayerBounds = playerMovementBounds;
    // Recorded only after a full run; the early return leaves them as they were, so Update retries
    // next frame.
    lastCoverageDecimal = decimalOfPlayAreaCoverage;
    lastScreenHeight = Screen.height;
    lastScreenWidth = Screen.width;
  }
  /// <summary>
  /// Editor outline of the clamp rectangle, drawn at the camera's position.
  /// </summary>
  void OnDrawGizmosSelected() {
    GizmosPlus.drawRect(transform.position, movementBounds);
  }
}
