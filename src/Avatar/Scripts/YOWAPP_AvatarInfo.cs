/*
 * Turns a gendered set of avatar properties into a live Unity model and keeps the two in step.
 * spawnGameObject instantiates the male or female base prefab. populateSubParts then finds each
 * skin, hair, top, trouser and shoe part by a fixed hierarchy path and caches the parts and the
 * material to tint on each. The refresh methods read the stored properties and either toggle parts
 * by index or set material colours, and setProperty runs the matching refresh after the base class
 * stores each change. A gender change or a JSON load resets or reloads the properties and rebuilds
 * the instance in place, because the cached parts belong to one prefab.
 */
using UnityEngine;
using LitJson;

public class YOWAPP_AvatarInfo : AvatarInfo
{
    //----------------------------------------------------------------------------------------
    // SETUP
    
    public const string GENDER_KEY          = "isMale";
    public const string SKIN_COLOUR_KEY     = "skinColour";
    public const string TOP_COLOUR_KEY      = "topColour";
    public const string TOP_INDEX_KEY       = "topIndex";
    public const string HAIR_INDEX_KEY      = "hairIndex";
    public const string HAIR_COLOUR_KEY     = "hairColour";
    public const string LEG_INDEX_KEY       = "legIndex";
    public const string LEG_COLOUR_KEY      = "legColour";
    public const string HUB_CRYSTALS_KEY    = "HubCrystals";
    
    public const string MALE_ROOT                       = "Avatar_Boy/";
    public const string FEMALE_ROOT                     = "Avatar_Girl/";

    /// <summary>
    /// These paths are passed to Transform.Find on the spawned root, so they are relative to the
    /// instance and must match the prefab hierarchy exactly. Every renderer found here gets the
    /// same skin colour.
    /// </summary>
    public static string[] SKIN_COLOUR_OBJECTS_G =
    {
        "Avatar_Girl/Girl/Arm_Left_G",
        "Avatar_Girl/Girl/Arm_Right_G",
        "Avatar_Girl/Girl/Head_G"
    };
    
    public static string[] SKIN_COLOUR_OBJECTS_B =
    {
        "Avatar_Boy/Boy/Arm_Left_B",
        "Avatar_Boy/Boy/Arm_Right_B",
        "Avatar_Boy/Boy/Head_B"
    };
    
    /// <summary>
    /// The position of a path in a top or hair array is the value stored under the matching index
    /// key, so reordering an array changes which item a saved index shows. The array length also
    /// sets the bounds used in setProperty.
    /// </summary>
    public static string[] TOP_OBJECTS_G =
    {
        "Avatar_Girl/Girl/Hoody_G_01",
        "Avatar_Girl/Girl/Jumper_G_01",
        "Avatar_Girl/Girl/T_Shirt_G_01",
        "Avatar_Girl/Girl/T_Shirt_G_02",
        "Avatar_Girl/Girl/T_Shirt_G_03",
        "Avatar_Girl/Girl/T_Shirt_G_04",
        "Avatar_Girl/Girl/T_Shirt_G_05"
    };
    
    public static string[] TOP_OBJECTS_B =
    {
        "Avatar_Boy/Boy/Bodywarmer_B_01",
        "Avatar_Boy/Boy/Hoody_B_01",
        "Avatar_Boy/Boy/Jumper_B_01",
        "Avatar_Boy/Boy/T_Shirt_B_01",
        "Avatar_Boy/Boy/T_Shirt_B_02",
        "Avatar_Boy/Boy/T_Shirt_B_03",
        "Avatar_Boy/Boy/T_Shirt_B_04",
        "Avatar_Boy/Boy/T_Shirt_B_05"
    };

    /// <summary>
    /// Hair meshes sit under the rig's head bone, so their paths run down the bone chain rather
    /// than through the body group.
    /// </summary>
    public static string[] HAIR_OBJECTS_G =
    {
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_01",
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_02",
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_03",
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_04",
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_05",
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_06",
        "Avatar_Girl/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Girl_Hair_07"
    };

