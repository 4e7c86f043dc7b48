/*
 * An area that spawns one collectable crystal, at most once per instance, when it is activated
 * while HubCrystalManager reports that it holds crystal crystalIndex.
 */
using UnityEngine;

public class InteractiveHiddenCrystalArea : InteractiveArea
{
    public int crystalIndex = -1;
    private bool hasSpawnedCrystal;

    void Awake()
    {
        HubCrystalManager.RegisterInteractiveArea(this);
    }

    public override void onUserInteraction()
    {
        if (hasSpawnedCrystal || HubCrystalManager.Instance == null || !HubCrystalManager.Instance.hasCrystal(crystalIndex))
        {
            return;
        }

        base.onUserInteraction();
    }

    protected override void onAreaActivated()
    {
        if (activationCooldownTimer > 0)
        {
            return;
        }

        activationCooldownTimer = ACTIVATION_COOLDOWN;

        if (HubCrystalManager.Instance == null)
        {
            return;
        }

        Vector3 position = transform.position;
        // The crystal appears three units along the area's local right axis and is tagged with
        // this area's index.
        position += transform.right * 3;

        GameObject newCrystal = GameObject.Instantiate(HubCrystalManager.Instance.crystalPrefab, position, Quaternion.identity) as GameObject;
        Crystal crystal = newCrystal.GetComponent<Crystal>();
        crystal.crystalIndex = crystalIndex;

        // Nothing here clears this flag, so later interactions return early in onUserInteraction.
        hasSpawnedCrystal = true;
    }
}
