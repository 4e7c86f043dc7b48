/*
 * Loads a texture atlas and a text map of named sub-rectangles, and lets GUI objects look up a
 * rectangle by name. Init finds the texture, trying a low-memory resource first when fidelity is
 * Low and then the normal one. It then parses the map into a name-to-TextureInfo dictionary,
 * scaled from the authoring size to the loaded texture, plus a names array in dictionary order.
 * Lookups call Init lazily until parsing has happened. TexturePackManager builds packs at runtime,
 * keeps them in a static list to find by name, and applies a pack image to a GUIEd_Object, locking
 * its aspect from the rectangle's shape.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region TexturePacks
public class TexturePack : MonoBehaviour
{
    public TextAsset map = null;
    public string mapString = null;

    public ResourceSet resourceSet = ResourceSet.All;

    public Texture texture
    {
        get { return _texture; }
        set { _texture = value; }
    }

    /// <summary>
    /// Not serialized, so a texture assigned at runtime, as by TexturePackManager.Create, is not
    /// saved with the component.
    /// </summary>
    [NonSerialized]
    Texture _texture = null;

    [NonSerialized]
    bool isInitialised = false;

    public bool Init()
    {
        // A parsed pack is reused only in play mode; outside play mode every call reloads and
        // reparses the map.
        if (Application.isPlaying && isInitialised)
        {
            return true;
        }
        if (_texture == null)
        {
            // At Low fidelity the low-memory resource is tried first; the normal resource loads
            // when that path is empty or loads nothing, so it also serves as the fallback.
            bool lowRes = Facades<FidelityManager>.Instance.fidelity == Fidelity.Low;
            String loc = resourceLocation;
            if ( lowRes && resourceLocationLowMemory != null && resourceLocationLowMemory.Length > 0 )
            {
                loc = resourceLocationLowMemory;
                _texture = Resources.Load(resourceLocationLowMemory) as Texture2D;
            }
            if ((_texture == null) && (resourceLocation != null) && (resourceLocation.Length > 0))
            {
                loc = resourceLocation;
                _texture = Resources.Load(resourceLocation) as Texture2D;
            }
        }
        // A map is required, either as a TextAsset or as a string; when both are set,
        // CalculateRects reads the TextAsset.
        if ((_texture == null) || ((map == null) && (mapString == null)))
        {
            return false;
        }
        // originalSize is the divisor for the scale factors in CalculateRects, so a zero component
        // is rejected here.
        if ((originalSize.x == 0f) || (originalSize.y == 0f))
        {
            Debug.LogWarning(name + " doesn't have original size set");
            return false;
        }
        isInitialised = CalculateRects() > 0;
        return isInitialised;
    }

    public Vector2 originalSize;
    public string resourceLocation;
    public string resourceLocationLowMemory;


    private int CalculateRects()
    {
        // Splitting on both '\n' and '\r' turns each CRLF into an extra empty entry, which the
        // loop skips. The returned count starts at the number of entries and drops only for
        // malformed lines, so blank entries still count; an empty map gives one blank entry and a
        // count of 1.
        string[] lines = (map ? map.text : mapString).Split(new char[] { '\n', '\r' });
        int count = lines.Length;
        if (count == 0)
        {
            Debug.LogWarning("No lines found in atlas text file");
            return 0;
        }
        _rects = new Dictionary<string, TextureInfo>(count);

        // Map coordinates are in originalSize pixels. For example, an originalSize of 1024x1024
        // with a loaded 512x512 texture gives 0.5, so an entry "10 20 64 32" becomes Rect(5, 10,
        // 32, 16).
        float scaleX = texture.width / originalSize.x;
        float scaleY = texture.height / originalSize.y;

        foreach (string text in lines)
        {
            if (text.Length == 0)
            {
                continue;
            }
            // Each line takes the form name = u v w h [channel]; a line without exactly one '=' is
            // logged and skipped.
            string[] split = text.Split(new char[] { '=' });
            if (split.Length != 2)
            {
                Debug.LogError("Texture Pack Parse Error: " + texture.name);
                count--;
                continue;
            }

            string msg = split[0].Trim();
            string uvRect = split[1].Trim();

            // Values are split on single spaces, so a double space produces an empty token that
            // fails to parse and drops the line. Tokens after the fifth are ignored.
            string[] uvRectSplit = uvRect.Split(new char[] { ' ' });
            float u, v, w, h;
            if (uvRectSplit.Length < 4 ||
                !float.TryParse(uvRectSplit[0], out u) ||
                !float.TryParse(uvRectSplit[1], out v) ||
                !float.TryParse(uvRectSplit[2], out w) ||
                !float.TryParse(uvRectSplit[3], out h))
            {
                count--;
                continue;
            }

            TextureInfo rect = new TextureInfo();
            rect.rect = new Rect(scaleX * u, scaleY * v, scaleX * w, scaleY * h);
            // A fifth token sets the channel; when present but not an integer, the channel is put
            // back to -1, meaning not multichannel. With four tokens the default of -1 stays.
            if (uvRectSplit.Length > 4 && !int.TryParse(uvRectSplit[4], out rect.channel))
            {
                rect.channel = -1;
            }
            // Dictionary.Add throws on a repeated name, which ends the parse of the whole map.
            _rects.Add(msg, rect);
        }
        // _names follows the dictionary's enumeration order, which GetIndexFromName and
        // IsMultichannel depend on.
        _names = new string[_rects.Count];
        int c = 0;
        foreach (KeyValuePair<string, TextureInfo> pair in _rects)
        {
            _names[c++] = pair.Key;
        }
        return count;
    }

    /// <summary>
    /// Stays null when Init stops before parsing, for example when no texture loads.
    /// </summary>
    public string[] GetNames()
    {
        if (_names == null)
        {
            Init();
        }
        return _names;
    }

    /// <summary>
    /// Init is retried on each call until parsing has happened, so a missing texture causes a load
    /// attempt every time.
    /// </summary>
    public bool HasRect(String name)
    {
        if (_rects == null)
        {
            Init();
        }
        if (name == null || _rects == null)
        {
            return false;
        }
        return _rects.ContainsKey(name);
    }

    /// <summary>
    /// Returns null for a null or unknown name, or when the pack could not be parsed.
    /// </summary>
    public TextureInfo GetRect(String name)
    {
        if (_rects == null)
        {
            Init();
        }
        if (name == null || _rects == null || !_rects.ContainsKey(name))
        {
            return null;
        }
        return _rects[name];
    }

    public bool IsMultichannel
    {
        get
        {
            if (_rects == null)
            {
                Init();
            }
            if ((_rects == null) || (_rects.Count == 0))
            {
                return false;
            }
            // Only the first entry in _names is checked, so the answer reflects that entry's
            // channel alone.
            return _rects[_names[0]].isMultichannel;
        }
    }

    Dictionary<string, TextureInfo> _rects = null;
    string[] _names = null;

    /// <summary>
    /// Linear search for a name's position in _names, or -1 when absent. Unlike the other lookups
    /// it does not call Init, so _names must already be built.
    /// </summary>
    public int GetIndexFromName(string name)
    {
        for (int c = 0; c < _names.Length; c++)
        {
            if (_names[c] == name)
            {
                return c;
            }
        }
        return -1;
    }

    /// <summary>
    /// A pixel rectangle in the loaded texture plus an optional colour channel index, where -1
    /// means none.
    /// </summary>
    public class TextureInfo
    {
        public Rect rect;
        public int channel = -1;
        public bool isMultichannel
        {
            get
            {
                return (channel > -1);
            }
        }
    }
    public bool doForceLowRes = false;
}

public class TexturePackManager
{
    /// <summary>
    /// Packs stay in this static list for the whole session, and Create marks their GameObjects to
    /// survive scene loads.
    /// </summary>
    static List<TexturePack> _packs = new List<TexturePack>();

    /// <summary>
    /// originalSize is set to the texture's own size, so map coordinates are used unscaled. The
    /// texture is renamed to the pack name, and the pack is added to the list even if Init fails.
    /// </summary>
    public static void Create(Texture texture, string map, string name)
    {
        GameObject gameObject = new GameObject(name);
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
        TexturePack pack = gameObject.AddComponent<TexturePack>();
        pack.name = name;
        texture.name = name;
        pack.texture = texture;
        pack.mapString = map;
        pack.originalSize = new Vector2(texture.width, texture.height);
        pack.Init();
        _packs.Add(pack);
    }

    /// <summary>
    /// Returns the first pack with a matching name; Create accepts repeated names, so later packs
    /// with the same name are never returned.
    /// </summary>
    public static TexturePack GetPack(string name)
    {
        foreach (TexturePack pack in _packs)
        {
            if (pack.name == name)
            {
                return pack;
            }
        }
        return null;
    }

    public static Boolean SetTexturePackOnObject(GUIEd_Object obj, TexturePack pack, string name)
    {
        if (obj == null)
        {
            Debug.LogWarning("SetTexturePackOnObject: gui object container is null!");
            return false;
        }
        if (pack == null)
        {
            Debug.LogWarning("SetTexturePackOnObject: texture pack is null!");
            return false;
        }
        if (name == null || name == String.Empty)
        {
            Debug.LogWarning("SetTexturePackOnObject: texture image lookup name is not set!");
            return false;
        }

        // The pack and image name are applied before the rectangle lookup, so they stay on the
        // object even when the name is not in the pack and false is returned.
        obj.SetTexturePackAsset(pack);
        obj.texturePack = pack;
        obj.texturePackImage = name;
        obj.CheckForImageData(true);

        TexturePack.TextureInfo info = pack.GetRect(name);
        if (info == null)
        {
            return false;
        }
        // An image taller than it is wide locks horizontally and centres horizontally; any other,
        // including a square, locks vertically and centres vertically. A 32x64 rect takes the
        // first branch.
        if (info.rect.width < info.rect.height)
        {
            obj.lockaspect = GUIAnchor.LockAspect.Horizontal;
            obj.anchorModeH = AnchorMode.Center;
        }
        else
        {
            obj.lockaspect = GUIAnchor.LockAspect.Vertical;
            obj.anchorModeV = AnchorMode.Center;
        }
        // Runs after the lock and anchor modes are set, so both polls see the new values.
        obj.PollAnchor();
        obj.PollBounds();
        return true;
    }
}
#endregion