    public static string[] HAIR_OBJECTS_B =
    {
        "Avatar_Boy/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Boy_Hair_01",
        "Avatar_Boy/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Boy_Hair_02",
        "Avatar_Boy/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Boy_Hair_03",
        "Avatar_Boy/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Boy_Hair_04",
        "Avatar_Boy/mixamorig:Hips/mixamorig:Spine/mixamorig:Spine1/mixamorig:Spine2/mixamorig:Neck/mixamorig:Head/Avatar_Boy_Hair_05"
    };

    /// <summary>
    /// Trouser and shoe arrays are paired by position: leg index i shows trouser i and shoe i
    /// together. Paths repeat, so several indices can show the same trouser with different shoes.
    /// populateSubParts reads shoe paths using the trouser count, so each gender's two arrays must
    /// keep the same length.
    /// </summary>
    public static string[] TROUSER_OBJECTS_G =
    {
        "Avatar_Girl/Girl/Trousers_G_02",
        "Avatar_Girl/Girl/Trousers_G_01",
        "Avatar_Girl/Girl/Trousers_G_03",
        "Avatar_Girl/Girl/Trousers_G_01"
    };

    public static string[] SHOE_OBJECTS_G =
    {
        "Avatar_Girl/Girl/Boots_G_01",
        "Avatar_Girl/Girl/Boots_G_02",
        "Avatar_Girl/Girl/Shoes_G_02",
        "Avatar_Girl/Girl/Shoes_G_01"
    };

    public static string[] TROUSER_OBJECTS_B =
    {
        "Avatar_Boy/Boy/Trousers_B_02",
        "Avatar_Boy/Boy/Trousers_B_01",
        "Avatar_Boy/Boy/Trousers_B_01",
        "Avatar_Boy/Boy/Trousers_B_01"
    };

    public static string[] SHOE_OBJECTS_B =
    {
        "Avatar_Boy/Boy/Boots_B_01",
        "Avatar_Boy/Boy/Shoes_B_01",
        "Avatar_Boy/Boy/Shoes_B_02",
        "Avatar_Boy/Boy/Boots_B_01"
    };
    
    //----------------------------------------------------------------------------------------
    // VARIABLES

    private Material[] skinColourMaterials;
    /// <summary>
    /// Caches filled by populateSubParts for the current instance. Each array runs parallel to its
    /// path array and holds null where a part, renderer or material was not found.
    /// releaseGameObject does not clear them, so they keep referring to the old parts until the
    /// next populate.
    /// </summary>
    private Material[] topColourMaterials;
    private Material[] hairColourMaterials;
    private Material[] trouserColourMaterials;
    
    private GameObject[] topObjects;
    private GameObject[] hairObjects;
    private GameObject[] trouserObjects;
    private GameObject[] shoeObjects;    
    
    //----------------------------------------------------------------------------------------
    // SPAWNING AN INSTANCE    

    public override void releaseGameObject()
    {
        if(activeInstance == null) return;

        // Destroy is deferred to the end of the frame and is only allowed in play mode, so
        // edit-mode calls use DestroyImmediate. Nulling the reference afterwards makes the next
        // spawnGameObject build a fresh instance instead of reusing this one.
        if(Application.isPlaying)
        {
            Object.Destroy(activeInstance);
        }
        else
        {
            Object.DestroyImmediate(activeInstance);
        }

        activeInstance = null;
    }
    
