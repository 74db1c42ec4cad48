/*
 * Implements IMachineLogger, but every method is empty, so nothing is logged.
 */
using System;
using Phoenix.Output;

public class MachineLogger : IMachineLogger
{
	public MachineLogger ()
	{
	}

	public void Log (Exception e)
	{
	}

	public void Log (LOG_LEVEL level, string msg)
	{			
	}

}
