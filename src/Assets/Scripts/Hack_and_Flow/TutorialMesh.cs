using System;
using UnityEngine;

/// <summary>
/// Class to manage the highlighting of a minimap overlay mesh
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class TutorialMesh : MonoBehaviour
{
    public string _flashColourProperty;
    public bool _isFlashFromOriginalColour;
    public Color _flashFromColour;
    public Color _flashToColour;

    private bool _isRegistered;
    private FlashMaterial _flashMaterial;
    private bool _isFlashing;
    private bool _isWantFlashing;
    private bool _wasRendererEnabled;

	#region Public methods

    /// <summary>
    /// Reading gives the actual flashing state. Writing only records the wish, which Update
    /// applies, so the two can differ for one frame.
    /// </summary>
    public bool IsHighlighted
    {
        get { return _isFlashing; }
        set { _isWantFlashing = value; }
    }

	#endregion // Public methods

    // *** UNITY MESSAGES **********************************************************
    #region Unity messages
    
    // When waking up...
    void Awake()
    {}

    // When the object is enabled...
    void OnEnable()
    {
        // Registration needs Tutorial.Instance at enable time and is not retried. An unregistered
        // mesh cannot be found by name from tutorial data.
        _RegisterSelf();
    }

    // When the object is disabled...
    void OnDisable()
    {
        // If we're currently flashing, abort that...
        if (_isFlashing)
            _EndFlash();

        _UnregisterSelf();
    }

    // Called before any updates...
    void Start()
    {
        _InitMaterial();
    }

    // Called on every frame that the object is awake...
    void Update()
    {
        _UpdateFlash(Time.deltaTime);
    }
   
    #endregion // Unity messages

    // *** INTERNAL METHODS ********************************************************
	#region Internal methods

    // Register self with the tutorial
    private void _RegisterSelf()
    {
        if (Tutorial.Instance != null)
        {
            Tutorial.Instance.RegisterMesh(this);
            _isRegistered = true;
        }
        else
            Debug.LogWarning("[TutorialMesh] No tutorial instance to register with");
    }

    // Unregister self with the tutorial
    private void _UnregisterSelf()
    {
        if (_isRegistered)
        {
            if (Tutorial.Instance != null)
                Tutorial.Instance.UnregisterMesh(this);

            _isRegistered = false;
        }
    }

    // Start flashing the minimap overlay
    private void _BeginFlash()
    {
        // In case nothing is enabled, we'll still be able to render materials
        if (_flashMaterial != null)
            _flashMaterial.AddFlashingRequest();

        // If we have a render...
        if (renderer != null)
        {
            // The renderer is forced on, and its earlier state is remembered so _EndFlash can
            // restore it.
            _wasRendererEnabled = renderer.enabled;
            renderer.enabled = true;
        }
        else
            _wasRendererEnabled = false;

        _isFlashing = true;
    }

    // Stop flashing the minimap overlay
    private void _EndFlash()
    {
        _isFlashing = false;

        // If we have a renderer...
        if (!_wasRendererEnabled && renderer != null)
            renderer.enabled = false;

        if (_flashMaterial != null)
            _flashMaterial.RemoveFlashingRequest();
    }

    // Begin or end a flash depending on whether we're marked for highlighting
    private void _UpdateFlash(float dt)
    {
        // Are we selected but not flashing?
        if (_isWantFlashing && !_isFlashing)
            _BeginFlash();
        // Or are we deselected but flashing?
        else if (_isFlashing && !_isWantFlashing)
            _EndFlash();

        // Double check
        if (_isFlashing && renderer != null && !renderer.enabled)
        {
            renderer.enabled = true;
        }
    }

    // Getting this material has to happen after the scene has initialised to prevent large changes being lost
    private void _InitMaterial()
    {
        // Swaps the shared material for the tutorial's shared clone, so every mesh with the same
        // original material flashes together.
        if (renderer != null && Tutorial.Instance != null)
        {
            _flashMaterial = Tutorial.Instance.GetFlashMaterial(renderer.sharedMaterial, delegate(FlashMaterial m)
                {
                    m.ColourProperty = _flashColourProperty;
                    m.IsLowColourOrig = _isFlashFromOriginalColour;
                    m.LowColour = _flashFromColour;
                    m.HighColour = _flashToColour;
                });

            if (_flashMaterial != null && _flashMaterial.ClonedMaterial != null)
            {
                renderer.sharedMaterial = _flashMaterial.ClonedMaterial;
            }
        }
    }

	#endregion // Internal methods
}
