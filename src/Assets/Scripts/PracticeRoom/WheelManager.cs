/*
 * Draws a colour wheel of 12 quad blocks around the object and spins it about its local x axis.
 * Each 30-degree segment crossed steps the colour index by one through colourArray and invokes
 * onColourChangeCallback. Update runs one of three modes each frame: FREE_MOVING coasts and eases
 * toward the centre of the nearest segment, A_TO_B turns toward _targetDegrees at a fixed speed,
 * and LOCKED follows a vertical drag from PlanarTracker after startLockedMovement. Block and
 * colour indices are tracked separately, so palettes of any length wrap around the 12 blocks.
 */
using UnityEngine;

public class WheelManager : MonoBehaviour 
{
	/// <summary>
	/// A drag of the full screen height turns the wheel 180 degrees.
	/// </summary>
	public const float DECIMAL_DRAG_TO_DEGREES= (360f*0.5f); //abitrary amount
	public const float NUM_SEGMENTS = 12; //so 30 degrees per segment
	
	private const float COLOUR_BLOCK_DISTANCE = 0.91f;
	private const float COLOUR_BLOCK_WIDTH = 0.18f;
	private const float COLOUR_BLOCK_HEIGHT = 0.18f;
	
	/// <summary>
	/// Top speed shared by A_TO_B and the free-move step limit; it is multiplied by deltaTime to
	/// give the per-frame limit.
	/// </summary>
	private const float DEGREES_PER_SECOND = 80.001f;
	private const float FRICTION_MOD = 2f; //how fast the friction happens. We're using a factor of the degrees per second
	private const float STOPPED_THRESHOLD = 0.001f; //degrees per second to deem stopped.
												  
	
	public Material colourBlockMaterial;
	
	private Vector3 initialLocalRotation;
	
	
	public float offsetR;
	public float offsetH = 0.6f;
	public bool doShowGizmos;
	
	
	public Color[] colourArray;
	
	/// <summary>
	/// Created in Start. Until then setColourArray only stores the palette.
	/// </summary>
	private ColourBlock[] colourBlocks;
	
	private float _degreesPerSegment = 30f;
	
	public  WheelMovementState _state;
	
	
	private PlanarTracker inputTracker;
	
	private int _currentIndex;//the current index of what we want to return (0 to 11)
	private int _targetIndex; //the index we want to animate to.
	private int _currentColourIndex;
	private int _targetColourIndex;
	
	private float _previousDegrees;
	private float _startingLockedDegrees;
	private float _currentDegrees; //Current number of degrees round 
	private float _targetDegrees; //targe number of degrees to rotate towards
	private float _angularVelocity;
	
	private float _lockedMovementTranslation;
	
	public System.Action onColourChangeCallback;
	
	
	public int currentColourIndex	{	get {	return _currentColourIndex ;	}	}
	
	/// <summary>
	/// The setter clamps to the palette range, which needs colourArray to be non-null. It switches
	/// the wheel to A_TO_B, and the new index only becomes the current colour at Start or reset.
	/// </summary>
	public int targetColourIndex	{	get {	return _targetColourIndex;	}
										set 
										{	
											_state = WheelMovementState.A_TO_B;
											_targetColourIndex = Mathf.Clamp(value, 0,colourArray.Length - 1);
										}
										
										}
    
	public int currentIndex	{	get {	return _currentIndex;	}	}
    
	
	public int targetIndex
	{
		get 
		{	
			return _targetIndex;
		}
		
		set 
		{	
			_state = WheelMovementState.A_TO_B;
			// Folds any value into a segment index. For example, -1 becomes 12 + (-1) = 11, 12
			// becomes 0 and 25 becomes 1. The target angle is that index times 30 degrees.
			_targetIndex = value<0? 12+(value%12) : value== 12? 0 : value%12 ;
			_targetDegrees = _degreesPerSegment * _targetIndex; 
		}
		
	}
	