    public override GameObject spawnGameObject(Vector3 position, Quaternion rotation)
    {
        // A live instance is reused: it is reactivated, re-toggled and re-tinted from the current
        // properties, then moved. The gender is not re-read on this path, so a gender switch has
        // to release the instance first, as changeGender does.
        if(activeInstance != null)
        {
            Debug.Log("YOWAPP_AvatarInfo: Setting avatar active to true.");
            activeInstance.SetActive(true);
            refreshAvatar();
            activeInstance.transform.position = position;
            activeInstance.transform.rotation = rotation;
            return activeInstance;
        }
        
        // True selects the male prefab and false the female one; both come from the
        // YOWAPP_AvatarFacade singleton.
        if(getBoolProperty(GENDER_KEY))
        {
            basePrefab = YOWAPP_AvatarFacade.Instance.maleBasePrefab;
        }
        else
        {
            basePrefab = YOWAPP_AvatarFacade.Instance.femaleBasePrefab;
        }
        
        activeInstance = Object.Instantiate(basePrefab, position, rotation) as GameObject;
        // Unity appends "(Clone)" to instantiated names. Stripping it leaves the prefab's own
        // name, which setProperty compares against when deciding whether a gender change needs a
        // rebuild.
        activeInstance.name = activeInstance.name.Replace("(Clone)", string.Empty);
        
        // populateSubParts must run before refreshAvatar, because every refresh method returns at
        // once while its cached array is null or empty.
        populateSubParts();
        refreshAvatar();
        
        return activeInstance;
    }
    
    /// <summary>
    /// Reapplies every stored property to the cached parts. Passing -1 makes each index refresh
    /// read its stored index instead of using an explicit one.
    /// </summary>
    public void refreshAvatar()
    {
        refreshSkinColour();
        refreshHairIndex(-1);
        refreshHairColour();
        refreshTopIndex(-1);
        refreshTopColour();
        refreshLegIndex(-1);
        refreshLegColour();
    }
    
