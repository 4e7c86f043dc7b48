using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers itself with Facades on construction, so creating a second one replaces the registered
/// instance.
/// </summary>
public class GUIRenderFacade
{
    public GUIEd_Camera guiCamera;

    byte _guiCamStartDepth;
    Dictionary<string, Material> _materialDictionary;

    public GUIRenderFacade(GUIEd_Camera guiCamera_)
    {
        guiCamera = guiCamera_;
        _materialDictionary = new Dictionary<string, Material>();
        Initialise();
    }

    void Initialise()
    {
        Debug.Log("Initialising GUI Rendering");
        Facades<GUIRenderFacade>.Register(this);

        // Run some Unit tests...
        TestRoundToSigPlace();
    }

    /// <summary>
    /// GetSharedGuiMaterial rebuilds the dictionary on next use. RefreshMaterials expects it to
    /// exist.
    /// </summary>
    public void ClearMaterials()
    {
        _materialDictionary = null;
    }

    public int MaterialCount
    {
        get
        {
            return (_materialDictionary == null) ? 0 : _materialDictionary.Count;
        }
    }

    public void RefreshMaterials()
    {
        _materialDictionary.EnumerateDictionary(RefreshMaterialRef);
    }
    
    static void RefreshMaterialRef(string name, Material material)
    {
        material.mainTexture = material.mainTexture;
    }

    public void EnsureNonGUICamerasAreNotRenderingGUILayer()
    {
        Camera[] cameras = GameObject.FindObjectsOfType<Camera>();
        // The GUI layer bit is removed from every camera without a GUIEd_Camera, leaving that
        // layer to the GUI cameras only.
        int mask = 1 << LayerMask.NameToLayer("GUI");
        foreach ( Camera cam in cameras )
        {
            if ( cam.GetComponent<GUIEd_Camera>() == null )
            {
                cam.cullingMask &= ~mask;
            }
        }
    }

    /// <summary>
    /// Materials are cached by name. Only the name and the distance-field suffixes form the key, so
    /// texture and shader only take effect on the first call for a key. Example: "font", scale
    /// 1.23, edge 0.456 gives scale 1.2, edge 0.46, key "font1.2_edge0.46".
    /// </summary>
    public Material GetSharedGuiMaterial(string materialName, Texture texture = null, string shaderName = "Custom/VertexColorUnlit", bool upscaleSampling = false, bool distanceShader = false, float scale = 1.0f, float edge = 0.5f, float blur = 0.0f, float fontScale = 1.0f)
    {
        if (materialName == null)
        {
            Debug.LogError("Material name is null!");
            return null;
        }
        if (_materialDictionary == null)
        {
            _materialDictionary = new Dictionary<string, Material>();
        }
        if (distanceShader)
        {
            // Rounding lets nearby scales share one material instead of creating one per value.
            scale = RoundToSignificantPlace(scale);
            materialName += scale;
            // The default edge of 0.5 and blur of 0 add no suffix.
            if (!Mathf.Approximately(0.5f, edge))
            {
                edge = Mathf.Clamp(edge, 0.0f, 1.0f);
                // round our edge to 2 d.p. just so we aren't spawning lots of materials
                edge = Mathf.Round(edge * 100.0f) * 0.01f;

                materialName = materialName + "_edge" + edge;
            }
            if (!Mathf.Approximately(0.0f, blur))
            {
                blur = Mathf.Clamp(blur, 0.0f, 1.0f);
                // round our blur to 2 d.p. just so we aren't spawning lots of materials
                blur = Mathf.Round(blur * 100.0f) * 0.01f;
                materialName = materialName + "_blur" + blur;
            }
        }
        if (_materialDictionary.ContainsKey(materialName))
        {
            return _materialDictionary[materialName];
        }
        return CreateSharedGuiMaterial(materialName, texture, shaderName, upscaleSampling, distanceShader, scale, edge, blur, fontScale);
    }

