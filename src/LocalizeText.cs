/*
 * On Russian systems, replaces the attached Text's content with text_ru, turning each NEWLINE
 * marker into a line break. Other languages keep the authored text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LocalizeText : MonoBehaviour
{
    public string text_ru;
    
	void Awake ()
    {
		if (Application.systemLanguage == SystemLanguage.Russian)
        {
            this.GetComponent<Text>().text = text_ru.Replace("NEWLINE","\n");
        }
	}
}