	/// <summary>
	/// Builds the blocks with the wheel temporarily at zero world rotation, then restores its local
	/// rotation. The rebuilt block layout therefore rotates along with the wheel.
	/// </summary>
	private void Start()
	{
		
		inputTracker = new PlanarTracker();
		inputTracker.doRequireMouseDown = true;
		
		initialLocalRotation = transform.localEulerAngles;
		transform.eulerAngles = Vector3.zero;
		
		// The wheel starts on whatever colour index was assigned before Start.
		_currentColourIndex = _targetColourIndex;
		
		_state = WheelMovementState.FREE_MOVING;
		
		
		
		
	
		colourBlocks = new ColourBlock[(int)NUM_SEGMENTS];
		
		// Shifts every block sideways along the wheel's right axis by offsetH times the block
		// half-width.
		Vector3 heightOffsetVector = transform.right * COLOUR_BLOCK_WIDTH * offsetH;
		
		//temp stuff
		Transform tempPositionParent = new GameObject().transform;
		
		// Two temporary transforms act as a spinning frame. The outer one faces the wheel's right
		// axis, and the inner one's right axis gives each block's radial direction as its local z
		// angle changes.
		Transform tempRotationParent = new GameObject().transform;
		tempRotationParent.parent = tempPositionParent;
		
		//reposition tempPositionParent
		
		tempPositionParent.forward = transform.right;
		tempPositionParent.position = transform.position;
		
		
		// Falls back to a material built from the "SolidVertexColorUnlit" shader in Resources when
		// none is assigned.
		Material material = colourBlockMaterial == null? new Material((Shader)Resources.Load("SolidVertexColorUnlit")):colourBlockMaterial;
		
		
		
		
		// Two triangles over four corners make a square quad with half-extents of 0.18.
		int[] quadTriangles =new int[]{0,1,2,2,3,0};
		Vector2[] uvs = new Vector2[]
		{
			new Vector2(0,0),
			new Vector2(0,1),
			new Vector2(1,1),
			new Vector2(1,0)
		};
		
		Vector3[] blockVertices = new Vector3[4];
		blockVertices[0] = new Vector3(	-COLOUR_BLOCK_WIDTH,-COLOUR_BLOCK_HEIGHT,0);
		blockVertices[1] = new Vector3(	-COLOUR_BLOCK_WIDTH,COLOUR_BLOCK_HEIGHT,0);
		blockVertices[2] = new Vector3(	COLOUR_BLOCK_WIDTH, COLOUR_BLOCK_HEIGHT,0);
		blockVertices[3] = new Vector3(	COLOUR_BLOCK_WIDTH, -COLOUR_BLOCK_HEIGHT,0);
		
		Vector3 blockPosition = transform.position + (tempRotationParent.right * COLOUR_BLOCK_DISTANCE);
		
		Vector3 tempEulerAngles;
		
		for (int i = 0; i < colourBlocks.Length; i++)
		{
			colourBlocks[i] = new ColourBlock();
			colourBlocks[i].blockObject = new GameObject(name+ "_ColourBlock_"+(i+1).ToString("D2") );
			
			//set up rotation for this segment
			tempEulerAngles = tempRotationParent.localEulerAngles;
			// Each block sits 30 degrees further round than the last, shifted by offsetR.
			tempEulerAngles.z = (-_degreesPerSegment*i)+offsetR;
			tempRotationParent.localEulerAngles = tempEulerAngles;
			
			//retrieve position 
			blockPosition = transform.position + (tempRotationParent.right * COLOUR_BLOCK_DISTANCE);
			
			colourBlocks[i].blockObject.transform.position = blockPosition;
			
			
			
			//turn to forward and move to height
			colourBlocks[i].blockObject.transform.LookAt(transform.position);
			// LookAt first points the block at the wheel centre; the sideways offset is applied
			// afterwards.
			colourBlocks[i].blockObject.transform.position = colourBlocks[i].blockObject.transform.position+heightOffsetVector;
			
			
			
			// Parenting after positioning keeps the world placement, so the blocks turn with the
			// wheel.
			colourBlocks[i].blockObject.transform.parent = transform;
			
			Mesh mesh = new Mesh();
			mesh.name = "colourBlockMesh";
			mesh.vertices = blockVertices;
			mesh.triangles = quadTriangles;
			mesh.RecalculateNormals();
			mesh.uv = uvs;
			
			colourBlocks[i].mesh = mesh;
			
			
			
			MeshFilter block_MF = colourBlocks[i].blockObject.AddComponent<MeshFilter>();
			block_MF.mesh = mesh;
			
			MeshRenderer block_MR = colourBlocks[i].blockObject.AddComponent<MeshRenderer>();
			block_MR.sharedMaterial = material;
			
			// The flash settings on TutorialMesh go from clear to white on its "_Color" property.
			TutorialMesh tutMesh = colourBlocks[i].blockObject.AddComponent<TutorialMesh>();
			
			
			tutMesh._flashColourProperty = "_Color";
			tutMesh._isFlashFromOriginalColour = false;
		
			tutMesh._flashFromColour = Color.clear;
			tutMesh._flashToColour = Color.white;
		}
		
		
		// Paints the blocks with whatever palette was assigned before Start.
		setColourArray(colourArray);
		
		
		//destroy temp stuff
		
		if (Application.isPlaying)
		{
			Destroy(tempRotationParent.gameObject);
			Destroy(tempPositionParent.gameObject);
			
		}
		else
		{
			DestroyImmediate(tempRotationParent.gameObject);
			DestroyImmediate(tempPositionParent.gameObject);
			
		}
		
		transform.localEulerAngles = initialLocalRotation;
	}
	
