/*
 * Logs the pressed colour and follows NextScreen without storing the colour.
 */
using LitJson;

public class ChooseColorScreen : ScreenBase
{
    private void onColorPressed(string color)
    {
        UnityEngine.Debug.Log("FLOW: color=" + color);
        Facades<FlowFacade>.Instance.FollowLink("NextScreen");
    }
}
