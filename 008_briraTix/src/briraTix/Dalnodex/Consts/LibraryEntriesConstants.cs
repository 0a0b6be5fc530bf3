/*
 * Static float fields that hold a starting X and Y position and a horizontal spacing of 45 units.
 */
using UnityEngine;

namespace briraTix.Dalnodex.Consts {
    public static class LibraryEntriesConstants
    {
        public static float StartinPositionX = 0;
        public static float StartingPositionY = 50;
        public static float HorizontalSpaceBetweenEntries = 45f;
    }
}
