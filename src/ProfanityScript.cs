/*
 * Masks listed words in chat text with asterisks. Start leaves the shared static list empty.
 * Handle refills it from a WWW response, splitting the text on ';'.
 */
using UnityEngine;
using System.Collections;

public class ProfanityScript : MonoBehaviour
{
	private static ArrayList pBadWords;
	
	void Start()
	{
		GetWords();
	}
	
	void GetWords()
	{
		pBadWords = new ArrayList();
	}
	
	private IEnumerator Handle(WWW nWWW)
	{
		yield return nWWW;
		pBadWords = new ArrayList();
		
		string[] vRude = nWWW.text.Split(';');
		for(int i = 0; i < vRude.Length; i++)
		{
			pBadWords.Add(vRude[i]);	
		}
		
		nWWW.Dispose();			
	}
	
	/// <summary>
	/// The whole text is lowercased. For each listed word, only its first occurrence is replaced by
	/// asterisks of the same length, so with "darn" in the list, "Oh DARN" becomes "oh ****".
	/// </summary>
	public static string CleanRudeness(string nText)
	{
		string vText = nText.ToLower();
		for(int i = 0; i < pBadWords.Count; i++)
		{
			string vWord = (string)pBadWords[i];
			if(vText.IndexOf(vWord) >= 0)
			{
				int vStart = vText.IndexOf(vWord);
				vText = vText.Remove(vStart, vWord.Length);
				string vKill = string.Empty;
				for(int j = 0; j < vWord.Length; j++)
				{
					vKill += "*";	
				}
				
				vText = vText.Insert(vStart, vKill);
			}
		}
		return vText;
	}
}
