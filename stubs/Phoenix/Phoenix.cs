// Stand-in for the Phoenix emulator core (a device; plain stand-in): the logger and video
// interfaces the game implements, and a machine that drives the video handler with blank frames
// (no emulation) and holds the 64 KiB of emulated RAM the high score is read from.
using System;
using UnityEngine;
using Phoenix.Machine.Video;
using Phoenix.Output;

namespace Phoenix.Output
{
	public enum LOG_LEVEL { DEBUG, INFO, WARNING, ERROR }

	public interface IMachineLogger
	{
		void Log(Exception e);
		void Log(LOG_LEVEL level, string msg);
	}
}

namespace Phoenix.Machine.Video
{
	public interface IVideoOutputHandler
	{
		int WIDTH { get; }
		int HEIGHT { get; }
		int[] DATA { get; }
		byte[] BUFFER { get; }
		void Link(int[] buffer, int width, int height);
		void Reset();
		void Resize(int width, int height);
		void SetBuffer(int[] ibuffer, bool filtered);
	}
}

namespace Phoenix.Machine
{
	/// <summary>
	/// A Genesis-sized machine: a 320x224 frame buffer linked to the video handler, filled each
	/// frame with the frame number (opaque), and the work RAM, which a save state copies.
	/// </summary>
	public class GenesisMachine
	{
		public const int WIDTH = 320;
		public const int HEIGHT = 224;
		public readonly byte[] RAM = new byte[0x10000];
		public int FrameCount { get; private set; }
		public bool Paused { get; private set; }

		private readonly int[] frame = new int[WIDTH * HEIGHT];
		private readonly IMachineLogger logger;

		public GenesisMachine(IVideoOutputHandler video, IMachineLogger logger)
		{
			this.logger = logger;
			video.Link(frame, WIDTH, HEIGHT);
			logger.Log(LOG_LEVEL.INFO, "video linked " + WIDTH + "x" + HEIGHT);
			Host.Report("[Phoenix] machine started " + WIDTH + "x" + HEIGHT);
		}

		/// <summary>Draws one frame unless paused; returns whether it drew.</summary>
		public bool RunFrame()
		{
			if (Paused)
			{
				return false;
			}
			FrameCount++;
			Array.Fill(frame, unchecked((int)0xFF000000) | (FrameCount & 0xFFFFFF));
			return true;
		}

		public void Pause()
		{
			if (Paused)
			{
				return;
			}
			Paused = true;
			Host.Report("[Phoenix] paused at frame " + FrameCount);
		}

		public void Resume()
		{
			if (!Paused)
			{
				return;
			}
			Paused = false;
			Host.Report("[Phoenix] resumed at frame " + FrameCount);
		}

		public byte[] SaveState()
		{
			Host.Report("[Phoenix] state saved (" + RAM.Length + " bytes)");
			return (byte[])RAM.Clone();
		}

		/// <summary>Restores RAM from a SaveState copy; refuses (false) anything else.</summary>
		public bool LoadState(byte[] state)
		{
			if (state == null || state.Length != RAM.Length)
			{
				logger.Log(LOG_LEVEL.ERROR, "bad save state");
				Host.Report("[Phoenix] state refused: not a " + RAM.Length + "-byte save");
				return false;
			}
			Buffer.BlockCopy(state, 0, RAM, 0, RAM.Length);
			Host.Report("[Phoenix] state loaded (" + RAM.Length + " bytes)");
			return true;
		}
	}
}
