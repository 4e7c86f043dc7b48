/*
 * Hands out and takes back pooled hazard, pickup and track-piece objects through a static
 * Instance. Each get method filters its configured entries with a private check method, picks one,
 * and calls removePeiceFromPool on it. Each dispose method finds the entry whose prefab name
 * equals the returned object's name and calls addPeiceToPool on it. Disposing of a track piece
 * first releases the pickups and hazards spawned on it.
 */
using UnityEngine;
using PelbeZa;
using GameTypes;

public class TrackPool : MonoBehaviour {
    /// <summary>
    /// Points at the last TrackPool whose Awake ran, and OnDestroy sets it back to null, so callers
    /// must not use it before Awake or after the pool is destroyed.
    /// </summary>
    public static TrackPool Instance;
    public TrackObstacle[] hazards;
    public TrackPickUp[] pickUps;
    public TrackPeice[] trackPeices;

    void OnDestroy() {
        Instance = null;
    }

    void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Runs the same checkHazard filter that getHazard uses, so a true result means getHazard will
    /// find at least one candidate.
    /// </summary>
    public bool hasAvalibleHazard( HazardType type ) {
        if( hazards == null || hazards.Length <= 0 ) {
            return false;
        }

        for( int i = 0; i < hazards.Length; i++ ) {
            if( !checkHazard( hazards[i], type ) ) {
                continue;
            }
            return true;
        }
        return false;
    }

    public GameObject getHazard( HazardType type ) {
        if( hazards == null || hazards.Length <= 0 ) {
            Debug.LogError( "TrackPool: No hazards defined! Cannot return hazard" );
            return null;
        }

        BetterList<TrackObstacle> validHazards = new BetterList<TrackObstacle>();
        for( int i = 0; i < hazards.Length; i++ ) {
            if( !checkHazard( hazards[i], type ) ) {
                continue;
            }
            validHazards.Add( hazards[i] );
        }

        if( validHazards.Count <= 0 ) {
            Debug.LogError( "TrackPool: There are no avalible hazards to fit requirements. Cannot return Hazard. Type [" + type + "]." );
            return null;
        }

        // Every matching hazard entry is equally likely, because Random.Range with int bounds
        // excludes the upper bound and the index runs from 0 to Count - 1.
        return validHazards[UnityEngine.Random.Range( 0, validHazards.Count )].removePeiceFromPool();
    }

    public void disposeOfHazard( GameObject hazard ) {
        if( hazard == null || hazards == null || hazards.Length <= 0 ) {
            Debug.LogError( "TrackPool: Hazard or hazards were null or empty. Cannot return hazard to pool" );
            Utils.DestroyGameObject( hazard );
            return;
        }

        for( int i = 0; i < hazards.Length; i++ ) {
            // The returned object is matched to its entry by name, so it must still carry its
            // prefab's exact name, and the first entry that matches receives it.
            if( hazards[i].obstaclePrefab.name != hazard.name ) {
                continue;
            }
            hazards[i].addPeiceToPool( hazard );
            return;
        }
        Debug.LogError( "TrackPool: Hazard returned did not match any pool. Hazard returned's name [" + hazard.name + "]" );
    }

    public bool hasAvaliblePickup( PickUpType type ) {
        if( pickUps == null || pickUps.Length <= 0 ) {
            return false;
        }

        for( int i = 0; i < pickUps.Length; i++ ) {
            if( !checkPickUp( pickUps[i], type ) ) {
                continue;
            }
            return true;
        }
        return false;
    }

    public GameObject getPickup( PickUpType type ) {
        if( pickUps == null || pickUps.Length <= 0 ) {
            Debug.LogError( "TrackPool: No pickups defined! Cannot return pickup" );
            return null;
        }
        // Unlike hazards and track pieces, pickups are not chosen at random: the first entry that
        // matches the type is used, and null comes back with no log if none matches.
        for( int i = 0; i < pickUps.Length; i++ ) {
            if( !checkPickUp( pickUps[i], type ) ) {
                continue;
            }
            return pickUps[i].removePeiceFromPool();
        }
        return null;
    }

    public void disposeOfPickUp( GameObject pickUp ) {
        if( pickUp == null || pickUps == null || pickUps.Length <= 0 ) {
            Debug.LogError( "TrackPool: Pickup or pickups were null or empty. Cannot return pickup to pool" );
            Utils.DestroyGameObject( pickUp );
            return;
        }

        for( int i = 0; i < pickUps.Length; i++ ) {
            if( pickUps[i].pickupPrefab.name != pickUp.name ) {
                continue;
            }
            pickUps[i].addPeiceToPool( pickUp );
            return;
        }
        Debug.LogError( "TrackPool: Pickup returned did not match any pool. Pickup returned's name [" + pickUp.name + "]" );
    }

    /// <summary>
    /// Uses the same start and end filter as the two get methods but ignores isSafePeice, so a true
    /// result does not promise that getRandomCleanTrackPeice will succeed.
    /// </summary>
    public bool hasAvaliblePeice( TrackType startType, TrackType endType ) {
        if( trackPeices == null || trackPeices.Length <= 0 ) {
            return false;
        }

        for( int i = 0; i < trackPeices.Length; i++ ) {
            if( !checkTrackPeice( trackPeices[i], startType, endType ) ) {
                continue;
            }
            return true;
        }
        return false;
    }

