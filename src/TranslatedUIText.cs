/*
 * UI Text whose text setter translates assigned values unless forceDisableTranslation is set.
 * rawText writes the value without translating it.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Translated Text")]
public class TranslatedUIText : Text
{
	public bool forceDisableTranslation;
	
	public override string text
	{
		get { return base.text; }
		set
		{
			if (forceDisableTranslation)
			{
				base.text = value;
				return;
			}
			base.text = value.translate();
		}
	}

	[HideInInspector]
	public string rawText
	{
		get { return base.text; }
		set { base.text = value; }
	}
	
	protected override void Start()
	{
		base.Start();
		if (forceDisableTranslation)
		{
			base.text = text;
		}
		else
		{
			// Text set in the Inspector does not pass through the setter, so it is translated here
			// once at start.
			base.text = text.translate();
		}
	}
}
