/*
 * Prepares the tutorial race by copying the settings of stage 0 from TracksData.instance into
 * static fields of Global, so race code that later reads Global sees the tutorial values. Most
 * lines are one-to-one copies of a stage field into the Global field of the same or a similar
 * name; the scene type, finder mode and noAds are set to fixed values here instead. Both
 * singletons must already exist and stage must hold at least one entry, or the first access throws
 * before anything is assigned.
 */
using UnityEngine;

public static class TutorialRace
{
    /// <summary>
    /// Sets up the first stage as the tutorial race.
    /// </summary>
    public static void StartTutorialRace()
    {

        // Fixed at 0, so the tutorial always uses the first stage entry; changing it changes both
        // the stage read below and the index stored in Global.currentMode.
        int tempModeNr = 0;

        int mapNr = TracksData.instance.stage[tempModeNr].mapNr;

        Global.playModeType = TracksData.instance.stage[tempModeNr].mode;
        // Records the stage index, here 0, as the current mode.
        Global.currentMode = tempModeNr;
        // Set to a fixed scene rather than read from the stage, so the tutorial uses this scene
        // whatever the stage data holds.
        Global.sceneType = Global.SceneType.postapoDay;
        Global.stageBonus = TracksData.instance.stage[tempModeNr].multiplier;
        // The three thresholds come from indices 0, 1 and 2, so the stage's scoreToBeat must have
        // at least three entries or this line throws.
        Global.scoreToBeat = TracksData.instance.stage[tempModeNr].scoreToBeat[0];
        Global.scoreToBeat2 = TracksData.instance.stage[tempModeNr].scoreToBeat[1];
        Global.scoreToBeat3 = TracksData.instance.stage[tempModeNr].scoreToBeat[2];
        // Traffic density limits; the roadwork and lane-block chances that follow are copied the
        // same way, one field at a time.
        Global.trafficCarLimit = TracksData.instance.stage[tempModeNr].trafficCarLimit;
        Global.trafficCarLimitMax = TracksData.instance.stage[tempModeNr].trafficCarLimitMax;
        Global.roadWorkSideMin = TracksData.instance.stage[tempModeNr].roadWorkSideMin;
        Global.roadWorkSideMax = TracksData.instance.stage[tempModeNr].roadWorkSideMax;
        Global.roadWorksChance = TracksData.instance.stage[tempModeNr].roadWorksChance;
        Global.minStarsInGroup = TracksData.instance.stage[tempModeNr].minStarsInGroup;
        Global.maxStarsInGroup = TracksData.instance.stage[tempModeNr].maxStarsInGroup;
        Global.timeToCar = TracksData.instance.stage[tempModeNr].timeToCar;
        Global.minAddCarSpawnDistance = TracksData.instance.stage[tempModeNr].minAddCarSpawnDistance;
        Global.maxAddCarSpawnDistance = TracksData.instance.stage[tempModeNr].maxAddCarSpawnDistance;
        Global.trafficCarsSpeedModMin = TracksData.instance.stage[tempModeNr].trafficCarsSpeedModMin;
        Global.trafficCarsSpeedModMax = TracksData.instance.stage[tempModeNr].trafficCarsSpeedModMax;
        Global.oldRoadWorksChance = TracksData.instance.stage[tempModeNr].oldRoadWorksChance;
        Global.oneLaneBlockLongChance = TracksData.instance.stage[tempModeNr].oneLaneBlockLongChance;
        Global.oneLaneBlockLongMidChance = TracksData.instance.stage[tempModeNr].oneLaneBlockLongMidChance;
        Global.oneLaneBlockShortChance = TracksData.instance.stage[tempModeNr].oneLaneBlockShortChance;
        Global.twoLanesChance = TracksData.instance.stage[tempModeNr].twoLanesChance;
        Global.twoLanesSChance = TracksData.instance.stage[tempModeNr].twoLanesSChance;
        Global.twoLanesShortChance = TracksData.instance.stage[tempModeNr].twoLanesShortChance;
        // Police-mode counterparts of the normal obstacle chances are copied as separate fields,
        // so the two sets can differ per stage.
        Global.policeTrapChance = TracksData.instance.stage[tempModeNr].policeTrapChance;
        Global.policeTrapLongChance = TracksData.instance.stage[tempModeNr].policeTrapLongChance;
        Global.policeTrapSameLaneChance = TracksData.instance.stage[tempModeNr].policeTrapSameLaneChance;
        Global.roadWorkSideChance = TracksData.instance.stage[tempModeNr].roadWorkSideChance;
        Global.policeChaseSpikesChance = TracksData.instance.stage[tempModeNr].policeChaseSpikesChance;
        Global.policeRoadWorksChance = TracksData.instance.stage[tempModeNr].policeRoadWorksChance;
        Global.policeOilChance = TracksData.instance.stage[tempModeNr].policeOilChance;
        Global.policeCarOnPlayersTrackChance = TracksData.instance.stage[tempModeNr].policeCarOnPlayersTrackChance;
        Global.policeRoadWorkSideMin = TracksData.instance.stage[tempModeNr].policeRoadWorkSideMin;
        Global.policeRoadWorkSideMax = TracksData.instance.stage[tempModeNr].policeRoadWorkSideMax;
        Global.policeOldRoadWorkChance = TracksData.instance.stage[tempModeNr].policeOldRoadWorkChance;
        Global.policeOneLaneBlockLongChance = TracksData.instance.stage[tempModeNr].policeOneLaneBlockLongChance;
        Global.policeOneLaneBlockLongMidChance = TracksData.instance.stage[tempModeNr].policeOneLaneBlockLongMidChance;
        // Kept as its own field next to policeOneLaneBlockLongChance above; both are copied, each
        // from the stage field with the same name.
        Global.policeOneLaneBlockLongChace = TracksData.instance.stage[tempModeNr].policeOneLaneBlockLongChace;
        Global.policeOneLaneBlockShortChance = TracksData.instance.stage[tempModeNr].policeOneLaneBlockShortChance;
        Global.policeTwoLanesChance = TracksData.instance.stage[tempModeNr].policeTwoLanesChance;
        Global.policeTwoLanesSChance = TracksData.instance.stage[tempModeNr].policeTwoLanesSChance;
        Global.policeTwoLanesShortChance = TracksData.instance.stage[tempModeNr].policeTwoLanesShortChance;

        Global.oilChance = TracksData.instance.stage[tempModeNr].oilChance;

        Global.policeTrafficLimit = TracksData.instance.stage[tempModeNr].policeTrafficLimit;

        Global.timeToNewCar = TracksData.instance.stage[tempModeNr].timeToNewCar;
        Global.rayDistance = TracksData.instance.stage[tempModeNr].rayDistance;
        Global.spawnType = TracksData.instance.stage[tempModeNr].spawnType;

        // Chance settings that change over time; note that the stage's timeToChange lands in
        // Global.timeToChangeInterval, while the stage's timeChange lands in Global.timeChange.
        Global.startChance = TracksData.instance.stage[tempModeNr].startChance;
        Global.timeToChangeInterval = TracksData.instance.stage[tempModeNr].timeToChange;
        Global.minChance = TracksData.instance.stage[tempModeNr].minChance;
        Global.maxChance = TracksData.instance.stage[tempModeNr].maxChance;
        Global.timeChange = TracksData.instance.stage[tempModeNr].timeChange;
        Global.changeChance = TracksData.instance.stage[tempModeNr].changeChance;




        // Coin settings are grouped by coin type: 2, then 3, then 4, each with its own chance and
        // limit or distance values.
        Global.coin2Chance = TracksData.instance.stage[tempModeNr].coin2Chance;
        Global.coin2FrontChance = TracksData.instance.stage[tempModeNr].coin2FrontChance;
        Global.coin2BackDif = TracksData.instance.stage[tempModeNr].coin2BackDif;
        Global.coin2FrontDif = TracksData.instance.stage[tempModeNr].coin2FrontDif;
        Global.coin2Limit = TracksData.instance.stage[tempModeNr].coin2Limit;


        Global.coin2DoubleChance = TracksData.instance.stage[tempModeNr].coin2DoubleChance;



        Global.coin3Chance = TracksData.instance.stage[tempModeNr].coin3Chance;
        Global.coin3Limit = TracksData.instance.stage[tempModeNr].coin3Limit;
        // Always switched off for the tutorial, regardless of what the stage data contains.
        Global.finderMode = false;



        Global.coin4Chance = TracksData.instance.stage[tempModeNr].coin4Chance;
        Global.coin4Distance = TracksData.instance.stage[tempModeNr].coin4Distance;
        Global.coin4FarTrackChance = TracksData.instance.stage[tempModeNr].coin4FarTrackChance;

        Global.radarChance = TracksData.instance.stage[tempModeNr].radarChance;
        Global.radarLimit = TracksData.instance.stage[tempModeNr].radarLimit;

        Global.farRadarSpeed = TracksData.instance.stage[tempModeNr].farRadarSpeed;
        Global.farRadarSpeed2 = TracksData.instance.stage[tempModeNr].farRadarSpeed2;
        
        

        // Police chase speeds, timers and on/off switches for escape and catch, copied unchanged
        // from the stage.
        Global.policeStartSpeed = TracksData.instance.stage[tempModeNr].policeStartSpeed;
        Global.policeEscapeSpeed = TracksData.instance.stage[tempModeNr].policeEscapeSpeed;
        Global.policeEscapeOn = TracksData.instance.stage[tempModeNr].policeEscapeOn;
        Global.policeCatchOn = TracksData.instance.stage[tempModeNr].policeCatchOn;
        Global.policeMaxTime = TracksData.instance.stage[tempModeNr].policeMaxTime;
        Global.escapeModifier = TracksData.instance.stage[tempModeNr].escapeModifier;
        Global.wordSize = TracksData.instance.stage[tempModeNr].wordSize;

        // Copied after the other coin4 fields; the order does not matter here because each line is
        // an independent copy.
        Global.coin4Type = TracksData.instance.stage[tempModeNr].coin4Type;

        // Fixed to true for the tutorial instead of being taken from the stage.
        Global.noAds = true;

       

        // Called last, after every Global assignment above, so any Global value it reads already
        // holds the tutorial settings.
        PlayerLevelController.instance.SaveCurrentLevel();

      

        
    }
}
