/*
 * Hosts the main activity: a web view showing the site in one of three variants, mobile, touch or
 * desktop, chosen from the options menu and stored as the "version" setting. OnCreate wires the
 * web view client, starts the ad handler and loads the start page through Load_Site, which
 * rewrites the host prefix for the current variant. CustomWebViewClient keeps every navigation
 * inside the web view and builds the history list that the Back key walks, and the navigatingBack
 * flag tells it whether a page start is a back step.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Android.Content.Res;

using Android.Runtime;

namespace FacebookPC
{
	/// <summary>
	/// Orientation and keyboard changes go to OnConfigurationChanged instead of recreating the
	/// activity, so the web view keeps its page.
	/// </summary>
	[Activity (
		Label = "@string/ApplicationName",
		MainLauncher = true,
		Icon = "@drawable/icon",
		Theme = "@android:style/Theme.NoTitleBar",
		ConfigurationChanges=Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.KeyboardHidden)]
	public class Main : Activity
	{
			/// <summary>
			/// Set by OnKeyDown before a back load and cleared by OnPageStarted, which pops the
			/// history instead of pushing while it is set.
			/// </summary>
			public bool navigatingBack;
			private string version;

			private IMenuItem menuItem0;
			private IMenuItem menuItem1;
			private IMenuItem menuItem2;

			private RelativeLayout _ad;
			private WebView _browser;

			protected override void OnCreate (Bundle bundle) {
					base.OnCreate (bundle);

					SetContentView (Resource.Layout.Main);

					_ad = FindViewById<RelativeLayout>(Resource.Id._ad);
					_browser = FindViewById<WebView>(Resource.Id._browser);

					CookieSyncManager.CreateInstance(this);
					CookieSyncManager.Instance.StartSync();
					_browser.SetWebViewClient (new CustomWebViewClient(this));

					AdHandler adh = new AdHandler(this);
					adh.checkAd();

					// Falls back to "touch" when the setting can't be read.
					version = Norbevo.readSetting("version", "touch");

					_browser.Settings.JavaScriptEnabled = true;
					_browser.Settings.BuiltInZoomControls = true;

					Load_Site(new Uri("https://www.facebook.com"));
			}
			
			public override bool OnCreateOptionsMenu (IMenu menu) {
					menuItem0 = menu.Add (0, 0, 0, Resource.String.mobile).SetIcon(Resource.Drawable.ic_menu_mobile);
					menuItem1 = menu.Add (0, 1, 1, Resource.String.touch).SetIcon(Resource.Drawable.ic_menu_touch);
					menuItem2 = menu.Add (0, 2, 2, Resource.String.desktop).SetIcon(Resource.Drawable.ic_menu_desktop);

					// Disables the entry of the current variant; any value other than mobile or
					// desktop counts as touch.
					switch (version) {
						case "mobile":
								menuItem0.SetEnabled(false);
								break;
						case "desktop":
								menuItem2.SetEnabled(false);
								break;
						default:
								menuItem1.SetEnabled(false);
								break;
					}
					return true;
			}
			
			public override bool OnOptionsItemSelected (IMenuItem item) {
					// Re-enables all three entries, then disables only the chosen one.
					menuItem0.SetEnabled(true);
					menuItem2.SetEnabled(true);
					menuItem1.SetEnabled(true);
					item.SetEnabled(false);

					switch (item.ItemId) {
						case 0:
								version = "mobile";
								break;
						case 2:
								version = "desktop";
								break;
						default:
								version = "touch";
								break;
					}
					
					Norbevo.writeSetting("version", version);
					// Reloads the current page so the host rewrite for the new variant applies to
					// it.
					Load_Site(new Uri(_browser.Url));
					return true;
			}
			
			/// <summary>
			/// Pages in visiting order; the last entry is the current page.
			/// </summary>
			public List<Uri> history = new List<Uri>();
			
			public void Load_Site (Uri uri) {
					var mobilReplacer = new Regex(@"(touch|www).facebook", RegexOptions.IgnoreCase);
					var desktopReplacer = new Regex(@"(touch|m).facebook", RegexOptions.IgnoreCase);
					var touchReplacer = new Regex(@"(m|www).facebook", RegexOptions.IgnoreCase);

					switch (version) {
						case "mobile":
								uri = new Uri(mobilReplacer.Replace(uri.AbsoluteUri, "m.facebook"));
								_browser.Settings.UserAgentString = Resources.GetString(Resource.String.UserAgent_PC);
								break;
						case "desktop":
								uri = new Uri(desktopReplacer.Replace(uri.AbsoluteUri, "www.facebook"));
								_browser.Settings.UserAgentString = Resources.GetString(Resource.String.UserAgent_PC);
								break;
						default:
								uri = new Uri(touchReplacer.Replace(uri.AbsoluteUri, "touch.facebook"));
								_browser.Settings.UserAgentString = Resources.GetString(Resource.String.UserAgent_PC);
								break;
					}

					_browser.LoadUrl(uri.ToString());
			}

			public override void OnConfigurationChanged(Configuration newConfig) {
					base.OnConfigurationChanged(newConfig);
    
					// Hides the ad container in landscape and shows it in portrait; other
					// orientations leave it unchanged.
					if (newConfig.Orientation == Android.Content.Res.Orientation.Landscape) {
							_ad.Visibility = Android.Views.ViewStates.Gone;
					} else if (newConfig.Orientation == Android.Content.Res.Orientation.Portrait) {
							_ad.Visibility = Android.Views.ViewStates.Visible;
					}
			}

			public override bool OnKeyDown (Keycode keyCode, KeyEvent e) {
					// With two or more entries, reloads the entry before the current page, and
					// OnPageStarted then drops the current one; with a single entry, Back falls
					// through to the default handling.
					if(keyCode == Keycode.Back && history.Count>1) {
							navigatingBack = true;
							Load_Site(history[history.Count-2]);
							return true;
					}
					return base.OnKeyDown(keyCode, e);
			}
	}
	
	public class CustomWebViewClient : WebViewClient
	{
			private Main c;
			private Android.Widget.ProgressBar _ladebalken;
			
			public CustomWebViewClient(Main _context) {
					c = _context;
					_ladebalken = c.FindViewById<ProgressBar>(Resource.Id._ladebalken);
			}
			
			public override bool ShouldOverrideUrlLoading (
					WebView view,
					string url)
			{
				// Loads every link in this same web view instead of handing it to another app.
				view.LoadUrl(url);
				return true;
			}
			
			public override void OnPageStarted (WebView view, string url, Android.Graphics.Bitmap favicon) {
					_ladebalken.Visibility = ViewStates.Visible;
					Uri uri = new Uri(url);
					// The first page is always recorded and a back step removes the last entry;
					// otherwise a page is added only when its path and query differ from the last
					// entry, so reloads and host rewrites of the same page add nothing.
					if(c.history.Count==0) {
							c.history.Add(uri);
					} else if(c.navigatingBack==true) {
							c.history.RemoveAt(c.history.Count-1);
					} else if(uri.PathAndQuery != c.history[c.history.Count-1].PathAndQuery) {
							c.history.Add(uri);
					}
					c.navigatingBack = false;
			}
	
			public override void OnPageFinished (WebView view, string url) {
					_ladebalken.Visibility = ViewStates.Gone;
					// Writes the cookies collected so far to storage after each finished page.
					CookieSyncManager.Instance.Sync();
			}
			
			/// <summary>
			/// Hides the progress bar on a load error as well, since OnPageFinished may not follow.
			/// </summary>
			public override void OnReceivedError (WebView view, ClientError errorCode, string description, string failingUrl) {
					_ladebalken.Visibility = ViewStates.Gone;
			}
	}
}