    private void populateSubParts()
    {
        if(activeInstance == null)
        {
            Debug.Log("Cannot populate sub parts, active instance was null.");
            return;
        }
        
        // Each block below resolves one category against the current gender's path array. Array
        // slots stay aligned with path positions, so a stored index maps straight onto a cached
        // object.
        bool isMale = getBoolProperty(GENDER_KEY);
        
        {
            string[] objectPaths      = isMale ? SKIN_COLOUR_OBJECTS_B : SKIN_COLOUR_OBJECTS_G;
            skinColourMaterials = new Material[objectPaths.Length];
            
            for(int i = 0; i < objectPaths.Length; ++i)
            {
                Transform obj = activeInstance.transform.Find(objectPaths[i]);
                if(obj == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Unable to find skin colour object [" + objectPaths[i] + "] on model [" + activeInstance.name + "]");
                    continue;
                }
                
                SkinnedMeshRenderer smr = obj.gameObject.GetComponent<SkinnedMeshRenderer>();
                if(smr == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Skin colour object [" + obj.gameObject.name + "] has no SkinnedMeshRenderer!");
                    continue;
                }
                
                // Renderer.material gives this renderer its own material instance, so tinting it
                // changes this avatar only. On a renderer with several materials, the first one
                // whose lower-case name contains "skin" is used instead; if none matches, the
                // material default is kept.
                Material newMaterial = smr.material;
                if(smr.materials != null && smr.materials.Length > 1)
                {
                    for(int j = 0; j < smr.materials.Length; ++j)
                    {
                        if(smr.materials[j] != null && smr.materials[j].name.ToLower().IndexOf("skin") != -1)
                        {
                            newMaterial = smr.materials[j];
                            break;
                        }
                    }
                }
                
                if(newMaterial == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Skin colour object [" + obj.gameObject.name + "] had no material on it's SkinnedMeshRenderer!");
                    continue;
                }
                
                skinColourMaterials[i] = newMaterial;
            }
        }

        {
            string[] objectPaths = isMale ? TOP_OBJECTS_B : TOP_OBJECTS_G;

            topObjects = new GameObject[objectPaths.Length];
            topColourMaterials = new Material[objectPaths.Length];

            for(int i = 0; i < objectPaths.Length; ++i)
            {
                Transform obj = activeInstance.transform.Find(objectPaths[i]);
                if(obj == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Unable to find top object [" + objectPaths[i] + "] on model [" + activeInstance.name + "]");
                    continue;
                }

                topObjects[i] = obj.gameObject;
                
                SkinnedMeshRenderer smr = topObjects[i].GetComponent<SkinnedMeshRenderer>();
                if(smr == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Top object [" + topObjects[i].name + "] has no SkinnedMeshRenderer!");
                    continue;
                }

                // Uses the same material choice as skin, matching "tops" in the name. The top
                // object is cached before the renderer check, so it can still be toggled even when
                // no renderer or material is found.
                Material newMaterial = smr.material;
                if (smr.materials != null && smr.materials.Length > 1)
                {
                    for (int j = 0; j < smr.materials.Length; ++j)
                    {
                        if(smr.materials[j] != null && smr.materials[j].name.ToLower().IndexOf("tops") != -1)
                        {
                            newMaterial = smr.materials[j];
                            break;
                        }
                    }
                }

                if(newMaterial == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Top object [" + topObjects[i].name + "] had no material on it's SkinnedMeshRenderer!");
                    continue;
                }

                topColourMaterials[i] = newMaterial;
            }
        }

        {
            string[] objectPaths = isMale ? HAIR_OBJECTS_B : HAIR_OBJECTS_G;
            
            hairObjects = new GameObject[objectPaths.Length];
            hairColourMaterials = new Material[objectPaths.Length];
            
            for(int i = 0; i < objectPaths.Length; ++i)
            {
                Transform obj = activeInstance.transform.Find(objectPaths[i]);
                if(obj == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Unable to find hair object [" + objectPaths[i] + "] on model [" + activeInstance.name + "]");
                    continue;
                }
                
                hairObjects[i] = obj.gameObject;
                
                // Hair uses a plain MeshRenderer rather than a SkinnedMeshRenderer, and matches
                // "hair" in material names.
                MeshRenderer mr = hairObjects[i].GetComponent<MeshRenderer>();
                if(mr == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Hair object [" + hairObjects[i].name + "] has no MeshRenderer!");
                    continue;
                }
                
                Material newMaterial = mr.material;
                if(mr.materials != null && mr.materials.Length > 1)
                {
                    for(int j = 0; j < mr.materials.Length; ++j)
                    {
                        if(mr.materials[j] != null && mr.materials[j].name.ToLower().IndexOf("hair") != -1)
                        {
                            newMaterial = mr.materials[j];
                            break;
                        }
                    }
                }
                
                if(newMaterial == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Hair object [" + hairObjects[i].name + "] had no material on it's MeshRenderer!");
                    continue;
                }
                
                hairColourMaterials[i] = newMaterial;
            }
        }
        
        {
            string[] trouserObjectPaths = isMale ? TROUSER_OBJECTS_B : TROUSER_OBJECTS_G;
            string[] shoeObjectPaths    = isMale ? SHOE_OBJECTS_B : SHOE_OBJECTS_G;
            
            trouserObjects          = new GameObject[trouserObjectPaths.Length];
            shoeObjects             = new GameObject[shoeObjectPaths.Length];
            trouserColourMaterials = new Material[trouserObjectPaths.Length];
            
            // Shoes are looked up first: if a shoe path is missing, the loop skips the trouser at
            // that index too, leaving both slots null.
            for(int i = 0; i < trouserObjectPaths.Length; ++i)
            {
                Transform obj = activeInstance.transform.Find(shoeObjectPaths[i]);
                if(obj == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Unable to find shoe object [" + shoeObjectPaths[i] + "] on model [" + activeInstance.name + "]");
                    continue;
                }
                
                shoeObjects[i] = obj.gameObject;
                
                // Find returns the same child for a repeated path, so duplicated trouser paths put
                // the same GameObject and material into several slots.
                obj = activeInstance.transform.Find(trouserObjectPaths[i]);
                if(obj == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Unable to find trouser object [" + trouserObjectPaths[i] + "] on model [" + activeInstance.name + "]");
                    continue;
                }
                
                trouserObjects[i] = obj.gameObject;
                SkinnedMeshRenderer smr = trouserObjects[i].GetComponent<SkinnedMeshRenderer>();
                if(smr == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Trouser object [" + trouserObjects[i].name + "] has no SkinnedMeshRenderer!");
                    continue;
                }
                
                Material newMaterial = smr.material;
                if(smr.materials != null && smr.materials.Length > 1)
                {
                    for(int j = 0; j < smr.materials.Length; ++j)
                    {
                        if(smr.materials[j] != null && smr.materials[j].name.ToLower().IndexOf("trouser") != -1)
                        {
                            newMaterial = smr.materials[j];
                            break;
                        }
                    }
                }
                
                if(newMaterial == null)
                {
                    Debug.Log("YOWAPP_AvatarInfo: Trouser object [" + trouserObjects[i].name + "] had no material on it's SkinnedMeshRenderer!");
                    continue;
                }
                
                trouserColourMaterials[i] = newMaterial;
            }
        }
    }

