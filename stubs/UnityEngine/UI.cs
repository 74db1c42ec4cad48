// Stand-in for the Unity engine's UI module (UnityEngine.UI; host program; plain stand-in).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = string.Empty;
	}

	public class Button : MonoBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Image : MonoBehaviour
	{
		public Material material { get; set; }
	}

	public class Toggle : MonoBehaviour
	{
	}

	public class InputField : MonoBehaviour
	{
		/// <summary>
		/// Raised with the new text whenever it changes; Instantiate points listeners on the prefab at the clone.
		/// </summary>
		public class OnChangeEvent
		{
			internal readonly List<Action<string>> listeners = new List<Action<string>>();

			public void AddListener(Action<string> call) => listeners.Add(call);

			public void Invoke(string value)
			{
				foreach (Action<string> listener in listeners.ToArray())
				{
					listener(value);
				}
			}
		}

		private string currentText = string.Empty;

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

		public string text
		{
			get { return currentText; }
			set
			{
				string next = value ?? string.Empty;
				if (next != currentText)
				{
					currentText = next;
					onValueChanged.Invoke(next);
				}
			}
		}
	}
}
