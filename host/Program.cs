using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: registers the scenes, builds the splash and runs frames of 1/60 s. With a number of
	/// seconds it runs that many frames as fast as it can; without, it runs at real time until stopped
	/// with Ctrl+C. Either way the run ends as a player leaving the app: paused, then the prefs saved.
	/// </summary>
	static class Program
	{
		const float FRAME = 1f / 60f;
		static volatile bool sStopped;

		static void Main(string[] args)
		{
			Scenes.Register();
			Scenes.BuildSplash();
			if (args.Length > 0)
			{
				int frames = (int)Math.Round(double.Parse(args[0], CultureInfo.InvariantCulture) * 60);
				for (int i = 0; i < frames; i++)
					Engine.Step(FRAME);
			}
			else
			{
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; sStopped = true; };
				Stopwatch clock = Stopwatch.StartNew();
				for (long frame = 1; !sStopped; frame++)
				{
					Engine.Step(FRAME);
					int wait = (int)(frame * 1000 / 60 - clock.ElapsedMilliseconds);
					if (wait > 0)
						Thread.Sleep(wait);
				}
			}
			Engine.Pause(true);
			PlayerPrefs.Save();
		}
	}
}
