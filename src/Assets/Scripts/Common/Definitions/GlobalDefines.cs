/*
 * Holds the fixed progression tables, the cumulative XP needed to reach each level and the XP and
 * crystals awarded for each level, plus lookups that clamp the level so out-of-range values read
 * the nearest end entry instead of throwing.
 */
using UnityEngine;

namespace GameDefines
{
    public static class GlobalDefines
    {
        public const string _cInvalidString = "INVALID";

        /// <summary>
        /// Equals the 13 entries of _levelXP; getLevelXP clamps to MAX_LEVEL - 1, so this has to
        /// grow with that table.
        /// </summary>
        public const int MAX_LEVEL = 13;
        
		//
		// Thresholds represents the least amount gained at each level
		//
        public static readonly int[] _levelXP = new int[] {
																0, 			//lvl 0
																100,		//lvl 1
																800, 		//lvl 2
																2300, 		//lvl 3
																4100, 		//etc
																6100, 
																8500, 
																11300, 
																14500, 
																18100, 		//lvl 9
																22100,		//lvl 10
																26500,		//lvl 11
																31300		//lvl 12
														};
		
		//Default XP gained for this particular level
		//
														
		public static readonly int[] _xpEarnedForLevel = new int[] {
																	100,
																	200,
																	300,
																	400,
																	500,
																	600,
																	700,
																	800,
																	900,
																	1000,
																	1100,
																	1200
																};
		
		public static readonly int[] _crystalsEarnedForLevel = new int[] {
																			1,
																			2,
																			3,
																			4,
																			5,
																			6,
																			7,
																			8,
																			9,
																			10,
																			11,
																			12																															
																		};
		
		
				
		/// <summary>
		/// Example: level 20 clamps to 12 and returns 31300; level -3 clamps to 0 and returns 0.
		/// </summary>
		public static int getLevelXP(int level)
		{
			return _levelXP[Mathf.Clamp(level, 0, MAX_LEVEL - 1)];
		}
		
		/// <summary>
		/// The two award tables hold 12 entries each, so level 12 or above reads index 11, giving
		/// 1200 XP here and 12 crystals from getCrystalsForLevel.
		/// </summary>
		public static int getXPForLevel(int level)
		{
			return _xpEarnedForLevel[Mathf.Clamp(level, 0, _xpEarnedForLevel.Length - 1)];
		}
		
		public static int getCrystalsForLevel(int level)
		{
			return _crystalsEarnedForLevel[Mathf.Clamp(level, 0, _crystalsEarnedForLevel.Length - 1)];
		}

    }
}
