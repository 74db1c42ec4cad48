/// <summary>
/// Sound effects by name; AudioController plays the MasterAudio sound of the same name.
/// </summary>
public enum SFX_ID
{
	SELECT,
	OPEN,
	CLOSE
}
