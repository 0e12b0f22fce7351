// Stand-in for the Mono.Android API: only the types and members that the app calls, written from those calls;
// what a device would draw or send is put on the stand-in device's screen (Device.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label, Icon, Theme;
		public bool MainLauncher;
		public ConfigChanges ConfigurationChanges;
	}

	public class Activity : Context
	{
		internal View Content;

		public IWindowManager WindowManager => Device;

		internal void Create () => OnCreate(null);
		protected virtual void OnCreate (Bundle bundle) {}
		public void SetContentView (int layout) => Content = Device.Inflate(this, layout);
		public T FindViewById<T> (int id) where T : View => (T)Device.Views().FirstOrDefault(v => v.Id == id);
		public virtual bool OnCreateOptionsMenu (IMenu menu) => false;
		public virtual bool OnOptionsItemSelected (IMenuItem item) => false;
		public virtual void OnConfigurationChanged (Configuration newConfig) {}
		public virtual bool OnKeyDown (Keycode keyCode, KeyEvent e) => false;
		/// <summary>
		/// Every action is queued for the device's loop, even when called on the UI thread, so it
		/// runs only at the next Device.Next. Android's RunOnUiThread runs it at once in that case.
		/// </summary>
		public void RunOnUiThread (Action action) => Device.Ui.Add(action);
	}

	public class AlertDialog
	{
		Context context;
		public string Title, Message;
		public bool Cancelable = true;
		readonly SortedDictionary<int, (string Text, EventHandler Click)> buttons = new();

		public class Builder
		{
			readonly Context context;
			public Builder (Context context) => this.context = context;
			public AlertDialog Create () => new AlertDialog { context = context };
		}

		public void SetCancelable (bool cancelable) => Cancelable = cancelable;
		public void SetTitle (string title) => Title = title;
		public void SetMessage (string message) => Message = message;
		public void SetButton (string text, EventHandler click) => buttons[1] = (text, click);
		public void SetButton2 (string text, EventHandler click) => buttons[2] = (text, click);

		public void Show () {
			context.Device.Dialog = this;
			context.Device.Events.AppendLine($"dialog \"{Title}\": \"{Message}\" [{string.Join("] [", buttons.Values.Select(b => b.Text))}]{(Cancelable ? "" : " not cancelable")}");
		}

		public void Press (string text) {
			context.Device.Dialog = null;
			buttons.Values.First(b => b.Text == text).Click(this, EventArgs.Empty);
		}
	}
}

namespace Android.Content
{
	public class Context
	{
		internal readonly Device Device = Device.Current;

		public Resources Resources => new Resources(Device);

		public void StartActivity (Intent intent) {
			var target = intent.Action == Intent.ActionChooser ? (Intent)intent.Extras[Intent.ExtraIntent] : intent;
			if (!Device.Apps.Contains(target.Action))
				throw new ActivityNotFoundException();
			Device.Events.AppendLine("started " + intent);
		}
	}

	public class ActivityNotFoundException : Exception {}

	public class Intent
	{
		public const string ActionView = "android.intent.action.VIEW", ActionSend = "android.intent.action.SEND", ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraEmail = "android.intent.extra.EMAIL", ExtraSubject = "android.intent.extra.SUBJECT", ExtraText = "android.intent.extra.TEXT";
		public const string ExtraIntent = "android.intent.extra.INTENT", ExtraTitle = "android.intent.extra.TITLE";
		public string Action, Type;
		public Android.Net.Uri Data;
		public readonly Dictionary<string, object> Extras = new();

		public Intent () {}
		public Intent (string action, Android.Net.Uri data = null) {
			Action = action;
			Data = data;
		}

		public void SetAction (string action) => Action = action;
		public void SetType (string type) => Type = type;
		public void PutExtra (string name, object value) => Extras[name] = value;

		public static Intent CreateChooser (Intent target, string title) {
			var chooser = new Intent(ActionChooser);
			chooser.PutExtra(ExtraIntent, target);
			chooser.PutExtra(ExtraTitle, title);
			return chooser;
		}

		public override string ToString () => $"{Action}{(Data != null ? " data=" + Data : "")}{(Type != null ? " type=" + Type : "")}"
			+ string.Concat(Extras.Select(e => $" {e.Key}={(e.Value is string[] a ? string.Join(",", a) : e.Value is Intent i ? "(" + i + ")" : e.Value)}"));
	}
}

namespace Android.Content.PM
{
	[Flags]
	public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80 }
}

namespace Android.Content.Res
{
	public enum Orientation { Undefined, Portrait, Landscape }

	public class Configuration
	{
		public Orientation Orientation;
	}

