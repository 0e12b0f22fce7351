/*
 * Runs the app against a local HTTP server that plays the ad server, and checks how each kind of
 * ad is requested, shown and followed. The constructor starts the server on a free loopback port.
 * Start stores the answer that the server loop reads, then launches the app with that address.
 * Next then runs the action the app posted once the ads were read, and returns the screen. The
 * server records every request path so the query can be checked, and Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Views;
using FacebookPC;
using Xunit;

public class AdTests : IDisposable
{
	// the ad server: answers /ads with Answer ({0} the server's address), anything else with the image's bytes
	readonly HttpListener server = new HttpListener();
	readonly List<string> requests = new List<string>();
	readonly byte[] image = { 1, 2, 3, 4, 5 };
	readonly string url;
	string answer = "";

	public AdTests () {
		// Port 0 lets the system choose a free port. Its number is read and released so the
		// HttpListener can bind to it.
		var free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}";
		free.Stop();
		server.Prefixes.Add(url + "/");
		server.Start();
		Task.Run(() => {
			while (true) {
				var c = server.GetContext();
				lock (requests)
					requests.Add(c.Request.Url.PathAndQuery);
				var body = c.Request.Url.AbsolutePath == "/ads" ? Encoding.UTF8.GetBytes(string.Format(answer, url)) : image;
				c.Response.OutputStream.Write(body);
				c.Response.Close();
			}
		});
	}

	public void Dispose () => server.Close();

	Device Start (string answer) {
		this.answer = answer;
		return AppTests.Start(url + "/ads");
	}

	[Theory]
	[InlineData(null)]
	[InlineData("<AdMob show='true'>\n<publisherId>pub-1</publisherId>\n</AdMob>\n")]
	public void AdMobIsShownAndLoadedThroughTheJavaHelper (string answer) {
		// Both the unreachable default address and an explicit AdMob answer must end with the
		// helper's loadAd call on _adView.
		var d = answer == null ? AppTests.Start() : Start(answer);
		var screen = d.Next();
		var adView = d.Activity.FindViewById<View>(Resource.Id._adView);
		Assert.Equal(ViewStates.Visible, adView.Visibility);
		Assert.Contains("jni Norbevo/FacebookPC/AdMobHelper loadAd (Landroid/view/View;)V (View _adView)", screen);
		AdHandler.Destroy(adView);
		Assert.Contains("jni Norbevo/FacebookPC/AdMobHelper destroy (Landroid/view/View;)V (View _adView)", d.Screen());
	}

	[Fact]
	public void TheRequestCarriesAgeNameMarketAndOs () {
		Start("<AdMob show='true'>\n").Next();
		// The second launch comes over a second later and keeps the settings. It must send age 1
		// or 2, where the first start sent 0.
		Thread.Sleep(1100);
		Device.Launch(typeof(Main).Assembly.Location).Next();
		Assert.Equal($"/ads?age=0&name=FacebookPC&mkt={System.Globalization.CultureInfo.CurrentCulture.Name}&os=android", requests[0]);
		Assert.Matches("^/ads\\?age=[12]&", requests[1]);
	}

	[Fact]
	public void BannerShowsTheImageAndATapOpensTheLinkAsItsTargetSays () {
		var d = Start("<Banner show='true' target='browser' hideAfter='true'>\n<imageUrl>{0}/banner.png</imageUrl>\n<linkUrl>{0}/link</linkUrl>\n</Banner>\n");
		// 5 bytes is the length of image, which shows the banner picture was fetched from this
		// server.
		Assert.Contains("3 ImageView visible image=5 bytes", d.Next());
		d.Do("click 3");
		Assert.Equal(url + "/link", AppTests.Browser(d).Url);
		Assert.Equal(ViewStates.Gone, AppTests.Ad(d).Visibility);

		d = Start("<Banner show='true' target='task' hideAfter='false'>\n<imageUrl>{0}/banner.png</imageUrl>\n<linkUrl>{0}/link</linkUrl>\n</Banner>\n");
		d.Next();
		// With target task, the tap starts a VIEW intent instead of opening the link in the
		// browser. With hideAfter false, the ad stays visible.
		Assert.Contains($"started android.intent.action.VIEW data={url}/link", d.Do("click 3"));
		Assert.Equal(ViewStates.Visible, AppTests.Ad(d).Visibility);
	}

	[Fact]
	public void WebAdLoadsWithTheScreensWidthAndSendsLinksToTheTarget () {
		var d = Start("<Website show='true' target='task' hideAfter='false'>\n<height>70</height>\n<url>{0}/web?w=enter_width</url>\n</Website>\n");
		// enter_width in the ad's URL must be replaced by the display width, which is 480 in
		// portrait.
		Assert.Contains($"3 UnscrollableWebView visible height=70 url={url}/web?w=480", d.Next());
		Assert.Contains($"started android.intent.action.VIEW data={url}/next", d.Do($"link 3 {url}/next"));
		// A move gesture must be consumed (true) by the ad's web view, so it cannot be scrolled.
		Assert.True(d.Views()[3].OnTouchEvent(new MotionEvent { Action = MotionEventActions.Move }));
	}

	[Fact]
	public void BannerWithoutImageUrlIsSkippedAndTheNextAdRead () {
		var d = Start("<Banner show='true' target='task' hideAfter='false'>\n<imageUrl>no url</imageUrl>\n<linkUrl>{0}/link</linkUrl>\n</Banner>\n"
			+ "<Website show='true' target='task' hideAfter='false'>\n<height>70</height>\n<url>{0}/web</url>\n</Website>\n");
		var screen = d.Next();
		Assert.DoesNotContain("ImageView", screen);
		Assert.Contains("UnscrollableWebView", screen);
	}
}
