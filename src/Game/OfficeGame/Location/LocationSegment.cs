/*
 * The world root of one map segment, holding its location ID and the trigger volumes that import
 * links to it.
 */
using System.Collections.Generic;
using Code.Game.Locations;
using TinyGoose.Tremble;
using UnityEngine;

namespace Code.Game.OfficeGame.Location
{
    public class LocationSegment : Worldspawn
    {
        public LocationIDs locationID;

        public List<LocationSegmentTrigger> triggers = new List<LocationSegmentTrigger>();
    }
}
