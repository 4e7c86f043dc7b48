/*
 * Gives each fish its stats from a FishProperties component in Awake. Each frame it then turns the
 * fish toward its direction of travel, measures velocity from last frame's position, and drives
 * bubble emission and swim animation speed from that velocity. Heading uses the previous frame's
 * velocity, since velocity is updated after the turn. A point-and-radius overlap test and
 * distances from the camera are also offered.
 */
using UnityEngine;

public class SnappySnacksFish : MonoBehaviour {

  private const float ANGLE_EASE_TIME = 0.1f;
  private const float TURN_EASE_TIME = 0.1f;
  private const float MAX_ANGLE = 60f;
  private const float MIN_VELOCITY_BEFORE_ANGLE_UPDATE = 0.1f;
  public float collisionRadius = 0.4f;
  public int foodPoints = 5;
  public int scorePoints = 5;
  public int rank;
  public Transform[] collisionPoints;

  protected PositionTracker tracker;

  protected Vector3 currentHeading = Vector3.zero;
  protected Vector3 desiredAngles = Vector3.zero;
  protected Vector3 angleVels = Vector3.zero;
  protected Vector3 angles = Vector3.zero;
  protected Vector3 worldVelocity = Vector3.zero;
  protected Vector3 lastGood = Vector3.right;
  protected Vector3 prevPos = Vector3.zero;
  protected float velAngleX = 0f;
  protected float velAngleY = 0f;

  protected ParticleEmitter bubbleEmitter;
  protected Animation _animation;

  protected virtual void Awake() {
    angles = transform.eulerAngles;
    prevPos = transform.position;
    bubbleEmitter = transform.GetComponentInChildren<ParticleEmitter>();
    _animation = GetComponentInChildren<Animation>();
    if (_animation) {
      _animation.Play("Swim");
    }

    // fish database settings
    FishProperties fishProps = GetComponentInChildren<FishProperties>();
    if (fishProps) {
      collisionRadius = fishProps.collisionRadius;
      foodPoints = fishProps.foodPoints;
      scorePoints = fishProps.scorePoints;
      rank = fishProps.rank;
      collisionPoints = fishProps.collisionPoints;
    }
  }

  public void Update() {
    // Paused frames are skipped; a zero deltaTime would also divide the velocity by zero.
    if (Time.timeScale == 0 || Time.deltaTime == 0) { return; }
    // Below 0.1 the last desired heading is kept rather than derived from a tiny velocity.
    if (worldVelocity.magnitude > MIN_VELOCITY_BEFORE_ANGLE_UPDATE) {
      // Pitch comes from the climb angle, clamped to 60 either way, so velocity (1, 1) gives -45;
      // yaw is 91 moving right and -91 otherwise.
      desiredAngles.x = Mathf.Clamp(Mathf.Atan2(-worldVelocity.y, Mathf.Abs(worldVelocity.x)) * Mathf.Rad2Deg, -MAX_ANGLE, MAX_ANGLE);
      desiredAngles.y = worldVelocity.x > 0 ? 91 : -91;
    }
    // lerp angle
    this.angles.x = Mathf.SmoothDampAngle(this.angles.x, desiredAngles.x, ref angleVels.x, ANGLE_EASE_TIME / worldVelocity.magnitude);
    this.angles.y = Mathf.SmoothDampAngle(this.angles.y, desiredAngles.y, ref angleVels.y, TURN_EASE_TIME + ANGLE_EASE_TIME / worldVelocity.magnitude);
    transform.eulerAngles = angles;

    // update velocity
    worldVelocity = (transform.position - prevPos) / Time.deltaTime / SnappySnacksController.Instance.scale;
    prevPos = transform.position;

    if (bubbleEmitter) {
      // Kept unrotated whatever way the fish faces.
      bubbleEmitter.transform.eulerAngles = Vector3.zero;
      // Faster fish emit more: the cap is speed times 20 plus 1, swung by half on a 10 s real-time
      // cycle, then scaled by a random 0 to 2.
      bubbleEmitter.maxEmission = (worldVelocity.magnitude * 20f + 1) * (1 + .5f * Mathf.Sin(Time.realtimeSinceStartup * Mathf.PI * 2 * .1f)) * Random.value * 2;
    }
    if (_animation && Time.timeScale > 0) {
      _animation["Swim"].speed = worldVelocity.magnitude * 0.5f;
    }
  }

  protected bool checkForFishCollision(SnappySnacksFish otherFish) {
    if (!otherFish) { return false; }

    // Overlap when any pair of points is closer in x and y than the summed radii, e.g. 0.8 for two
    // default 0.4 radii; z is ignored and null points are skipped.
    float combinedRadii = this.collisionRadius + otherFish.collisionRadius;
    for (int i = 0; i < collisionPoints.Length; i++) {
      if (collisionPoints[i] == null) { continue; }
      for (int k = 0; k < otherFish.collisionPoints.Length; k++) {
        if (otherFish.collisionPoints[k] == null) { continue; }
        float xDist = collisionPoints[i].position.x - otherFish.collisionPoints[k].position.x;
        float yDist = collisionPoints[i].position.y - otherFish.collisionPoints[k].position.y;
        if (Mathf.Sqrt(xDist * xDist + yDist * yDist) < combinedRadii) {
          return true;
        }
      }
    }
    return false;
  }
  public float xDistFromCam {
    get {
      return Mathf.Abs(transform.position.x - SnappyCamera.Instance.transform.position.x);
    }
  }
  public float distFromCam {
    get {
      float xDist = transform.position.x - SnappyCamera.Instance.transform.position.x;
      float yDist = transform.position.y - SnappyCamera.Instance.transform.position.y;
      return Mathf.Sqrt(xDist * xDist + yDist * yDist);
    }
  }
  /// <summary>
  /// Radians, measured from the camera's +x axis.
  /// </summary>
  public float angleFromCam {
    get {
      return Mathf.Atan2(transform.position.y - SnappyCamera.Instance.transform.position.y, transform.position.x - SnappyCamera.Instance.transform.position.x);
    }
  }
}
