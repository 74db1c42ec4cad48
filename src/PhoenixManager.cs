using Phoenix.Machine;
using UnityEngine;
using Zenject;

/// <summary>
/// Runs the emulator machine: one frame each Update, copied into ScreenTexture through the video
/// output handler, unless paused. Sets up the rewind button with the ads manager.
/// </summary>
public class PhoenixManager : MonoBehaviour
{
	public DialogRewind dialogRewind;

	[Inject]
	private AdsManager _adManager;

	private VideoOutputHandler videoOutput;

	public GenesisMachine Machine { get; private set; }

	public Texture2D ScreenTexture { get; private set; }

	void Awake()
	{
		videoOutput = new VideoOutputHandler();
		Machine = new GenesisMachine(videoOutput, new MachineLogger());
		// Sized like the handler's power-of-two buffer, 4 bytes a pixel, e.g. 512x256 for 320x224.
		ScreenTexture = new Texture2D(Mathf.NextPowerOfTwo(videoOutput.WIDTH), Mathf.NextPowerOfTwo(videoOutput.HEIGHT), TextureFormat.RGBA32, false);
	}

	void Start()
	{
		if (dialogRewind != null)
		{
			dialogRewind.Setup(_adManager, this);
		}
	}

	void Update()
	{
		if (Machine.RunFrame())
		{
			videoOutput.UpdateTexture(ScreenTexture);
		}
	}

	public void PauseGame()
	{
		Machine.Pause();
	}

	public void ResumeGame()
	{
		Machine.Resume();
	}
}
