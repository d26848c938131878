using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Matryoshka
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		const string SettingsFile = "Matryoshka.ini";

		protected override void OnStartup(StartupEventArgs e)
		{
			var location = GetExecutingLocation();

			//SettingsFileÇ∆TargetFileÇÃóLñøÇí≤Ç◊ÇÈÅB
			string SettingsPath = Path.Combine(location, SettingsFile);
			if (!File.Exists(SettingsPath))
			{
				MessageBox.Show("Settings file(.ini) not found.");
				Current.Shutdown();
				return;
			}

			//SettingsFileÇì«Ç›çûÇÒÇ≈ParamsÇçÏÇ¡ÇƒÅAÉvÉçÉZÉXÇégópÅB
			Dictionary<string, string> Params = new Dictionary<string, string>();
			foreach (var param in File.ReadAllLines(SettingsPath))
			{
				// Split into at most two parts, so a value may itself contain '='; lines without
				// '=' are skipped.
				var item = param.Split(new string[] { "=" }, 2, StringSplitOptions.None);
				if (item.Length < 2)
					continue;
				// Keys and values are trimmed and keys lowercased, so "Target = x" and "target=x"
				// both match; a repeated key takes the last value.
				Params[item[0].Trim().ToLower()] = item[1].Trim();
			}

			//TargetFileÇì«Ç›çûÇÒÇ≈ÉtÉãÉpÉXÇçÏÇ¡ÇƒÅAóLñøÇí≤Ç◊ÇÈÅB
			string Target = Params.ContainsKey("target") ? Params["target"] : "";
			// With no target key, Target is empty and the path is the launcher's folder, which
			// File.Exists rejects.
			string TargetPath = Path.Combine(location, Target);
			if (!File.Exists(TargetPath))
			{
				MessageBox.Show("Target file not found.");
				Current.Shutdown();
				return;
			}

			// Each argument is quoted by the Windows command-line rules, so it reaches the target whole.
			string Arguments = string.Join(" ", e.Args.Select(arg => "\"" + Regex.Replace(Regex.Replace(arg, @"(\\*)""", @"$1$1\"""), @"(\\+)\z", @"$1$1") + "\""));

			//ÉvÉçÉZÉXééçsã£ã´Çê›íËÇµÇƒÅATargetFileÇã≠êßéùçsÅB
			ProcessStartInfo startInfo = new ProcessStartInfo()
			{
				Verb = "open",
				FileName = TargetPath,
				Arguments = Arguments,
				WorkingDirectory = Path.GetDirectoryName(TargetPath),
				ErrorDialog = true,
				UseShellExecute = true
			};
			try
			{
				// A failed start is shown in the shell's error dialog, then the launcher exits.
				Process.Start(startInfo);
			}
			catch (Exception Not_Found_Target_or_Can_Not_Access)
			{
			}

			Current.Shutdown();
		}

		public static string GetExecutingLocation()
		{
			try
			{
				return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			}
			catch (Exception Can_Not_Access)
			{
				throw;
			}
		}
	}
}
