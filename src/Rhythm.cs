/*
 * Plays a looping rhythm as a coroutine, sending the target a message with each note's index at
 * that note's time.
 */
using UnityEngine;
using System.Collections;

public class Rhythm : MonoBehaviour {

	//Play Rhythm
	public static IEnumerator StartRhythm(GameObject target, string callbackMethod, float[][] rhythm, float speed, int measureBeatCount) {
		ArrayList timeArray= new ArrayList();
		float beatTime = 60f / speed;
		for (int i= 0; i< rhythm.Length; i++) {
			for (int j= 0; j< rhythm[i].Length; j++) {
				// Beats are 1-based and speed is in beats per minute. At speed 120 (0.5 s per
				// beat), 4 beats per measure and rhythm {{1,3},{2}}, notes fall at 0, 1 and 2.5 s,
				// and the pattern repeats every 4 s.
				float t= rhythm[i][j]-1;
				float time= t* beatTime+ beatTime* measureBeatCount* i;
				timeArray.Add(time);
			}
		}
		
		int playCounter= 0;
		float measureTime= measureBeatCount* beatTime* rhythm.Length;
		int measurePass= 0;
        float startTime = Time.realtimeSinceStartup;
		
		while (true) {
			
            if ((Time.realtimeSinceStartup - startTime) 
                        - measurePass * measureTime - (float)timeArray[playCounter] >= -0.005f)
            {
                target.SendMessage(callbackMethod, playCounter, SendMessageOptions.DontRequireReceiver);
                playCounter++;
                if (playCounter >= timeArray.Count) {
                    playCounter = 0;
                    measurePass++;
                }
            }
			yield return new WaitForSeconds(0.01f);
		}
	}
}