	/// <summary>
	/// Returns the wheel to segment 0 and its initial rotation, with targetColourIndex as the
	/// current colour, then repaints. _targetDegrees is left as it was.
	/// </summary>
	public void reset()
	{
		transform.localEulerAngles = initialLocalRotation;
		_currentIndex = 0;
		_currentDegrees = 0;
		_currentColourIndex = _targetColourIndex;
		_state = WheelMovementState.FREE_MOVING;
		
		setColourArray(colourArray);
	}
	
	/// <summary>
	/// Paints the six blocks from the current block backwards and the six from it forwards with
	/// matching colour offsets. The current block is therefore painted twice with the same colour.
	/// For example, i = 8 paints block current+2 with colour current+2. Indices are wrapped with
	/// Utils.Wrap against the block count and the palette length.
	/// </summary>
	public void setColourArray(Color[] newColourArray)
	{
		colourArray = newColourArray;
		
		if (colourBlocks== null || colourArray == null||colourArray.Length == 0)
		{
			return;
		}
		
		int halfBlocks =  colourBlocks.Length/2;
		
		int blockIndex,colourIndex;
		
		for (int i = 0; i < colourBlocks.Length; i++)
		{
			if (i < halfBlocks)
			{
				blockIndex = _currentIndex-i;
				colourIndex = _currentColourIndex-i;
			}
			else
			{
				blockIndex = _currentIndex+(i-halfBlocks);
				colourIndex = _currentColourIndex+(i-halfBlocks);
			}
			
			
			blockIndex = Utils.Wrap(blockIndex,0,colourBlocks.Length-1);
			colourIndex = Utils.Wrap(colourIndex,0,colourArray.Length-1);
			
			colourBlocks[blockIndex].setColour(colourArray[colourIndex]);
		}
		
	}
	
	/// <summary>
	/// Saves the current angle as the drag origin. It also subscribes to the tracker's input-ended
	/// event, so releasing the input returns the wheel to free movement.
	/// </summary>
	public void startLockedMovement()
	{
		_startingLockedDegrees =_currentDegrees;
		_state = WheelMovementState.LOCKED;
		
		inputTracker.onInputEndedCallback += endLockedMovement;
	}
	