	public class Resources
	{
		readonly Device device;
		internal Resources (Device device) => this.device = device;

		public string GetString (int id) {
			var name = device.Name("String", id);
			return Directory.GetFiles(System.IO.Path.Combine(device.Dir, "Resources", "values"), "*.xml")
				.SelectMany(f => XElement.Load(f).Elements("string")).FirstOrDefault(s => (string)s.Attribute("name") == name)?.Value
				?? throw new NotFoundException("string " + name);
		}

		public class NotFoundException : Exception
		{
			public NotFoundException (string name) : base(name) {}
		}
	}
}

namespace Android.OS
{
	public class Bundle {}

	public class NetworkOnMainThreadException : Exception {}
}

namespace Android.Net
{
	public class Uri
	{
		string uri;
		public static Uri Parse (string uri) => new Uri { uri = uri };
		public override string ToString () => uri;
	}
}

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum Keycode { Back = 4, Menu = 82 }
	public enum MotionEventActions { Down, Up, Move }

	public class KeyEvent {}

	public class MotionEvent
	{
		public MotionEventActions Action;
	}

	public class View
	{
		public int Id;
		public ViewStates Visibility;
		public ViewGroup.LayoutParams LayoutParameters;
		public bool HorizontalScrollBarEnabled = true, VerticalScrollBarEnabled = true;
		public event EventHandler Click;

		/// <summary>
		/// The context is dropped here, while Android's View keeps it as its Context.
		/// </summary>
		public View (Context context) {}

		public virtual bool OnTouchEvent (MotionEvent e) => false;
		internal void PerformClick () => Click?.Invoke(this, EventArgs.Empty);
		internal virtual string Shows => LayoutParameters?.Height >= 0 ? " height=" + LayoutParameters.Height : "";
	}

	public class ViewGroup : View
	{
		internal readonly List<View> Children = new();

		public ViewGroup (Context context) : base(context) {}

		public void AddView (View child) {
			child.LayoutParameters ??= new LayoutParams { Width = LayoutParams.WrapContent, Height = LayoutParams.WrapContent };
			Children.Add(child);
		}

		public class LayoutParams
		{
			public const int FillParent = -1, WrapContent = -2;
			public int Width, Height;
		}
	}

	public interface IMenu
	{
		IMenuItem Add (int groupId, int itemId, int order, int titleRes);
	}

	public interface IMenuItem
	{
		int ItemId { get; }
		IMenuItem SetIcon (int iconRes);
		IMenuItem SetEnabled (bool enabled);
	}

	class Menu : IMenu
	{
		readonly Context context;
		internal readonly List<Item> Items = new();
		internal Menu (Context context) => this.context = context;

		/// <summary>
		/// groupId and order are ignored, so items stay in the order they were added. Android sorts
		/// menu items by their order value.
		/// </summary>
		public IMenuItem Add (int groupId, int itemId, int order, int titleRes) {
			var item = new Item { menu = this, ItemId = itemId, Title = context.Resources.GetString(titleRes) };
			Items.Add(item);
			return item;
		}

		internal class Item : IMenuItem
		{
			internal Menu menu;
			internal string Title, Icon;
			internal bool Enabled = true;
			public int ItemId { get; set; }

			public IMenuItem SetIcon (int iconRes) {
				Icon = menu.context.Device.File("drawable", menu.context.Device.Name("Drawable", iconRes) + ".png");
				return this;
			}

			public IMenuItem SetEnabled (bool enabled) {
				Enabled = enabled;
				return this;
			}
		}
	}

	public interface IWindowManager
	{
		Display DefaultDisplay { get; }
	}

	public class Display
	{
		public int Width;
	}
}

namespace Android.Widget
{
	public enum ToastLength { Short, Long }

	public class LinearLayout : ViewGroup
	{
		public LinearLayout (Context context) : base(context) {}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout (Context context) : base(context) {}
	}

	public class ProgressBar : View
	{
		public ProgressBar (Context context) : base(context) {}
	}

	public class ImageView : View
	{
		Drawable drawable;

		public ImageView (Context context) : base(context) {}

		public void SetImageDrawable (Drawable drawable) => this.drawable = drawable;
		/// <summary>
		/// This stub has an empty body, so the setting has no effect. On Android it lets the view
		/// resize to the drawable's aspect ratio.
		/// </summary>
		public void SetAdjustViewBounds (bool adjustViewBounds) {}
		internal override string Shows => base.Shows + ((drawable as BitmapDrawable)?.Bitmap is Bitmap b ? $" image={b.Bytes.Length} bytes" : "");
	}

	public class Toast
	{
		Context context;
		string text;

