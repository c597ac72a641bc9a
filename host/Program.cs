using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: builds scene "startup", then runs frames. Each line on standard input names keys
	/// (KeyCode names) pressed together for one frame; "hold N keys" holds them down for N frames;
	/// "wait N" runs N frames; "look" prints the screen. "mouse X Y" among the keys moves the mouse to
	/// that screen point (pixels from the bottom left), gliding over a hold's frames. At the end of
	/// input the pending frames run and the program quits.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The start paces frames at 0.02 s of real time, as a running game does, so the terrain's
		/// worker threads get the time they would have; tests run frames unpaced.
		/// </summary>
		static bool realTime;
		static readonly Stopwatch clock = Stopwatch.StartNew();

		public static int Main(string[] args)
		{
			Scenes.Install();
			realTime = true;
			Engine.LoadScene("startup");
			Run(Console.In, Console.Out);
			// quitting destroys every object, which stops the terrain's worker threads
			Engine.Reset();
			return 0;
		}

		/// <summary>
		/// Runs the typed commands, then quits as Application.Quit does.
		/// </summary>
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while (!Engine.quitRequested && (line = input.ReadLine()) != null)
			{
				Command(line.Trim(), output);
			}
			if (!Engine.quitRequested)
			{
				RunFrames(2);
			}
			PlayerPrefs.Save();
		}

		public static void Command(string line, TextWriter output)
		{
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return;
			}
			string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			int m = Array.IndexOf(words, "mouse");
			Vector3 from = Input.mousePosition, to = from;
			if (m >= 0 && m + 2 < words.Length)
			{
				to = new Vector3(float.Parse(words[m + 1]), float.Parse(words[m + 2]), 0f);
			}
			if (words[0] == "wait")
			{
				RunFrames(words.Length > 1 ? int.Parse(words[1]) : 1);
			}
			else if (words[0] == "look")
			{
				Look.Print(output);
			}
			else if (words[0] == "hold" && words.Length > 2)
			{
				int count = int.Parse(words[1]);
				for (int i = 1; i <= count && !Engine.quitRequested; i++)
				{
					Input.mousePosition = Vector3.Lerp(from, to, (float)i / count);
					Press(words, 2, output);
					Frame();
				}
				RunFrames(1);
			}
			else
			{
				Input.mousePosition = to;
				Press(words, 0, output);
				// the frame the keys are down, then the frame they are released in
				RunFrames(2);
			}
		}

		static void Press(string[] words, int first, TextWriter output)
		{
			for (int i = first; i < words.Length; i++)
			{
				KeyCode key;
				if (words[i] == "mouse")
				{
					i += 2;
				}
				else if (Enum.TryParse(words[i], true, out key))
				{
					Input.PressKey(key);
				}
				else
				{
					output.WriteLine("unknown key: " + words[i]);
				}
			}
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !Engine.quitRequested; i++)
			{
				Frame();
			}
		}

		static void Frame()
		{
			Engine.Frame();
			if (realTime)
			{
				long late = clock.ElapsedMilliseconds;
				if (late < 20)
				{
					System.Threading.Thread.Sleep((int)(20 - late));
				}
				clock.Restart();
			}
		}
	}
}
