using UnityEngine;
using UnityEngine.UI;

namespace MyClasses
{
	/// <summary>
	/// A button with a label: gray look through the grayscale material, tappable or not.
	/// </summary>
	public class MyUGUIButton : MonoBehaviour
	{
		public Button button;

		public Text text;

		public Image image;

		public void SetText(string value)
		{
			text.text = value;
		}

		public void SetGray(bool gray)
		{
			image.material = gray ? MyAssetManager.Get2DGrayScale() : null;
		}

		public void SetEnable(bool enable)
		{
			button.interactable = enable;
		}
	}
}
