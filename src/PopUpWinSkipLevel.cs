/*
 * Yes/no popup that hides itself and then raises onPositiveAnswer or onNegativeAnswer. When
 * DelayInteractionEnablingAfterFirstAppear is set, clicks are ignored for
 * PopupGenericReward.InteractionEnablingDelay seconds after each enable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PopUpWinSkipLevel : MonoBehaviour
{
	public bool DelayInteractionEnablingAfterFirstAppear = false;
	public TranslatedUIText Count;
	public TranslatedUIText PositiveAnswerText;

	public event OnPositiveAnswer onPositiveAnswer;
	public event OnNegativeAnswer onNegativeAnswer;

	private bool EnableInteractions = true;

	public void OnEnable()
	{
		if (DelayInteractionEnablingAfterFirstAppear)
		{
			EnableInteractions = false;
			StartCoroutine(DispatchEnableInteractions());
		}
		else
		{
			EnableInteractions = true;
		}
	}

	public void SetCount(string count)
	{
		Count.text = count;
	}

	public void OnPositiveAnswerClicked()
	{
		if (!EnableInteractions)
		{
			return;
		}

		gameObject.SetActive(false);
		if (onPositiveAnswer != null)
		{
			onPositiveAnswer();
		}
	}

	public void OnNegativeAnswerClicked()
	{
		if (!EnableInteractions)
		{
			return;
		}

		gameObject.SetActive(false);
		if (onNegativeAnswer != null)
		{
			onNegativeAnswer();
		}
	}

	IEnumerator DispatchEnableInteractions()
	{
		// WaitForSeconds runs on scaled time, so with timeScale at 0 the clicks stay disabled.
		// Disabling the popup stops the coroutine, and the next enable starts a new one.
		yield return new WaitForSeconds(PopupGenericReward.InteractionEnablingDelay);
		EnableInteractions = true;
	}

	public void SetPositiveAnswerText(string text)
	{
		PositiveAnswerText.text = text;
	}
}
