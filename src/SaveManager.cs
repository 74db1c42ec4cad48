using UnityEngine;

/// <summary>
/// Bound on GameCore; nothing calls a member of it.
/// </summary>
public class SaveManager : MonoBehaviour
{
}
