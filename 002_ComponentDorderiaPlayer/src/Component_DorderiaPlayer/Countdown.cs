/*
 * Counts down one measure of beats on a label before calling back. Begin shows the object and
 * starts a coroutine that shows numerator down to 1 with one tap per beat, then hides itself and
 * calls the callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Component_DorderiaPlayer
{
	public class Countdown : MonoBehaviour
	{
		[SerializeField]
		private Text label;

		public void Begin(int numerator, int denominator, float tempo, float speed, Action callback)
		{
			gameObject.SetActive(true);
			// Seconds per beat are 240 / (tempo * speed * denominator): tempo 120, speed 1 and
			// denominator 4 give 0.5 s.
			StartCoroutine(Count(numerator, 240f / (tempo * speed * denominator), callback));
		}

		public bool Escape()
		{
			// Reports the key as handled while the countdown keeps running.
			return true;
		}

		private IEnumerator Count(int beats, float beatSeconds, Action callback)
		{
			for (int beat = beats; beat > 0; beat--)
			{
				label.text = beat.ToString();
				Sounds.Tap();
				yield return new WaitForSeconds(beatSeconds);
			}
			gameObject.SetActive(false);
			callback();
		}
	}
}
