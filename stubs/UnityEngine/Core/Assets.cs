// Stand-in for UnityEngine's asset types: blank art (Sprite, Texture, Texture2D, AudioClip, Material, Font, AnimationClip) and TextAsset.
using System;
using System.Text;

namespace UnityEngine
{
	public class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
	}

	public class Material : Object
	{
	}

	public class Font : Object
	{
	}

	public class AnimationClip : Object
	{
	}

	public class TextAsset : Object
	{
		internal byte[] m_Bytes = new byte[0];

		public TextAsset() : this("")
		{
		}

		public TextAsset(string text)
		{
			m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			m_Bytes = bytes;
		}

		public string text
		{
			get
			{
				// A UTF-8 byte order mark is not part of the text.
				int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
			}
		}

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

		public override string ToString()
		{
			return text;
		}
	}
}
