/*
 * Chooses a random daily set of crystal locations, spawns crystal prefabs at the open-area ones,
 * and saves and restores the set as a string. All locations share one index space: 0 to
 * openAreaCrystalSpawnLocations.Length - 1 are open-area transforms, and higher indexes are hidden
 * areas in registration order. The location list, the hidden areas and the spawn time are static,
 * so they outlive each instance. Hidden areas must register before Start numbers them, and Load
 * may run before or after an instance exists.
 */
using System;
using System.Globalization;
using UnityEngine;

public class HubCrystalManager : MonoBehaviour
{
    /// <summary>
    /// The daily crystal count is drawn from 6 to 10 inclusive.
    /// </summary>
    private const int MIN_CRYSTALS_TO_SPAWN = 6;
    private const int MAX_CRYSTALS_TO_SPAWN = 10;
    /// <summary>
    /// Separates the location list from the spawn timestamp in saved data: locations 3, 7 and 12
    /// with timestamp 100 save as "3,7,12S100".
    /// </summary>
    private const char SPLITTER = 'S';
    public static HubCrystalManager Instance;
    /// <summary>
    /// Location part of the last loaded data, stored only if an instance existed at load time.
    /// </summary>
    public string lastLoadedString = string.Empty;
    public GameObject crystalPrefab;
    /// <summary>
    /// Location indexes that currently hold a crystal, open or hidden; hasCrystal and Save read
    /// this list.
    /// </summary>
    private static BetterList<int> locationsContainingCrystals = new BetterList<int>();
    private static BetterList<InteractiveHiddenCrystalArea> hiddenLocationsContainingCrystals = new BetterList<InteractiveHiddenCrystalArea>();
    
    public Transform[] openAreaCrystalSpawnLocations;
    private BetterList<Crystal> standingCrystalInstances = new BetterList<Crystal>();

    /// <summary>
    /// DateTime ticks of the last roll. -1 means no roll or load has happened yet, which makes
    /// Start roll a new set.
    /// </summary>
    private static long lastSpawnTimeStamp = -1;
    void OnDestroy()
    {
        Instance = null;

        // Registered hidden areas are dropped with this instance; the next Start numbers only
        // areas registered after this point.
        hiddenLocationsContainingCrystals.Release();

        clearStandingCrystals();
    }

    void Start()
    {
        Instance = this;

        for (int counter = 0; counter < hiddenLocationsContainingCrystals.Count; counter++)
        {
            if (hiddenLocationsContainingCrystals[counter] == null)
                continue;

            // Hidden areas take the indexes after the open-area locations: with 8 open locations,
            // the first registered area gets index 8.
            hiddenLocationsContainingCrystals[counter].crystalIndex = openAreaCrystalSpawnLocations.Length + counter;
        }

        if (lastSpawnTimeStamp == -1)
        {
            assignDailyCrystals();
            return;
        }
        
        checkForNewSpawn();
    }

    void checkForNewSpawn()
    {
        DateTime lastSpawnTime = new DateTime(lastSpawnTimeStamp);
        DateTime currentTime = DateTime.Now;
        // Compares calendar dates only. A set rolled at 23:59 is replaced when checked at 00:01
        // the next day, while a check later the same day respawns the stored set.
        if (lastSpawnTime.Date < currentTime.Date)
        {
            assignDailyCrystals();
            return;
        }

        populateStandingCrystals();
    }

    void clearStandingCrystals()
    {
        for (int counter = 0; counter < standingCrystalInstances.Count; counter++)
        {
            if (standingCrystalInstances[counter] == null)
                continue;

            // Destroy cannot be used outside play mode, so cleanup there uses DestroyImmediate.
            if (Application.isPlaying)
            {
                Destroy(standingCrystalInstances[counter].gameObject);
            }
            else
            {
                DestroyImmediate(standingCrystalInstances[counter].gameObject);
            }

            standingCrystalInstances[counter] = null;
        }

        standingCrystalInstances.Release();
    }

    void assignDailyCrystals()
    {
        lastSpawnTimeStamp = DateTime.Now.Ticks;

        // Random.Range with ints excludes the maximum, hence the + 1.
        int crystalCountToAdd = UnityEngine.Random.Range(MIN_CRYSTALS_TO_SPAWN, MAX_CRYSTALS_TO_SPAWN + 1);
        BetterList<int> potentialIndexes = new BetterList<int>();
        locationsContainingCrystals.Release();

        for (int counter = 0; counter < openAreaCrystalSpawnLocations.Length + hiddenLocationsContainingCrystals.Count; counter++)
        {
            potentialIndexes.Add(counter);
        }

        // Draws without replacement from every open and hidden index. With 5 open and 2 hidden
        // locations and a count of 9, all 7 indexes are chosen and the last 2 draws only log.
        for (int counter = 0; counter < crystalCountToAdd; counter++)
        {
            if (potentialIndexes.Count <= 0)
            {
                Debug.Log("HubCrystalMamager: Insufficent spawn locations! Not spawning crystal [" + (counter + 1) + "]");
                continue;
            }

            int randomIndex = UnityEngine.Random.Range(0, potentialIndexes.Count);
            locationsContainingCrystals.Add(potentialIndexes[randomIndex]);
            potentialIndexes.RemoveAt(randomIndex);
        }

        populateStandingCrystals();
    }