    /// <summary>
    /// Counts come from the path arrays for the current gender, not from how many parts were found,
    /// so they hold even before an instance exists. For example, male tops give 8 and female hair
    /// gives 7.
    /// </summary>
    private int numHairs()
    {
        return getBoolProperty(GENDER_KEY) ? HAIR_OBJECTS_B.Length : HAIR_OBJECTS_G.Length;
    }

    private int numTops()
    {
        return getBoolProperty(GENDER_KEY) ? TOP_OBJECTS_B.Length : TOP_OBJECTS_G.Length;
    }

    private int numLegs()
    {
        return getBoolProperty(GENDER_KEY) ? TROUSER_OBJECTS_B.Length : TROUSER_OBJECTS_G.Length;
    }

    //----------------------------------------------------------------------------------------
    // SETTING PROPERTIES
    
    public override void setProperty(AvatarProperty property)
    {
        switch (property.key)
        {
            // Index values go through Utils.Wrap with bounds 0 and count minus one before the base
            // stores them. For a male avatar's top the bounds are 0 and 7; for a female's they are
            // 0 and 6.
            case TOP_INDEX_KEY:
                property.integer = Utils.Wrap(property.integer, 0, numTops() - 1);
                break;
            case HAIR_INDEX_KEY:
                property.integer = Utils.Wrap(property.integer, 0, numHairs() - 1);
                break;
            case LEG_INDEX_KEY:
                property.integer = Utils.Wrap(property.integer, 0, numLegs() - 1);
                break;
        }
        
        base.setProperty(property);

        // This switch runs after the base stores the value, so refreshes that read stored
        // properties see the new one. The colour cases pass the colour directly.
        switch(property.key)
        {
            case SKIN_COLOUR_KEY:
            refreshSkinColour(property.colour);
            break;
            
            case TOP_COLOUR_KEY:
            refreshTopColour(property.colour);
            break;
            
            case TOP_INDEX_KEY:
            refreshTopIndex(-1);
            break;

            case HAIR_COLOUR_KEY:
            refreshHairColour(property.colour);
            break;

            case HAIR_INDEX_KEY:
            refreshHairIndex(-1);
            break;
            
            case LEG_COLOUR_KEY:
            refreshLegColour(property.colour);
            break;
            
            case LEG_INDEX_KEY:
            refreshLegIndex(-1);
            break;

            case GENDER_KEY:

            // Returns early when the live instance's name already matches the requested gender,
            // which skips resetting the other properties. The check compares against "Avatar_Boy",
            // the name left after spawnGameObject strips "(Clone)". With no live instance,
            // changeGender always runs.
            if (activeInstance != null)
            {
                bool currentGenderIsMale = (activeInstance.name == "Avatar_Boy");
                if(property.boolean == currentGenderIsMale)
                {
                    return;
                }
            }
        
            changeGender(property.boolean);
            break;
        }
    }
    
