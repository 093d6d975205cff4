/*
 * Shows the flag sprite for a language code. Setup scans the inspector list for entries whose
 * string matches the code; if several match, the last one wins. With no match, the renderer keeps
 * its current sprite.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageFlag : MonoBehaviour
{

	[System.Serializable]
	public class FlagInfo
	{
		public Sprite flagSprite = null;
		public string languageStr = "";
	}
	
	public List<FlagInfo> languageFlagList = null;
	public SpriteRenderer langSpriteRenderer = null;
	
	// Use this for initialization
	public void Setup( string lang ) 
	{
		Sprite sprite = null;
		for ( int i = 0; i < this.languageFlagList.Count; i++ )
		{
			if ( lang == this.languageFlagList[i].languageStr )
			{
				sprite = this.languageFlagList[i].flagSprite;
			}
		}

		if ( sprite != null )
		{
			this.langSpriteRenderer.sprite = sprite;
		}
	}
}