    private Material CreateSharedGuiMaterial(string materialName, Texture texture, string shaderName, bool upscaleSampling, bool distanceShader, float scale, float edge, float blur, float fontScale = 1.0f)
    {
        // A missing shader caches nothing, so every later call retries the lookup and logs again.
        Shader shader = Shader.Find(shaderName);
        if (shader == null)
        {
            Debug.LogError("Could not find shader " + shaderName);
            return null;
        }
        Material material = new Material(shader);
        material.name = materialName;
        if (texture != null)
        {
            material.mainTexture = texture;
        }
        if (distanceShader)
        {
            // divide our scale values in the same place as the glyph distance field sampling
            const float baseDistanceFieldScale = 0.05f;
            // Example: scale 1 gives 0.05, scale 2 gives 0.025. The smallest rounded scale, 0.005,
            // gives 10.
            float distanceScale = baseDistanceFieldScale * (1.0f / scale);

            // this will store a packed vector of each of our distance field parameters
            // X: min distance field sample
            // Y: max distance field sample
            // Z: texture sampling offset, is either a constant/static offset width - or a scaled on depending on user options
            Vector4 edgeVec = Vector4.zero;
            // Keeps edge ± distanceScale inside 0..1 before blur widens it.
            edge = Mathf.Clamp(edge, distanceScale, 1.0f - distanceScale);
            distanceScale += blur;    // optionally scales the distance field sample to make the font appear more "blurry"
            // With blur, z grows linearly from 0.001 to 0.01 as blur/fontScale goes 0 to 1; blur
            // 0.5 at fontScale 1 gives 0.0055. Without blur, distanceScale exceeds 0.5 only when
            // scale is below 0.1.
            if (!Mathf.Approximately(0.0f, blur))
            {
                blur /= fontScale;
                edgeVec.z = 0.001f + 0.009f * blur;
                distanceScale *= fontScale;
            }
            else if (distanceScale > 0.5f)
            {
                edgeVec.z = 0.0005f / scale;
            }
            else
            {
                edgeVec.z = 0.001f;
                if (upscaleSampling && scale > 1.0f)
                {
                    // Example: scale 2 gives 0.002, scale 5 or more is capped at 0.004.
                    edgeVec.z = Mathf.Clamp(edgeVec.z * scale, 0.001f, 0.004f);
                }
            }
            // Example: edge 0.5, scale 1, no blur gives x 0.45 and y 0.55.
            edgeVec.x = Mathf.Max(0.0f, edge - distanceScale);
            edgeVec.y = Mathf.Min(1.0f, edge + distanceScale);

            material.SetVector("_Edge", edgeVec);
        }
        _materialDictionary[materialName] = material;
        return material;
    }

    public void Refresh()
    {
        // Orthographic size is half the view height, so one world unit maps to one screen pixel
        // vertically.
        guiCamera.camera.orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
    }

    // use to encode a byte within a float, across the camera layer-mask, so that GUIEd_Objects
    // can be rendering on seperate camera layers, but have their sorting order preserved
    public static float PackChannel(float channel)
    {
        // Maps 0..1 to 1..257; 0.5 gives 129.
        return channel * 256.0f + 1.0f;	// convert to 0-255 range then split by our 9.8f near / far plane camera
    }


    /// <summary>
    /// Drops the sign. Values above 1 round to one decimal, values up to 1 to one significant
    /// digit, and anything below 0.005 becomes 0.005. Example: 0.0156 becomes 1.56/100, which
    /// rounds to 0.02; 123.455 becomes 1235/10 = 123.5; exactly 1 stays 1.
    /// </summary>
    static float RoundToSignificantPlace(float v)
    {
        v = Mathf.Abs(v);

        if (v < 0.005f) return 0.005f;

        float middle = 1.0f;
        if (v > 1.0f)
        {
            middle = 10.0f;
            v *= 10.0f;
        }
        else
            while (v < 1.0f)
            {
                middle *= 10.0f;
                v *= 10.0f;
            }
        return Mathf.Round(v) / middle;
    }

    /// <summary>
    /// Runs on every construction. Mismatches only log and do not stop initialisation.
    /// </summary>
    static void TestRoundToSigPlace()
    {
        float[] tests = { 0.01f, 0.013f, 0.0156f, 0.645f, 0.654f, 2.15f, 1.23f, 22.3254f, 123.455f };
        float[] results = { 0.01f, 0.01f, 0.02f, 0.6f, 0.7f, 2.2f, 1.2f, 22.3f, 123.5f };
        for (int c = 0; c < tests.Length; c++)
        {
            float result = RoundToSignificantPlace(tests[c]);
            if (!Mathf.Approximately(results[c], result))
            {
                Debug.LogError("RoundToSignificantPlace: Unexpected test result! Expected " + results[c] );
            }
        }
    }
}