    /// <summary>
    /// Resets the hair, top and leg choices and every colour to the first entry of its palette,
    /// since choices made for one gender's parts do not carry over. The leg colour comes from jeans
    /// for a male and from tShirtsAndHoodies for a female. The gender itself is not written here;
    /// callers have already stored it.
    /// </summary>
    private void changeGender(bool isMale)
    {
        Debug.Log("YOWAPP_AvatarInfo: Changing gender.");
        AvatarProperty property = getProperty(SKIN_COLOUR_KEY);
        property.colour = SkinTones.colours[0];
        
        property = getProperty(HAIR_COLOUR_KEY);
        property.colour = ClothingColours.hair[0];
        
        property = getProperty(HAIR_INDEX_KEY);
        property.integer = 0;
        
        property = getProperty(TOP_COLOUR_KEY);
        property.colour = ClothingColours.jumpers[0];
        
        property = getProperty(TOP_INDEX_KEY);
        property.integer = 0;
        
        property = getProperty(LEG_COLOUR_KEY);
        property.colour = isMale ? ClothingColours.jeans[0] : ClothingColours.tShirtsAndHoodies[0];
        
        property = getProperty(LEG_INDEX_KEY);
        property.integer = 0;

        // Change the gender.
        GameObject currentInstance = activeInstance;
        // A live instance was built from the old gender's prefab, so it is destroyed and respawned
        // at the same pose. Because releaseGameObject nulls activeInstance, spawnGameObject takes
        // the instantiate path and picks the prefab from the new gender.
        if(activeInstance != null)
        {
            Vector3 currentPosition = currentInstance.transform.position;
            Quaternion currentRotation = currentInstance.transform.rotation;
            releaseGameObject();
            spawnGameObject(currentPosition, currentRotation);
        }
        
        // Runs whether or not an instance exists; with none, it only touches whatever parts are
        // still cached.
        refreshAvatar();
    }
    
    //----------------------------------------------------------------------------------------
    // INDIVIDUAL PROPERTY MODIFIERS
    
    public void refreshTopIndex(int newIndex = -1)
    {
        // Returns while parts are not populated. A negative argument means the stored index is
        // used; any other value is shown without being stored.
        if(topObjects == null || topObjects.Length == 0) return;
        if(newIndex < 0) newIndex = getIntProperty(TOP_INDEX_KEY);
        switchObjectsByIndex(topObjects, newIndex);
    }
    
    public void refreshHairIndex(int newIndex = -1)
    {
        if(topObjects == null || topObjects.Length == 0) return;
        if(newIndex < 0) newIndex = getIntProperty(HAIR_INDEX_KEY);
        switchObjectsByIndex(hairObjects, newIndex);
    }
    
    public void refreshLegIndex(int newIndex = -1)
    {
        // Shoes and trousers share the leg index, so both arrays are switched with the same value.
        if(trouserObjects == null || trouserObjects.Length == 0 || shoeObjects == null || shoeObjects.Length == 0) return;
        if(newIndex < 0) newIndex = getIntProperty(LEG_INDEX_KEY);
        switchObjectsByIndex(trouserObjects, newIndex);
        switchObjectsByIndex(shoeObjects, newIndex);
    }
    
    /// <summary>
    /// Leaves only the object at indexOfItemOn active, and an index outside the array turns every
    /// entry off. All others are switched off in a first pass and the chosen one on in a second,
    /// because a GameObject can sit in several slots. With male leg index 2, slots 1 and 3 also
    /// hold Trousers_B_01; a single pass would turn it on at slot 2 and off again at slot 3.
    /// </summary>
    private void switchObjectsByIndex(GameObject[] objects, int indexOfItemOn)
    {
        for(int i = 0; i < objects.Length; ++i)
        {
            if(objects[i] == null || indexOfItemOn == i) continue;
            objects[i].SetActive(false);
        }
        
        for(int i = 0; i < objects.Length; ++i)
        {
            if(objects[i] == null || indexOfItemOn != i) continue;
            objects[i].SetActive(true);
        }
    }

    /// <summary>
    /// The no-argument overloads read the stored colour. The Color overloads apply a given colour
    /// without storing it, which setProperty uses right after the base stores the value.
    /// </summary>
    public void refreshSkinColour()
    {
        refreshSkinColour(getColourProperty(SKIN_COLOUR_KEY));
    }
    
