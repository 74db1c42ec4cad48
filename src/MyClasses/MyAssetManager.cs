using UnityEngine;

namespace MyClasses
{
	public static class MyAssetManager
	{
		private static Material grayScale;

		/// <summary>
		/// The grayscale UI material for disabled buttons, made once.
		/// </summary>
		public static Material Get2DGrayScale()
		{
			if (grayScale == null)
			{
				grayScale = new Material("2DGrayScale");
			}
			return grayScale;
		}
	}
}
