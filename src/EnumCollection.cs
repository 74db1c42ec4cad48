public class EnumCollection
{
	/// <summary>
	/// The items the settings dialog can show.
	/// </summary>
	public enum SettingsType
	{
		Sound,
		Invite
	}
}