    public void refreshSkinColour(Color newColour)
    {
        if(skinColourMaterials == null || skinColourMaterials.Length == 0) return;
        switchColourMaterials(skinColourMaterials, newColour);
    }

    public void refreshTopColour()
    {
        refreshTopColour(getColourProperty(TOP_COLOUR_KEY));
    }
    
    public void refreshTopColour(Color newColour)
    {
        if(topColourMaterials == null || topColourMaterials.Length == 0) return;
        switchColourMaterials(topColourMaterials, newColour);
    }
    
    public void refreshHairColour()
    {
        refreshHairColour(getColourProperty(HAIR_COLOUR_KEY));
    }
    
    public void refreshHairColour(Color newColour)
    {
        if(hairColourMaterials == null || hairColourMaterials.Length == 0) return;
        switchColourMaterials(hairColourMaterials, newColour);
    }
    
    public void refreshLegColour()
    {
        refreshLegColour(getColourProperty(LEG_COLOUR_KEY));
    }
    
    public void refreshLegColour(Color newColour)
    {
        // Only trouser materials are tinted; shoes are toggled with the leg index but never
        // recoloured.
        if(trouserColourMaterials == null || trouserColourMaterials.Length == 0) return;
        switchColourMaterials(trouserColourMaterials, newColour);
    }
    
    /// <summary>
    /// Sets one colour on every cached material. Null slots left by parts that were not found are
    /// logged and skipped, and a duplicated slot simply receives the colour twice.
    /// </summary>
    private void switchColourMaterials(Material[] materialArray, Color newColour)
    {
        for(int i = 0; i < materialArray.Length; ++i)
        {
            if(materialArray[i] == null)
            {
                Debug.Log("YOWAPP_AvatarInfo: Colour material [" + i + "] was null!");
                continue;
            }
            
            materialArray[i].color = newColour;
        }
    }

    //----------------------------------------------------------------------------------------
    // DEFAULTS, ADDING, SETTING AND SAVING/LOADING PROPERTIES    
    
    public override void setPropertiesToDefaults()
    {
        // Taken before Clear, because Count is zero afterwards. It records whether an avatar is on
        // screen and so needs rebuilding.
        bool activeInstanceExists = (properties != null && properties.Count > 0 && activeInstance != null);
        
        properties.Clear();
        
        // GENDER
        AvatarProperty property = new AvatarProperty();
        // False selects the female prefab in spawnGameObject, so the defaults below match what
        // changeGender sets for a female avatar, including tShirtsAndHoodies for the leg colour.
        property.key = GENDER_KEY;
        property.boolean = false;
        properties.Add(property);

        // SKIN COLOUR
        property = new AvatarProperty();
        property.key = SKIN_COLOUR_KEY;
        property.colour = SkinTones.colours[0];
        properties.Add(property);
        
        // HAIR COLOUR
        property = new AvatarProperty();
        property.key = HAIR_COLOUR_KEY;
        property.colour = ClothingColours.hair[0];
        properties.Add(property);
        
        // HAIR INDEX
        property = new AvatarProperty();
        property.key = HAIR_INDEX_KEY;
        property.integer = 0;
        properties.Add(property);
        
        // TOP COLOUR
        property = new AvatarProperty();
        property.key = TOP_COLOUR_KEY;
        property.colour = ClothingColours.jumpers[0];
        properties.Add(property);
        
        // TOP INDEX
        property = new AvatarProperty();
        property.key = TOP_INDEX_KEY;
        property.integer = 0;
        properties.Add(property);
        
        // LEG COLOUR
        property = new AvatarProperty();
        property.key = LEG_COLOUR_KEY;
        property.colour = ClothingColours.tShirtsAndHoodies[0];
        properties.Add(property);
        
        // LEG INDEX
        property = new AvatarProperty();
        property.key = LEG_INDEX_KEY;
        property.integer = 0;
        properties.Add(property);

        // Hub crystals
        property = new AvatarProperty();
        property.key = HUB_CRYSTALS_KEY;
        property.stringValue = string.Empty;
        properties.Add(property);

        // Rebuilds the live avatar as female with these defaults; changeGender rewrites the same
        // reset values it finds here.
        if(activeInstanceExists)
        {
            changeGender(getBoolProperty(GENDER_KEY));
        }

        // The crystal string defaults to empty, so a reset loads the manager with an empty string.
        HubCrystalManager.Load(getStringProperty(HUB_CRYSTALS_KEY));
    }
    
