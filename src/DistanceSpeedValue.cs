/*
 * Holds one distance segment of a value that is zero outside its range, constant when there is no
 * end distance or the range has zero length, and linearly interpolated between start and end
 * otherwise.
 */
using UnityEngine;

[System.Serializable]
public class DistanceSpeedValue {

	public int startDistance;
	public float startSpeed;
	public int endDistance;
	public float endSpeed;
	public bool useEndDistance;

	public DistanceSpeedValue(int sd, float sv, int ed, float ev, bool ued){
		this.startDistance = sd;
		this.startSpeed = sv;
		this.endDistance = ed;
		this.endSpeed = ev;
		this.useEndDistance = ued;
	}

	public float getSpeed(float distance){

		// no speed outside the distance range
		if(distance < startDistance || (this.useEndDistance && distance > endDistance)){
			return 0;
		} 

		// constant speed when there is no distance range to interpolate over
		if(startDistance == endDistance || !useEndDistance){
			return startSpeed;
		} 

		// increasing speed between the start and end distance
		float percentageDone = ((distance - startDistance) / (endDistance - startDistance));
		if(percentageDone > 1) {
			percentageDone = 1;
		}

		float speed = startSpeed + (percentageDone * (endSpeed - startSpeed));

		return speed;
	}

	/// <summary>
	/// Same range test as the first check in getSpeed, returned as a bool.
	/// </summary>
	public bool withinDistance(float distance){
		return (distance >= startDistance && (!this.useEndDistance || (this.useEndDistance && distance <= endDistance)));
	}

	public void WriteToConsole(){
		Debug.Log("*****************");
		Debug.Log("startDistance: " + startDistance);
		Debug.Log("startValue: " + startSpeed);
		Debug.Log("endDistance: " + endDistance);
		Debug.Log("endValue: " + endSpeed);
	}

}
