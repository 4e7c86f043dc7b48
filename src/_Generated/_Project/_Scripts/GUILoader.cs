/*
 * A queued operation that moves loaded GUI screens from this object onto the registered layout,
 * then follows an optional flow link and destroys itself. StartOperation reparents every child
 * that has a GUIEd_Screen and keeps the other children. It then refreshes the layout's screen
 * arrays and marks the stage COMPLETE. With no registered layout, or when this object is the
 * layout, it completes at once without moving anything.
 */
using UnityEngine;
using ScreenCoordinateArray = System.Collections.Generic.List<GUIAnchor.ScreenCoordinate>;
using ScreenCoordinateDictionary = System.Collections.Generic.Dictionary<GUIColoured.ComplexColorValueKey, GUIAnchor.ScreenCoordinate>;

public class GUILoader : MonoBehaviour, IQueuedOperation
{
	private OperationStage _operationStage;
	
	/// <summary>
	/// Link specified by folder is executed after the objects are loaded
	/// </summary>
	public string _link;
		
	#region IQueuedOperation implementation
		public OperationStage operationStage 
		{
			get {
				return _operationStage;
			}
			set {
				_operationStage = value;
			}
		}
		
		public void StartOperation ()
		{
			GUIEd_Layout layout = null;
			if(Facades<GUILayoutFacade>.Instance != null)
			{
				layout = Facades<GUILayoutFacade>.Instance.layout;
			}
			if(layout == null || layout.gameObject == gameObject)
			{
				_operationStage = OperationStage.COMPLETE;
				return;
			}
			// Reparenting removes a child from this transform, so the index only advances past
			// children that stay.
			int kept = 0;
			while(transform.childCount > kept)
			{
				var child = transform.GetChild(kept).gameObject;
				var screen = child.GetComponent<GUIEd_Screen>();
				if(screen != null)
				{
					screen.transform.parent = layout.transform;
				}
				else
				{
					kept++;
				}
			}
			
			layout.RefreshScreenArrays();
			
			if(_link != null && _link != string.Empty)
			{
				Facades<FlowFacade>.Instance.FollowLink(_link);
			}
			
			_operationStage = OperationStage.COMPLETE;
			
			GameObject.Destroy(gameObject);
		}
	#endregion
}
