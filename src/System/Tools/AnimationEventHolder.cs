/*
 * Plays Animator states by name and relays animation-event calls to optional callbacks, destroying
 * its GameObject once the finish callback has run.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.System.Tools
{
	public class AnimationEventHolder : MonoBehaviour
	{
		public Action OnFinish;
		public Action OnTimeTrigger;
		public Action OnChangeImage;
		public void Play(string name)
		{
			this.GetComponent<Animator>().Play(name);
		}
		public void OnFinishAnim()
		{
			if(OnFinish!=null)
			{
				OnFinish();
			}
			Destroy(gameObject);
		}
		public void Restart()
		{
			// Rebind resets the Animator to its default state.
			this.GetComponent<Animator>().Rebind();
		}
		public void OnTimeTriggerAnim()
		{
			if(OnTimeTrigger!=null)
			{
				OnTimeTrigger();
			}
		}
		public void OnChangeImageInCard()
		{
			if (OnChangeImage != null)
			{
				OnChangeImage();
			}
		}
	}
}
