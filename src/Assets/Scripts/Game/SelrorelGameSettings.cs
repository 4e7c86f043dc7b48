/*
 * Holds four spawn-chance values and lets them be saved under a string key and copied back later.
 * storeValues and restoreValues both look the key up through getSettings, then copy the four
 * chances in one direction. getSettings creates a fresh entry with default values on the first use
 * of a key. The name field is never copied.
 */
using UnityEngine;
using PelbeZa;

[System.Serializable]
public class SelrorelGameSettings {
    private const string INITIAL_KEY = "InitialValues";
    private BetterList<SelrorelGameSettings> rememberedValues;
    public string name = "Selrorel Game Settings";
    public float pickupSpawnChance = 0.333f;
    public float lifeSpawnChance = 0.1f;
    public float afterBurnerSpawnChance = 0.2f;
    public float hazardSpawnChance = 0.2f;

    public void storeValues( string storeKey = INITIAL_KEY ) {
        copyValues( this, getSettings( storeKey ) );
    }

    public void restoreValues( string restoreKey = INITIAL_KEY ) {
        copyValues( getSettings( restoreKey ), this );
    }

    private void copyValues( SelrorelGameSettings from, SelrorelGameSettings to ) {
        to.pickupSpawnChance = from.pickupSpawnChance;
        to.lifeSpawnChance = from.lifeSpawnChance;
        to.afterBurnerSpawnChance = from.afterBurnerSpawnChance;
        to.hazardSpawnChance = from.hazardSpawnChance;
    }

    /// <summary>
    /// Entries are matched by their name, which holds the key. A key that was never stored yields a
    /// new entry with the field defaults, so restoring it sets this object to 0.333, 0.1, 0.2 and
    /// 0.2.
    /// </summary>
    private SelrorelGameSettings getSettings( string key ) {
        if( rememberedValues == null ) {
            rememberedValues = new BetterList<SelrorelGameSettings>();
        }
        for( int i = 0; i < rememberedValues.Count; i++ ) {
            if( rememberedValues[i].name != key ) {
                continue;
            }
            return rememberedValues[i];
        }
        SelrorelGameSettings newSetting = new SelrorelGameSettings();
        newSetting.name = key;
        rememberedValues.Add( newSetting );
        return newSetting;
    }

    public void clear() {
        pickupSpawnChance = 0;
        lifeSpawnChance = 0;
        afterBurnerSpawnChance = 0;
        hazardSpawnChance = 0;
    }
}