    public GameObject getRandomCleanTrackPeice( TrackType startType, TrackType endType ) {
        if( trackPeices == null || trackPeices.Length <= 0 ) {
            Debug.LogError( "TrackPool: No track peices defined! Cannot return track." );
            return null;
        }

        BetterList<TrackPeice> validPeices = new BetterList<TrackPeice>();
        for( int i = 0; i < trackPeices.Length; i++ ) {
            // Requiring isSafePeice here is the only difference from getRandomTrackPeice.
            if( !trackPeices[i].isSafePeice || !checkTrackPeice( trackPeices[i], startType, endType ) ) {
                continue;
            }

            // Adding an entry once per unit of frequency weights the draw: with piece A at
            // frequency 3 and piece B at 1, the list holds four items and A is picked 3 times in
            // 4. An entry with a frequency of 0 or less is left out.
            for( int j = 0; j < trackPeices[i].frequency; j++ ) {
                validPeices.Add( trackPeices[i] );
            }
        }

        // This branch is also reached when every matching entry has a frequency of 0 or less.
        if( validPeices.Count <= 0 ) {
            Debug.LogError( "TrackPool: There are no avalible track peices to fit requirements. Cannot return track. Start type [" + startType + "]. End type [" + endType + "]." );
            return null;
        }

        return validPeices[UnityEngine.Random.Range( 0, validPeices.Count )].removePeiceFromPool();
    }

    /// <summary>
    /// Makes the same weighted draw as getRandomCleanTrackPeice, but over all matching entries
    /// whatever their isSafePeice flag.
    /// </summary>
    public GameObject getRandomTrackPeice( TrackType startType, TrackType endType ) {
        if( trackPeices == null || trackPeices.Length <= 0 ) {
            Debug.LogError( "TrackPool: No track peices defined! Cannot return track." );
            return null;
        }

        BetterList<TrackPeice> validPeices = new BetterList<TrackPeice>();
        for( int i = 0; i < trackPeices.Length; i++ ) {
            if( !checkTrackPeice( trackPeices[i], startType, endType ) ) {
                continue;
            }

            for( int j = 0; j < trackPeices[i].frequency; j++ ) {
                validPeices.Add( trackPeices[i] );
            }
        }

        if( validPeices.Count <= 0 ) {
            Debug.LogError( "TrackPool: There are no avalible track peices to fit requirements. Cannot return track. Start type [" + startType + "]. End type [" + endType + "]." );
            return null;
        }

        return validPeices[UnityEngine.Random.Range( 0, validPeices.Count )].removePeiceFromPool();
    }

    public void disposeOfTrackPeice( GameObject trackPeice ) {
        if( trackPeice == null || trackPeices == null || trackPeices.Length <= 0 ) {
            Debug.LogError( "TrackPool: Track peice or peices were null or empty. Cannot return track to pool" );
            stripPickups( trackPeice );
            Utils.DestroyGameObject( trackPeice );
            return;
        }
        // Spawned pickups and hazards are released before the piece itself is pooled, and the
        // error path above also releases them before it destroys the piece.
        stripPickups( trackPeice );
        for( int i = 0; i < trackPeices.Length; i++ ) {
            if( trackPeices[i].trackPrefab.name != trackPeice.name ) {
                continue;
            }
            trackPeices[i].addPeiceToPool( trackPeice );
            return;
        }
        Debug.LogError( "TrackPool: Track peice returned did not match any pool. Peice returned's name [" + trackPeice.name + "]" );
    }

    private void stripPickups( GameObject trackPeice ) {
        if( trackPeice == null ) {
            return;
        }
        // GetComponentsInChildren without includeInactive returns only components on active
        // objects, so spawners on inactive children are skipped.
        TrackPickUpSpawner[] pickupSpawners = trackPeice.GetComponentsInChildren<TrackPickUpSpawner>();
        if( pickupSpawners != null ) {
            for( int i = 0; i < pickupSpawners.Length; i++ ) {
                if( pickupSpawners[i] == null ) {
                    continue;
                }
                pickupSpawners[i].releaseAllPickups();
            }
        }

        TrackObstacleSpawner[] hazardSpawners = trackPeice.GetComponentsInChildren<TrackObstacleSpawner>();
        if( hazardSpawners != null ) {
            for( int i = 0; i < hazardSpawners.Length; i++ ) {
                if( hazardSpawners[i] == null ) {
                    continue;
                }
                hazardSpawners[i].releaseAllHazards();
            }
        }
    }

    private bool checkTrackPeice( TrackPeice peice, TrackType startType, TrackType endType ) {
        // TrackType.ANY on either side matches any piece type at that end. For example, ANY start
        // with a given end type accepts every entry with that end type. Any entry also fails when
        // its instancePool array is null or empty.
        if( peice == null || (startType != TrackType.ANY && peice.startType != startType) || (endType != TrackType.ANY && peice.endType != endType) || peice.instancePool == null || peice.instancePool.Length <= 0 ) {
            return false;
        }
        return true;
    }

    private bool checkPickUp( TrackPickUp peice, PickUpType type ) {
        // Pickup and hazard checks need an exact type match with no ANY wildcard, and also a
        // non-empty instancePool array.
        if( peice == null || type != peice.pickUpType || peice.instancePool == null || peice.instancePool.Length <= 0 ) {
            return false;
        }
        return true;
    }

    private bool checkHazard( TrackObstacle peice, HazardType type ) {
        if( peice == null || type != peice.obstacleType || peice.instancePool == null || peice.instancePool.Length <= 0 ) {
            return false;
        }
        return true;
    }
}
