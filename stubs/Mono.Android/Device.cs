// Stand-in for the Android device: loads the app, starts its launcher activity, reads the user's
// actions from standard input and prints the screen after each; tests start the app through Launch.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Webkit;

namespace Android
{
	public class Device : IWindowManager
	{
		public static Device Current;
		/// <summary>
		/// Only these two actions count as having an app. Starting any other action, or removing
		/// one of these, makes StartActivity throw ActivityNotFoundException.
		/// </summary>
		public readonly HashSet<string> Apps = new() { Intent.ActionView, Intent.ActionSend };
		public readonly StringBuilder Events = new();
		public Activity Activity;
		public AlertDialog Dialog;
		public bool Stopped;
		internal readonly BlockingCollection<Action> Ui = new();
		internal string Dir;
		internal Thread UiThread;
		Type r;
		Menu menu;
		Orientation orientation = Orientation.Portrait;

		/// <summary>
		/// The width is fixed at 480 in portrait and 800 in landscape, not taken from a real
		/// screen.
		/// </summary>
		public Display DefaultDisplay => new Display { Width = orientation == Orientation.Landscape ? 800 : 480 };

		static void Main (string[] args) {
			var d = Launch(args[0]);
			Console.Write(d.Screen());
			new Thread(() => {
				for (string read; (read = Console.ReadLine()) != null;) {
					var line = read;
					d.Ui.Add(() => d.Run(line));
				}
				d.Ui.Add(() => d.Stopped = true);
			}) { IsBackground = true }.Start();
			while (!d.Stopped)
				Console.Write(d.Next(Timeout.Infinite));
		}

		public static Device Launch (string app) {
			var asm = Assembly.LoadFrom(app);
			var d = Current = new Device { Dir = Path.GetDirectoryName(Path.GetFullPath(app)), UiThread = Thread.CurrentThread, r = asm.GetTypes().First(t => t.Name == "Resource") };
			d.Activity = (Activity)Activator.CreateInstance(asm.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
			d.Activity.Create();
			return d;
		}

		// runs the next action that the app posted with RunOnUiThread (or a line of input), then shows the screen
		public string Next (int timeout = 10000) {
			if (!Ui.TryTake(out var action, timeout))
				throw new TimeoutException("nothing was posted");
			action();
			return Screen();
		}

		public string Do (string command) {
			Run(command);
			return Screen();
		}

		void Run (string command) {
			var w = command.Split(' ', 3);
			switch (w[0]) {
				case "menu":
					foreach (var item in OpenMenu().Items)
						Events.AppendLine($"menu item {item.ItemId} \"{item.Title}\" {(item.Enabled ? "enabled" : "disabled")}");
					break;
				case "select":
					var selected = OpenMenu().Items.First(i => i.ItemId == int.Parse(w[1]));
					if (selected.Enabled)
						Activity.OnOptionsItemSelected(selected);
					break;
				case "click":
					Views()[int.Parse(w[1])].PerformClick();
					break;
				case "link":
					var web = (WebView)Views()[int.Parse(w[1])];
					if (web.Client?.ShouldOverrideUrlLoading(web, w[2]) != true)
						web.LoadUrl(w[2]);
					break;
				case "back":
					if (!Activity.OnKeyDown(Keycode.Back, new KeyEvent()))
						Stop();
					break;
				case "landscape":
				case "portrait":
					orientation = Enum.Parse<Orientation>(w[0], true);
					// Only OnConfigurationChanged is called, and the activity is kept. Android
					// destroys and recreates the activity on rotation unless its ActivityAttribute
					// lists ConfigChanges.Orientation.
					Activity.OnConfigurationChanged(new Configuration { Orientation = orientation });
					break;
				case "button":
					Dialog.Press(w[1]);
					break;
				case "quit":
					Stop();
					break;
				default:
					Events.AppendLine("unknown command: " + command);
					break;
			}
		}

		void Stop () {
			Stopped = true;
			Events.AppendLine("the activity finished; the device stops");
		}

		Menu OpenMenu () {
			if (menu == null)
				Activity.OnCreateOptionsMenu(menu = new Menu(Activity));
			return menu;
		}

		public List<View> Views () {
			var all = new List<View>();
			void Add (View v) {
				all.Add(v);
				foreach (var child in (v as ViewGroup)?.Children ?? new())
					Add(child);
			}
			Add(Activity.Content);
			return all;
		}

		public string Screen () {
			var s = new StringBuilder("--- screen ---\n");
			var views = Views();
			for (int n = 0; n < views.Count; n++)
				s.AppendLine($"{n} {Describe(views[n])} {views[n].Visibility.ToString().ToLower()}{views[n].Shows}");
			s.Append(Events);
			Events.Clear();
			return s.ToString();
		}

		internal string Describe (View v) => v.GetType().Name + (v.Id != 0 ? " " + Name("Id", v.Id) : "");

		internal string Name (string kind, int id) =>
			r.GetNestedType(kind).GetFields().FirstOrDefault(f => (int)f.GetValue(null) == id)?.Name ?? throw new Resources.NotFoundException($"{kind} #0x{id:x}");

		internal string File (string folder, string name) {
			var path = Path.Combine(Dir, "Resources", folder, name);
			return System.IO.File.Exists(path) ? path : throw new Resources.NotFoundException(path);
		}

		internal View Inflate (Context context, int layout) => Inflate(context, XElement.Load(File("layout", Name("Layout", layout) + ".axml")));

		View Inflate (Context context, XElement e) {
			XNamespace a = "http://schemas.android.com/apk/res/android";
			var type = typeof(View).Assembly.GetTypes().FirstOrDefault(t => t.Name == e.Name.LocalName && typeof(View).IsAssignableFrom(t)) ?? typeof(View);
			var view = (View)Activator.CreateInstance(type, context);
			var id = (string)e.Attribute(a + "id");
			if (id != null)
				view.Id = (int)r.GetNestedType("Id").GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
			view.Visibility = Enum.Parse<ViewStates>((string)e.Attribute(a + "visibility") ?? "visible", true);
			foreach (var child in e.Elements())
				((ViewGroup)view).AddView(Inflate(context, child));
			return view;
		}
	}
}
