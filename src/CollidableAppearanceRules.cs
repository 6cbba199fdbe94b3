/*
 * Adds platform-based limits to appearance rules: each PlatformPlacementRule learns its platform's
 * local index when indices are assigned, then spawning is refused unless the base rules pass,
 * every rule accepts the last spawned platform's index, and the spawn slots overlap the object's
 * slot mask.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PlatformPlacementRule {

	public InfiniteObject platform;
	public bool canSpawn;

	int platformIndex;

	public PlatformPlacementRule(InfiniteObject p, bool c){
		this.platform = p;
		this.canSpawn = c;
	}

	public bool assignIndexToObject(InfiniteObject infiniteObject, int index){
		if(infiniteObject == this.platform){
			this.platformIndex = index;
			return true;
		}
		return false;
	}

	/// <summary>
	/// With canSpawn true, only a last platform whose index matches platformIndex allows spawning;
	/// with false, that platform blocks it and any other allows it, e.g. platformIndex 2, last
	/// index 3, canSpawn false gives true.
	/// </summary>
	public bool canSpawnObject(int index){
		if(index == this.platformIndex){
			return this.canSpawn;
		} else {
			return !this.canSpawn;
		}
	}

}

public class CollidableAppearanceRules : AppearanceRules {

	public List<PlatformPlacementRule> avoidPlatforms;

	public override void assignIndexToObject(InfiniteObject infiniteObject, int index){
		base.assignIndexToObject(infiniteObject, index);
		for(int i = 0; i < avoidPlatforms.Count; i++){
			if(avoidPlatforms[i].assignIndexToObject(infiniteObject, index)){
				break;
			}
		}
	}

	public override bool canSpawnObject(float distance, ObjectSpawnData spawnData){
		bool canSpawn = base.canSpawnObject(distance, spawnData);
		
		if(!canSpawn){
			return false;
		}

		for(int i = 0; i < avoidPlatforms.Count; i++){
			if(!avoidPlatforms[i].canSpawnObject(this.infiniteObjectHistory.getLastLocalIndex(ObjectType.Platform))){
				return false;
			}
		}

		canSpawn = (spawnData.slotPositions & (this.thisInfiniteObject as CollidableObject).getSlotPositionsMask()) != 0; /* Spawn only if the slot positions share at least one bit with the object's slot positions mask. */

		return canSpawn;
	}

}