	private void endLockedMovement()
	{
		// Unsubscribing stops repeated drags from stacking handlers.
		inputTracker.onInputEndedCallback -= endLockedMovement;
		
		_state = WheelMovementState.FREE_MOVING;
	}
	
	
	
	
	private void Update()
	{
		// The tracker watches the whole screen.
		inputTracker.update(new Rect(0,0,Screen.width,Screen.height));
		
		_previousDegrees = _currentDegrees;
		
		// The state before this frame's update is kept so a change out of A_TO_B or LOCKED can be
		// detected below.
		WheelMovementState previousState = _state;
		
		
		switch (_state)
		{
			case  WheelMovementState.FREE_MOVING:
				updateFreeMove();
				break;
				
			case  WheelMovementState.A_TO_B:
				updateAToBMove();
				break;	
				
			case  WheelMovementState.LOCKED:
				updateLockedMovement();
				break;	
		}
		
		
		//now do friction.
		if (_state ==		WheelMovementState.FREE_MOVING
			&& (previousState == WheelMovementState.A_TO_B || previousState == WheelMovementState.LOCKED))
		{
			// On the frame the wheel leaves an animation or drag, the existing velocity is kept at
			// 80 percent so the wheel coasts. Otherwise the velocity is this frame's angle change
			// eased toward zero.
			_angularVelocity*=0.8f;
		}
		else
		{
			_angularVelocity = Mathf.LerpAngle((_currentDegrees - _previousDegrees),0,Time.deltaTime*FRICTION_MOD);
		}
		
		if (Mathf.Abs(_angularVelocity) <= STOPPED_THRESHOLD)
		{
			_angularVelocity = 0;
		}
		
		
		// Keeps the angle within 0 to 360 before it is applied and turned into a segment.
		_currentDegrees = Utils.Wrap(_currentDegrees,0,360);
		
		
		// Only the x euler angle changes; the initial y and z are kept.
		if (_currentDegrees !=_previousDegrees)
		{
			Vector3 eulers = initialLocalRotation;
			eulers.x = _currentDegrees;
			transform.localEulerAngles = eulers;
		}
		
		updateSegement();
	}
	
	/// <summary>
	/// Segment 0 spans the 15 degrees either side of zero, so a segment changes at each
	/// half-segment boundary. For example, 44 degrees gives ceil(29/30) = 1, 46 degrees gives
	/// ceil(31/30) = 2, and 350 degrees gives ceil(335/30) = 12, which becomes 0 after the modulo.
	/// </summary>
	private void updateSegement()
	{
		
		int previousIndex = _currentIndex;
		
		float absCurrentDegrees = Mathf.Abs(_currentDegrees);
		
		float offsetAmount = _degreesPerSegment*0.5f;
		
		if (absCurrentDegrees < offsetAmount)
		{
			_currentIndex = 0;
		}
		else
		{
			int abs  = Mathf.CeilToInt((absCurrentDegrees-offsetAmount)/_degreesPerSegment);
			
			_currentIndex = _currentDegrees>0? abs: -abs;
			
			_currentIndex = _currentIndex%(int)NUM_SEGMENTS;
			
			
		}
		
		if (_currentIndex != previousIndex)
		{
			onIndexChange(previousIndex);
		}
		
		
	}
	
