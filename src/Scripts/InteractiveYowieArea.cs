/*
 * On activation, stores relatedYowie in ChooseYowieScreen's static field even when it is empty,
 * and follows the ChooseYowie link only if the name is non-empty.
 */
using UnityEngine;

public class InteractiveYowieArea : InteractiveArea 
{
	public string relatedYowie;

	protected override void onAreaActivated()
    {
        if (activationCooldownTimer > 0)
        {
            return;
        }

        activationCooldownTimer = ACTIVATION_COOLDOWN;

		ChooseYowieScreen.AUTO_POP_UP_YOWIE = relatedYowie;

		if(relatedYowie != null && relatedYowie != string.Empty)
		{
			Facades<FlowFacade>.Instance.FollowLink("ChooseYowie");
		}
    }
}
