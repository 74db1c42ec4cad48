using UnityEngine;

namespace MyClasses
{
	public static class MyUtilities
	{
		/// <summary>
		/// The first descendant of parent named name, depth first, inactive ones included; null if none.
		/// </summary>
		public static GameObject FindChildObject(GameObject parent, string name)
		{
			foreach (Transform child in parent.transform)
			{
				if (child.name == name)
				{
					return child.gameObject;
				}
				GameObject found = FindChildObject(child.gameObject, name);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
	}
}
