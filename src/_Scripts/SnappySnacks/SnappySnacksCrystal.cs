/*
 * Rocks up to 20 degrees about the vertical axis and reports a pickup when it touches the player.
 */
using UnityEngine;

public class SnappySnacksCrystal : SnappySnacksFish {
  void Update() {
    transform.eulerAngles = Vector3.up * Mathf.Sin(Time.time * Mathf.PI * 2 * .3f) * 20f;
    if (checkForFishCollision(SSPlayerController.Instance))
      SnappySnacksController.Instance.playerGotPickup(this);
  }
}
