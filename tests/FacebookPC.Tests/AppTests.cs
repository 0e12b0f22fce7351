using System;
using Android;
using Android.Views;
using Android.Webkit;
using FacebookPC;
using Xunit;

// the tests share the app's settings, the environment and the stand-in device
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
	// a first start of the app as the device starts it, asking the ad server at ads (by default a closed port)
	internal static Device Start (string ads = "http://127.0.0.1:1/ads") {
		Norbevo.deleteSetting("version");
		Norbevo.deleteSetting("firstStart");
		Environment.SetEnvironmentVariable("ADS_URL", ads);
		return Device.Launch(typeof(Main).Assembly.Location);
	}

	internal static WebView Browser (Device d) => d.Activity.FindViewById<WebView>(Resource.Id._browser);

	internal static View Ad (Device d) => d.Activity.FindViewById<View>(Resource.Id._ad);

	[Fact]
	public void StartShowsTheTouchSiteInTheWebView () {
		var d = Start();
		var browser = Browser(d);
		Assert.Equal("https://touch.facebook.com/", browser.Url);
		Assert.Equal(d.Activity.Resources.GetString(Resource.String.UserAgent_PC), browser.Settings.UserAgentString);
		Assert.True(browser.Settings.JavaScriptEnabled && browser.Settings.BuiltInZoomControls);
		Assert.Contains("_ladebalken gone", d.Screen());
	}

	[Fact]
	public void MenuSwitchesTheSiteVersionAndKeepsIt () {
		var d = Start();
		// Item ids are 0 Mobile, 1 Touch and 2 the full site. The item for the site now shown is
		// disabled.
		Assert.Contains("menu item 1 \"Touch\" disabled", d.Do("menu"));
		d.Do("select 0");
		Assert.Equal("https://m.facebook.com/", Browser(d).Url);
		Assert.Contains("menu item 0 \"Mobile\" disabled", d.Do("menu"));

		// Launching again without Start keeps the settings, so the mobile site chosen above must
		// come back.
		d = Device.Launch(typeof(Main).Assembly.Location);
		Assert.Equal("https://m.facebook.com/", Browser(d).Url);
		d.Do("select 2");
		Assert.Equal("https://www.facebook.com/", Browser(d).Url);
	}

	[Fact]
	public void LinksJoinTheHistoryAndBackWalksIt () {
		var d = Start();
		d.Do("link 3 https://touch.facebook.com/b");
		d.Do("link 3 https://touch.facebook.com/c");
		Assert.Equal("https://touch.facebook.com/c", Browser(d).Url);
		d.Do("back");
		Assert.Equal("https://touch.facebook.com/b", Browser(d).Url);
		d.Do("back");
		Assert.Equal("https://touch.facebook.com/", Browser(d).Url);
		Assert.False(d.Stopped);
		// The third back has no history left, so OnKeyDown returns false and the device stops.
		d.Do("back");
		Assert.True(d.Stopped);
	}

	[Fact]
	public void LandscapeHidesTheAdBar () {
		var d = Start();
		d.Do("landscape");
		Assert.Equal(ViewStates.Gone, Ad(d).Visibility);
		d.Do("portrait");
		Assert.Equal(ViewStates.Visible, Ad(d).Visibility);
	}
}
