using UnityEngine;
/// <summary>
/// Screen with scrolling up/down.
/// 
/// The Scene itself has to contain two DraggableScrollableListElement Prefabs.
/// On the prefab itself, the degree of Scrolling has to be defined as a BOX Collider.
/// On each prefab, the Scrolling behaviour has to be defined as a Message.
///     Set "methodName" to "ContentScroll" 
///     Set "Message Parameters" to "data"
///     Get the concerning label and set the "GuiObject" to "Label"
///     
/// </summary>
public class ScrollingScreenBase : ScreenBase
{
    //Defines the scrolling Direction
    const string SCROLL_UP = "Up";
    const string SCROLL_DOWN = "Down";
    
    /// <summary>
    /// Captured on enable and restored on disable, so each visit starts from the same scroll
    /// position.
    /// </summary>
    private Vector3   _baseScrollableGUIObjPos;
  
    //Link to the Gui Element of the screen
    public GUIEd_Object draggableWindow;
    public ScrollableGUIObject scrollableGUIObjectRef;
    
    //Speed of the scroll
    public float autoScrollRate = 1.0f;
    
    /// <summary>
    /// Move the Content Up and Down
    /// </summary>
    private void ContentScroll (string direction)
    {
        Debug.Log("SCROLL CONTENT " + direction);

        if(scrollableGUIObjectRef != null)
        {
            Vector3 p = scrollableGUIObjectRef.transform.position;
            
            Debug.Log("SCROLL CONTENT start " + p.y);
            Debug.Log("SCROLL CONTENT " + p.ToString());

            // Any direction other than "Up" scrolls down.
            if (direction == SCROLL_UP)
            {
                // Each call moves the world y by autoScrollRate; with rate 1, y goes from 10 to
                // 11.
                p.y += autoScrollRate;
            }
            else
            {
                p.y -= autoScrollRate;
            }

            Debug.Log("SCROLL CONTENT end " + p.y);

            scrollableGUIObjectRef.SetScroll(p);            
        }
    }
   
    void OnEnable()
    {
        if(scrollableGUIObjectRef != null)
        {
            _baseScrollableGUIObjPos = scrollableGUIObjectRef.transform.position;
        }
    }

    void OnDisable()
    {
        if(scrollableGUIObjectRef != null)
        {
            // Puts the content back where it was when the screen was enabled.
            scrollableGUIObjectRef.SetScroll(_baseScrollableGUIObjPos);        
        }
    }   
}