		/// <summary>
		/// The duration is ignored, and Show only writes the text to the device's event log.
		/// </summary>
		public static Toast MakeText (Context context, string text, ToastLength duration) => new Toast { context = context, text = text };
		public void Show () => context.Device.Events.AppendLine("toast \"" + text + "\"");
	}
}

namespace Android.Webkit
{
	public enum ClientError { Unknown = -1 }

	public class WebSettings
	{
		public bool JavaScriptEnabled, BuiltInZoomControls;
		public string UserAgentString;
	}

	public class WebView : View
	{
		internal WebViewClient Client;
		public WebSettings Settings { get; } = new WebSettings();
		public string Url { get; private set; }

		public WebView (Context context) : base(context) {}

		public void SetWebViewClient (WebViewClient client) => Client = client;

		// no page is fetched or drawn: the client hears that it started and finished
		public void LoadUrl (string url) {
			Url = url;
			Client?.OnPageStarted(this, url, null);
			Client?.OnPageFinished(this, url);
		}

		internal override string Shows => base.Shows + $" url={Url} ua=\"{Settings.UserAgentString}\""
			+ (Settings.JavaScriptEnabled ? " javascript" : "") + (Settings.BuiltInZoomControls ? " zoom" : "");
	}

	public class WebViewClient
	{
		public virtual bool ShouldOverrideUrlLoading (WebView view, string url) => false;
		public virtual void OnPageStarted (WebView view, string url, Bitmap favicon) {}
		public virtual void OnPageFinished (WebView view, string url) {}
		public virtual void OnReceivedError (WebView view, ClientError errorCode, string description, string failingUrl) {}
	}

	public class CookieSyncManager
	{
		Context context;
		public static CookieSyncManager Instance { get; private set; }

		public static CookieSyncManager CreateInstance (Context context) => Instance = new CookieSyncManager { context = context };
		/// <summary>
		/// This stub has an empty body. Only Sync leaves a trace, a "cookies synced" event.
		/// </summary>
		public void StartSync () {}
		public void Sync () => context.Device.Events.AppendLine("cookies synced");
	}
}

namespace Android.Graphics
{
	public class Bitmap
	{
		internal byte[] Bytes;
	}

	public static class BitmapFactory
	{
		/// <summary>
		/// The stream's bytes are kept as they are, with no decoding. Any data gives a Bitmap,
		/// where Android's DecodeStream returns null for data it cannot decode.
		/// </summary>
		public static Bitmap DecodeStream (Stream stream) {
			var bytes = new MemoryStream();
			stream.CopyTo(bytes);
			return new Bitmap { Bytes = bytes.ToArray() };
		}
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable {}

	public class BitmapDrawable : Drawable
	{
		public readonly Bitmap Bitmap;
		public BitmapDrawable (Bitmap bitmap) => Bitmap = bitmap;
	}
}

namespace Android.Runtime
{
	// hands out handles for classes and methods and puts each call on the screen
	public static class JNIEnv
	{
		static readonly List<string> names = new() { null };

		static IntPtr Handle (string name) {
			lock (names) {
				names.Add(name);
				return names.Count - 1;
			}
		}

		public static IntPtr FindClass (string name) => Handle(name);
		public static IntPtr GetStaticMethodID (IntPtr jclass, string name, string signature) => Handle(names[(int)jclass] + " " + name + " " + signature);

		public static void CallStaticVoidMethod (IntPtr jclass, IntPtr jmethod, params JValue[] args) =>
			Device.Current.Events.AppendLine($"jni {names[(int)jmethod]} ({string.Join(", ", args.Select(a => a.Value is View v ? Device.Current.Describe(v) : a.Value))})");
	}

	public struct JValue
	{
		internal object Value;
		public JValue (object value) => Value = value;
	}
}

namespace Android.Text
{
	// the app imports this namespace and calls nothing in it
	public static class TextUtils {}
}

namespace Java.IO
{
	public class IOException : Exception
	{
		public IOException (string message, Exception cause) : base(message, cause) {}
	}
}

namespace Java.Net
{
	public class URL
	{
		readonly string url;
		public URL (string url) => this.url = url;

		// a real HTTP GET; as on Android, not on the UI thread
		public Stream OpenStream () {
			if (System.Threading.Thread.CurrentThread == Android.Device.Current.UiThread)
				throw new Android.OS.NetworkOnMainThreadException();
			try {
				return new MemoryStream(new System.Net.Http.HttpClient().GetByteArrayAsync(url).Result);
			} catch (AggregateException e) {
				throw new Java.IO.IOException(url, e.InnerException);
			}
		}
	}
}