    //----------------------------------------------------------------------------------------
    // TOP AND LEG COLOUR GETTERS
    
    public Color[] getColourArrayByItemSlot(string slotKey)
    {
        // Chooses the palette for a slot from the stored gender and item index, indexing the path
        // arrays directly with the stored value. Skin colour and any other unlisted key fall
        // through to tShirtsAndHoodies.
        switch(slotKey)
        {
            case HAIR_COLOUR_KEY:
            return ClothingColours.hair;
            
            case LEG_COLOUR_KEY:
            int trouserIndex    = getIntProperty(LEG_INDEX_KEY);
            bool isMale         = getBoolProperty(GENDER_KEY);
            string trouserPath  = isMale ? TROUSER_OBJECTS_B[trouserIndex] : TROUSER_OBJECTS_G[trouserIndex];
            
            // Jeans are recognised by path: male slot 0 (Trousers_B_02), and the female
            // Trousers_G_01 path, which sits at slots 1 and 3. String equality makes female index
            // 3 return jeans too. Male indices 1 to 3 return camoTrousers, and female indices 0
            // and 2 return tShirtsAndHoodies.
            bool isJean = (trouserPath == TROUSER_OBJECTS_B[0] || trouserPath == TROUSER_OBJECTS_G[1]);
            if(isMale && isJean == false)
            {
                return ClothingColours.camoTrousers;
            }
            else if(trouserPath == TROUSER_OBJECTS_B[0] || trouserPath == TROUSER_OBJECTS_G[1])
            {
                return ClothingColours.jeans;
            }
            else
            {
                return ClothingColours.tShirtsAndHoodies;
            }
            
            case TOP_COLOUR_KEY:
            int topIndex    = getIntProperty(TOP_INDEX_KEY);
            bool isFemale   = !getBoolProperty(GENDER_KEY);
            string topPath  = (isFemale == false) ? TOP_OBJECTS_B[topIndex] : TOP_OBJECTS_G[topIndex];
            // A top whose path contains "T_Shirt" uses tShirtsAndHoodies; any other top, including
            // hoodies, jumpers and the male bodywarmer, uses jumpers. For example, male index 0
            // (Bodywarmer_B_01) gives jumpers and male index 3 gives tShirtsAndHoodies.
            bool isTopTshirt = topPath.Contains("T_Shirt");
            
            return (isTopTshirt) ? ClothingColours.tShirtsAndHoodies : ClothingColours.jumpers;
            
            default:
            return ClothingColours.tShirtsAndHoodies;
        }
    }
    
    //----------------------------------------------------------------------------------------
    // SAVING/LOADING
    
    public override void loadFromJSONData(JsonData data)
    {
        // The log serialises both the current state, via save, and the incoming data before the
        // base overwrites the properties.
        Debug.Log("YOWAPP_AvatarInfo: Loading data. Current Data [" + this.save() + "]. New data [" + data.ToJson(false) + "]");
        base.loadFromJSONData(data);
        
        // Change the gender.
        GameObject currentInstance = activeInstance;
        // Unlike changeGender, this rebuild does not check for a gender change. A live instance is
        // always released and respawned, so the prefab follows whatever gender the loaded data
        // holds.
        if(activeInstance != null)
        {
            Vector3 currentPosition = currentInstance.transform.position;
            Quaternion currentRotation = currentInstance.transform.rotation;
            releaseGameObject();
            spawnGameObject(currentPosition, currentRotation);
        }
        
        refreshAvatar();

        // The crystal string comes from the just-loaded properties, so crystal state follows every
        // load as well as every reset.
        HubCrystalManager.Load(getStringProperty(HUB_CRYSTALS_KEY));
    }
}