	/// <summary>
	/// Stops once the wheel is within one frame's step of _targetDegrees and has no velocity.
	/// Otherwise it measures where the angle sits inside its segment, with 0.5 at the segment
	/// centre, and pushes the velocity toward that centre. For example, at 10 degrees the position
	/// is 25/30, about 0.83, so velocity drops toward 0. At 20 degrees it is 5/30, about 0.17, so
	/// velocity rises toward 30. The push is at most 0.15 of one frame's step.
	/// </summary>
	private void updateFreeMove()
	{
		//first get the degrees per second traveled
		
		float maxRotationThisFrame = DEGREES_PER_SECOND * Time.deltaTime; //degrees per second
		
		//we only want to accelerate during stopping time.
		if ( Mathf.Abs(Mathf.DeltaAngle(_currentDegrees,_targetDegrees)) <= maxRotationThisFrame
			&& Mathf.Abs(_angularVelocity) <= STOPPED_THRESHOLD )
		{
			//needs no more updates.
			return;
		}
		
		
		float transformedDegrees = Mathf.Abs( _currentDegrees + (_degreesPerSegment*0.5f));//all this to make a 0.5f offset. 
		
		float zeroToThreeSixty = _currentDegrees<0? 360f-transformedDegrees: transformedDegrees;
		
		float segmentPos = zeroToThreeSixty%_degreesPerSegment/_degreesPerSegment;
		
		float accelerationAmount = Mathf.Abs(segmentPos-0.5f)*0.3f;
		
		
		if (segmentPos >0.5f)
		{
			_angularVelocity-=( maxRotationThisFrame*accelerationAmount);
		}
		else
		{
			_angularVelocity+=( maxRotationThisFrame*accelerationAmount);
		}
		
		if (Mathf.Abs(_angularVelocity) > STOPPED_THRESHOLD)
		{
			_currentDegrees  = Mathf.MoveTowardsAngle(_currentDegrees ,_currentDegrees+_angularVelocity,Mathf.Abs(_angularVelocity));
		}
	}
	
	/// <summary>
	/// Turns by the shortest way round at no more than 80 degrees per second. Free movement resumes
	/// once the wheel is within one step, and the last step is still applied on that frame.
	/// </summary>
	private void updateAToBMove()
	{
		//first get the degrees per second traveled
		
		float maxRotationThisFrame = DEGREES_PER_SECOND * Time.deltaTime; //degrees per second
		
		if ( Mathf.Abs(Mathf.DeltaAngle(_currentDegrees,_targetDegrees)) <= maxRotationThisFrame )
		{
			_state = WheelMovementState.FREE_MOVING;
		}
		
		_currentDegrees  = Mathf.MoveTowardsAngle(_currentDegrees ,_targetDegrees,maxRotationThisFrame);
		
			
	}
	
	/// <summary>
	/// Maps the vertical drag, as a fraction of screen height clamped to ±1, onto ±180 degrees from
	/// the angle at the start of the drag. A drag of half the screen height gives 90 degrees.
	/// Ending the tracking returns the wheel to free movement.
	/// </summary>
	private void updateLockedMovement()
	{
		
		//retrieve the locked degrees
		
		float diffDegrees = Mathf.Clamp(inputTracker.currentDiff.y/Screen.height, -1f,1f)*DECIMAL_DRAG_TO_DEGREES;
		
		
		
		if (inputTracker.isTracking())
		{
			
			_currentDegrees = Utils.Wrap( _startingLockedDegrees +diffDegrees,0,360);			
		}
		else
		{
			endLockedMovement();
		}
	}
	
	
	/// <summary>
	/// A change from 0 to 11 counts as one step back, a change from 11 to 0 as one step forward,
	/// and otherwise a higher index counts as forward. The colour index moves by exactly one per
	/// call, even if several segments passed in one frame. The callback runs before the repaint.
	/// </summary>
	private void onIndexChange(int previousIndex)
	{
		if (previousIndex == 0 && _currentIndex == NUM_SEGMENTS-1)
		{
			_currentColourIndex--;
		}
		else if (previousIndex < _currentIndex  || (previousIndex ==NUM_SEGMENTS-1 && _currentIndex ==0) )
		{
			_currentColourIndex++;
		}
		else
		{
			_currentColourIndex--;
		}
		
		_currentColourIndex = Utils.Wrap(_currentColourIndex,0, colourArray.Length-1);
		
		
		if (onColourChangeCallback != null)
		{
			onColourChangeCallback();
		}
		
		setColourArray(colourArray);
		
	}
}