    void populateStandingCrystals()
    {
        clearStandingCrystals();

        int spawnCounter = 0;
        for (int counter = 0; counter < locationsContainingCrystals.Count; counter++)
        {
            int locationToCheck = locationsContainingCrystals[counter];
            bool isHiddenArea = locationToCheck >= openAreaCrystalSpawnLocations.Length;
            
            // Hidden-area crystals are not instantiated; their indexes stay in the list for
            // hasCrystal.
            if (isHiddenArea)
                continue;

            spawnCounter++;

            GameObject instance = (GameObject)Instantiate(crystalPrefab, openAreaCrystalSpawnLocations[locationsContainingCrystals[counter]].position, openAreaCrystalSpawnLocations[locationsContainingCrystals[counter]].rotation);
            Crystal instanceScript = instance.GetComponent<Crystal>();
            instanceScript.crystalIndex = locationsContainingCrystals[counter];
            standingCrystalInstances.Add(instanceScript);
        }
    }

    /// <summary>
    /// Drops the picked-up crystal's location from the saved set and forgets its instance, without
    /// destroying the object; objects not spawned here are ignored.
    /// </summary>
    public void crystalRemoved(GameObject crystalPickedUp)
    {
        for (int counter = 0; counter < standingCrystalInstances.Count; counter++)
        {
            if (standingCrystalInstances[counter].gameObject != crystalPickedUp)
                continue;

            for (int lCount = 0; lCount < locationsContainingCrystals.Count; lCount++)
            {
                if (locationsContainingCrystals[lCount] != standingCrystalInstances[counter].crystalIndex)
                    continue;

                locationsContainingCrystals.RemoveAt(lCount);
                break;
            }

            standingCrystalInstances.RemoveAt(counter);
            break;
        }
    }

    public bool hasCrystal(int crystalIndex)
    {
        for (int counter = 0; counter < locationsContainingCrystals.Count; counter++)
        {
            if (locationsContainingCrystals[counter] != crystalIndex)
                continue;

            return true;
        }

        return false;
    }

    public static void Load(string dataString)
    {
        string[] splitDatastring = dataString.Split(SPLITTER);
        // Requires exactly one splitter; otherwise nothing is changed.
        if (splitDatastring.Length != 2)
        {
            Debug.LogError("HubCrystalManager: Data loaded could not be split with [" + SPLITTER + "] in to 2 parts! Raw data [" + dataString + "]");
            return;
        }

        if (Instance != null)
            Instance.lastLoadedString = splitDatastring[0];
        
        string[] crystalsToLoadArray = splitDatastring[0].Split(',');
        // Split always returns at least one element, so the list is always cleared. An empty
        // location part yields one empty entry that fails parsing, so "S100" loads no crystals.
        if (crystalsToLoadArray.Length > 0)
        {
            locationsContainingCrystals.Release();

            for (int counter = 0; counter < crystalsToLoadArray.Length; counter++)
            {
                int parsedValue = -1;
                // Entries that fail to parse are dropped, as are -1 and duplicates.
                if (!int.TryParse(crystalsToLoadArray[counter], NumberStyles.Integer, CultureInfo.InvariantCulture, out parsedValue))
                    parsedValue = -1;
                if (parsedValue != -1)
                {
                    bool alreadyExists = false;
                    for (int lCount = 0; lCount < locationsContainingCrystals.Count; lCount++)
                    {
                        if (locationsContainingCrystals[lCount] != parsedValue)
                            continue;

                        alreadyExists = true;
                        break;
                    }

                    if (!alreadyExists)
                        locationsContainingCrystals.Add(parsedValue);
                }
            }
        }

        long lastSavedTime = 0;
        // A timestamp that fails to parse or is 0 leaves the previous timestamp in place;
        // otherwise a live instance immediately rerolls or respawns for the new one.
        long.TryParse(splitDatastring[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out lastSavedTime);
        if (lastSavedTime != 0)
        {
            lastSpawnTimeStamp = lastSavedTime;
            if (Instance != null)
                Instance.checkForNewSpawn();
        }
        
    }

    public static string Save()
    {
        string saveString = string.Empty;

        for (int counter = 0; counter < locationsContainingCrystals.Count; counter++)
        {
            saveString += locationsContainingCrystals[counter] + ",";
        }
        // Removes the trailing comma; with no locations, the result is just the splitter and the
        // timestamp.
        if (saveString.Length > 0)
            saveString = saveString.Remove(saveString.Length - 1);

        saveString += SPLITTER;

        saveString += lastSpawnTimeStamp;

        return saveString;
    }

    /// <summary>
    /// Appends in call order, which fixes each area's index when Start runs.
    /// </summary>
    public static void RegisterInteractiveArea(InteractiveHiddenCrystalArea area)
    {
        hiddenLocationsContainingCrystals.Add(area);
    }
}
