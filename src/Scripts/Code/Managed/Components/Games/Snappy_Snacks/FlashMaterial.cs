/*
 * Pulses one colour property of a private copy of a material while at least one flashing request
 * is open. Callers add and remove requests. Update must be called every frame to act on them. When
 * the count rises above zero it saves the current colour and starts a cosine pulse between the low
 * and high colours. When the count falls back to zero it puts the saved colour back.
 * ColourProperty must hold a non-empty name, or no colour is read or written.
 */
using System;
using UnityEngine;

/// <summary>
/// Run-time flash material instance.
/// </summary>
public class FlashMaterial
{
	/// <summary>
	/// Length in seconds of one low-to-high-to-low cycle.
	/// </summary>
	private const float FLASH_PERIOD = 1f; // Seconds

	private Material _sharedMaterial;
	private Material _clonedMaterial;
	
	private string _colourProperty;
	
	private bool _isLowColourOrig;
	private Color _origColour;
	private bool _isOrigColourSet;
	
	private int _numFlashingRequests;
	
	private bool _isFlashing;
	
	private Color _lowColour = Color.clear;
	private Color _highColour = Color.white;

	public FlashMaterial(Material sharedMaterial)
	{
		_sharedMaterial = sharedMaterial;
		// Colours are written only to this copy, so other users of the shared material keep their
		// look.
		_clonedMaterial = new Material(sharedMaterial);
	}
	
	public Material SharedMaterial
	{
		get
		{
			return _sharedMaterial;
		}
	}
	
	public Material ClonedMaterial
	{
		get
		{
			return _clonedMaterial;
		}
	}
	
	public string ColourProperty
	{
		get
		{
			return _colourProperty;
		}
		set
		{
			_colourProperty = value;
		}
	}
	
	public bool IsLowColourOrig
	{
		get
		{
			return _isLowColourOrig;
		}
		set
		{
			_isLowColourOrig = value;
		}
	}	
	
	public Color LowColour
	{
		get
		{
			return _lowColour;
		}
		set
		{
			_lowColour = value;
		}
	}
	
	public Color HighColour
	{
		get
		{
			return _highColour;
		}
		set
		{
			_highColour = value;
		}
	}
	
	public void Update()
	{
		_UpdateFlash();
	}
	
	public void AddFlashingRequest()
	{
		_numFlashingRequests++;
	}
	
	public void RemoveFlashingRequest()
	{
		_numFlashingRequests--;
	}

	private void _SetColour(Color colour)
	{
		if (_clonedMaterial != null && _colourProperty != null && _colourProperty.Length > 0)
		{
			_clonedMaterial.SetColor(_colourProperty, colour);
		}
	}

	private void _BeginFlash()
	{
		if (_clonedMaterial != null && !_isOrigColourSet && _colourProperty != null && _colourProperty.Length > 0)
		{
			// The colour is captured on the first flash only, so every later flash restores this
			// same value.
			_origColour = _clonedMaterial.GetColor(_colourProperty);
			_isOrigColourSet = true;
		}
		_isFlashing = true;
	}
	
	private void _EndFlash()
	{
		_isFlashing = false;
		
		if (_clonedMaterial != null && _isOrigColourSet && _colourProperty != null && _colourProperty.Length > 0)
		{
			_clonedMaterial.SetColor(_colourProperty, _origColour);
		}
	}
	
	private void _UpdateFlash()
	{
		// More removes than adds push the count below zero, and it is set back to zero here on the
		// next update.
		if (_numFlashingRequests < 0)
		{
			Debug.LogWarning("[FlashMaterial] Clamping negative flash requests");
			_numFlashingRequests = 0;
		}
		
		if (_numFlashingRequests > 0 && !_isFlashing)
		{
			_BeginFlash();
		}
		else if (_isFlashing && _numFlashingRequests.Equals(0))
		{
			_EndFlash();
		}
		
		if (_isFlashing)
		{
			// Compute cyclical interpolant from 0 to 1 to 0 with period FLASH_PERIOD
			float t = 0.5f * (1.0f - Mathf.Cos(Mathf.PI*2.0f * ((Time.time % FLASH_PERIOD) / FLASH_PERIOD)));

			// With IsLowColourOrig set, the pulse starts from the saved colour instead of
			// LowColour.
			Color colour = Color.Lerp(this._isLowColourOrig ? _origColour : _lowColour, _highColour, t);
			
			_SetColour(colour);
		}
	}
}
