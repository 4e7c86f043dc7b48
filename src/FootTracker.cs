/*
 * Plays a random footstep sound each time a foot comes back down to less than 0.25 units above the
 * root.
 */
using System;
using UnityEngine;

public class FootTracker
{

    public FootTracker(Transform root, Transform foot) {
        this.root = root;
        this.foot = foot;
    }

    static String[] FOOTSTEP_SOUNDS = new [] { "pl_fs_run_01", "pl_fs_run_02", "pl_fs_run_03", "pl_fs_run_04" };
    private const float FOOT_STEP_HEIGHT_THRESHOLD = 0.25f;

    private Transform root;
    private Transform foot;
    private bool isUp;

    public void Update() {
        // isUp holds the previous frame's state, e.g. foot 0.3 above the root then 0.1 plays one
        // sound, and staying low plays no more.
        float footHeight = foot.position.y - root.position.y;
        if (FOOT_STEP_HEIGHT_THRESHOLD > footHeight) {
            if (isUp) {
                AudioFacade.Instance.PlaySound(FOOTSTEP_SOUNDS[UnityEngine.Random.Range(0, FOOTSTEP_SOUNDS.Length)]);
            }
            isUp = false;
        } else {
            isUp = true;
        }
    }

}
