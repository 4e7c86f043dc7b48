/*
 * Only the style button moves the flow on, by following NextScreen; the next and back handlers
 * just log their argument.
 */
using LitJson;

public class ChooseStyleScreen : ScreenBase
{
    private void onNextPressed(string body)
    {
        UnityEngine.Debug.Log("FLOW:  next " + body);
    }

    private void onBackPressed(string body)
    {
        UnityEngine.Debug.Log("FLOW:  previous " + body);
    }

    private void onStylePressed()
    {
        UnityEngine.Debug.Log("FLOW: style set");
        Facades<FlowFacade>.Instance.FollowLink("NextScreen");
    }
}
