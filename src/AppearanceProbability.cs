/*
 * Returns a spawn probability for a distance: when the no-occur list has entries, its value there
 * is a random chance of returning 0; otherwise the occur list's value is returned.
 */
using UnityEngine;

public class AppearanceProbability : MonoBehaviour {

	public DistanceValueList occurProbabilities;
	public DistanceValueList noOccurProbabilities;

	public void init(){
		this.occurProbabilities.init();
		this.noOccurProbabilities.init();
	}

	public float getProbability(float distance){
		// see if should not occur
		if(noOccurProbabilities.count() > 0){
			float noOccurProb = noOccurProbabilities.getSpeed(distance);
			if(Random.value < noOccurProb){
				return 0;
			}
		}
		
		// pass on occurance probability
		float occurProb = occurProbabilities.getSpeed(distance);
		return occurProb;
	}

}
