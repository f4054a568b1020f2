/*
 * Shows a dialogue line one character at a time, with speaker portraits and a name label. Talk has
 * the label format the text, then maps each visible character to its index in the formatted
 * string. ProcessCoroutine reveals longer prefixes of that string over real time, and Finish and
 * Finished jump to or test the end. Set tints the chosen portrait white and the others grey. A
 * change of speaker name tweens the window in from 10 units below its first recorded local
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace TORVAVIA
{
	public class TalkWindow : MonoBehaviour
	{
		[SerializeField]
		private TalkImage[] images;

		[SerializeField]
		private JapaneseHyphenation messageLabel;

		[SerializeField]
		private Text characterNameLabel;

		private string formattedText;
		/// <summary>
		/// Each entry is the index in formattedText of one visible character, in reading order;
		/// progress counts how many of them are on screen.
		/// </summary>
		private List<int> indicesMap = new List<int>();
		private int progress;

		private string currentCharacterName;

		private Vibrate vibrate;

		/// <summary>
		/// Cached on first read, so a pop-up started while another is still moving aims at the
		/// resting position rather than a displaced one.
		/// </summary>
		private Vector3? initialLocalPosition;

		public Vibrate Vibrate
		{
			get
			{
				return vibrate ?? (vibrate = messageLabel.GetComponent<Vibrate>());
			}
		}

		private Vector3 InitialLocalPosition
		{
			get
			{
				if (!initialLocalPosition.HasValue) initialLocalPosition = transform.localPosition;
				return initialLocalPosition.Value;
			}
		}

		public void Set(int index, Talker talker)
		{
			SetCharacterName(talker == null ? null : Localization.Get(talker.CharacterName));

			// A talker speaks when "faces Left" matches "is slot 0": a Left talker in slot 0, or a
			// non-Left one in slot 1. A null talker gives false.
			var isSpeaker = talker && (talker.Direction == Talker.DirectionType.Left) == (index == 0);
			if (images != null && index < images.Length && images[index])
			{
				images[index].Set(talker, isSpeaker);
				for (int i = 0; i < images.Length; i++)
				{
					if (i == index)
					{
						images[i].Set(Color.white);
					}
					else
					{
						// Every slot other than the chosen one is dimmed to 75% grey at full
						// alpha.
						images[i].Set(new Color(0.75f, 0.75f, 0.75f, 1f));
					}
				}
			}
		}

		public void HideAllFaces()
		{
			for (int i = 0; i < images.Length; i++)
			{
				// Each call also clears the name label, so only the first call can trigger a
				// pop-up.
				Set(i, null);
			}
		}

		public void HideImage(int index)
		{
			Set(index, null);
		}

		public void SetCharacterName(string name)
		{
			if (characterNameLabel)
			{
				characterNameLabel.text = name;
			}
			// The pop-up replays only on a change of name, so consecutive lines from one speaker
			// keep the window still.
			if (currentCharacterName != name)
			{
				currentCharacterName = name;
				PopUp();
			}
		}

		public void Talk(string text, float secondsPerCharacter = 0.02f)
		{
			List<int> unformatedIndexMap;
			formattedText = messageLabel.GetFormatedText(out unformatedIndexMap, text);

			indicesMap = new List<int>(formattedText.Length);
			for (int i = 0; i < formattedText.Length; i++)
			{
				// A tag from '<' to the next '>' is skipped whole. For example, "<b>Hi</b>" maps
				// only H and i, at indices 3 and 4.
				if (formattedText[i] == '<')
				{
					int index = formattedText.IndexOf('>', i);
					// If a '<' has no closing '>', it is logged and left unmapped, and the
					// characters after it are still mapped.
					if (index < 0)
					{
						Debug.LogError("failed parsing");
						continue;
					}
					i = index;
				}
				else if (formattedText[i] == '\n')
				{
					continue;
				}
				else
				{
					indicesMap.Add(i);
				}
			}

			// A zero or negative speed skips typing and shows the whole text at once.
			if (secondsPerCharacter > 0f)
			{
				progress = 0;
				messageLabel.SetText(string.Empty);
				// The previous line's typing stops, so its start time can't move this line on.
				StopAllCoroutines();
				StartCoroutine(ProcessCoroutine(secondsPerCharacter));
			}
			else
			{
				Finish();
			}
		}

		private IEnumerator ProcessCoroutine(float secondsPerCharacter)
		{
			// For English text the per-character time is halved, so typing runs twice as fast.
			if (Localization.CurrentLanguage == "eng") secondsPerCharacter /= 2f;

			float startedTime = Time.realtimeSinceStartup;
			while (progress < indicesMap.Count)
			{
				float elapsedTime = Time.realtimeSinceStartup - startedTime;
				// Real time ignores timeScale. At least one character shows on the first frame. At
				// 0.02 s per character, 0.05 s elapsed gives floor(2.5)+1 = 3, capped at the
				// count.
				progress = Mathf.Clamp(Mathf.FloorToInt(elapsedTime / secondsPerCharacter) + 1, 1, indicesMap.Count);
				messageLabel.SetText(Substring(progress));
				yield return null;
			}
		}

		private void PopUp()
		{
			Tween.Move(gameObject).Local().FromY(InitialLocalPosition.y - 10f).ToY(InitialLocalPosition.y);
			Tween.Color(gameObject).FromAlpha(0f).ToAlpha(1f);
		}

		private string Substring(int length)
		{
			// The cut runs through the chosen visible character, so any tags before it come along.
			// With "<b>Hi</b>", length 1 gives "<b>H".
			return formattedText.Substring(0, indicesMap[length - 1] + 1);
		}

		public bool Finished
		{
			get
			{
				// Also true before any Talk, and for text with no visible characters, since both
				// counts are then zero.
				return progress == indicesMap.Count;
			}
		}

		public void Finish()
		{
			progress = indicesMap.Count;
			messageLabel.SetText(formattedText);
		}
	}
}
