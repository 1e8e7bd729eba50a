/*
 * Gives an object's points to the first ScoreScript found in the scene when it is consumed. A
 * disabled component or non-positive points give nothing. Disabling the component is how other
 * code removes an object's reward.
 */
using UnityEngine;

public class ScoreValues : MonoBehaviour {

	public int points = 10;

	public void ConsumePoints()
	{
		if (this.enabled == false) return;

		if (this.points > 0) 
		{
			ScoreScript scoreScript = FindObjectOfType<ScoreScript>();
			
			if(scoreScript != null)
			    scoreScript.AddPoints(this.points);
		}
	}
}
