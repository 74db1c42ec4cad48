/// <summary>
/// Knows the game scene now running; dialogs open on its dialog stack.
/// </summary>
public interface ISceneController
{
	BaseGameScene CurrentGameScene { get; set; }
}
