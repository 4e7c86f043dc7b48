/*
 * Stores the pressed gender on the ranger and follows NextScreen; a string naming no GENDER makes
 * Enum.Parse throw first.
 */
using UnityEngine;
using LitJson;
using System;

public class ChooseRangerScreen : ScreenBase
{
    private void onRangerPressed(string gender)
    {
        Debug.Log("FLOW: ranger=" + gender);
        Ranger.Instance.Gender = (GameDefines.GENDER)Enum.Parse(typeof(GameDefines.GENDER), gender);
        Facades<FlowFacade>.Instance.FollowLink("NextScreen");
    }
}
