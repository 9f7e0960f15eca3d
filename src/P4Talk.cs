using UnityEngine;

[System.Serializable]
public class P4Talk : BaseC
{
	public enum Emotes 
	{
		Happy, Sad, Taunt, Angry
	}

	public string sentence = string.Empty;
	public Emotes emot;
	public Sprite emoteSprite;

	/// <summary>
	/// Search for translation and translate sentence
	/// if empty, return raw sentence as is
	/// if (x) ##SomethingHere## return translation
	/// else return something here
	/// </summary>
	/// <returns>Translated sentence</returns>
	public string GetTranslatedSentence()
	{
		// Sentences without ## skip both translation and variable conversion.
		if(!sentence.Contains("##"))
		{
			return sentence;
		}
		else
		{
			var resultSentence = sentence;

			// This assumes the form ##key##, for example ##Ctx:Key## becomes Ctx:Key. A sentence
			// shorter than four characters makes the second Remove throw.
			resultSentence = resultSentence.Remove(0, 2);
			resultSentence = resultSentence.Remove(resultSentence.Length - 2);

			var elements = resultSentence.Split(':');

			if(elements.Length == 0)
			{
				return resultSentence;
			}
			else if(elements.Length == 1)
			{
				// Seek translation with same Context key
				resultSentence = TranslationManager.GetTranslationStatic(elements[0], string.Empty);
			}
			else
			{
				// Seek translation with Context key 'elements' from 'elements[0]'
				resultSentence = TranslationManager.GetTranslationStatic(elements[1], elements[0]);
			}
				
			// Only translated text goes through VarStringInterpretor.
			return VarStringInterpretor.Convert(resultSentence);
		}

	}

}
