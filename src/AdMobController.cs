/*
 * Fetches an ad configuration from a remote endpoint and shows the ads it enables inside the
 * activity's ad container. checkAd reads or creates a stored first-start time, turns it into an
 * age in seconds and passes it to GetData, which sends an asynchronous request. HandleResponse
 * then scans the reply line by line, and for each element marked as shown it loads the native ad
 * view through a Java helper, adds an image banner, or adds a non-scrolling web view. The click
 * handlers read the target and hideAfter fields left by the last parsed element to choose between
 * the in-app browser and an external activity.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using System;
using System.Net;
using Android.Runtime;

using System.Text.RegularExpressions;
using System.IO;
using System.IO.IsolatedStorage;
using System.Globalization;
using System.Reflection;
using System.Web;
using Java.Net;
using Java.IO;
using FacebookPC;

public class AdHandler
{
		/// <summary>
		/// Set by HandleResponse from the most recently parsed banner or website element and read
		/// by the click handlers; a later element overwrites the values of an earlier one.
		/// </summary>
		private Uri imageUri;
		private Uri linkUri;
		private Uri browserUri;
		private string target;
		private bool hideAfter;
		
		private Activity context;
		private RelativeLayout ad;
		private View adView;
		private WebView browser;

		private string publisherId = "YOUR_ADMOB_PUBLISHER_ID";

		/// <summary>
		/// Looks up the ad container, native ad view and app browser in the activity's current
		/// layout, so construct it after SetContentView.
		/// </summary>
		public AdHandler (Activity _context) {
				context = _context;
				ad = context.FindViewById<RelativeLayout>(Resource.Id._ad);
				adView = context.FindViewById<View>(Resource.Id._adView);
				browser = context.FindViewById<WebView>(Resource.Id._browser);
		}
		
		public void checkAd() {
			IsolatedStorageFile isoStore = IsolatedStorageFile.GetUserStoreForApplication ();
			StreamReader sr = null;
			DateTime firstStart;
			
			// get firstStart, assign it the current time, if not available

			try {
				// Any failure to open or parse the stored value, such as on first run, goes to the
				// catch, which rewrites the file with the current time so the age starts at zero.
				sr = new StreamReader( new IsolatedStorageFileStream ("firstStart", FileMode.Open, isoStore) );
				firstStart = Convert.ToDateTime( sr.ReadLine() );
				sr.Close();
			} catch {
				// Closes the reader when the file opened but the date failed to parse, before the
				// same file name is recreated.
				if (sr != null) sr.Close();
				StreamWriter sw = new StreamWriter (new IsolatedStorageFileStream ("firstStart", FileMode.Create, isoStore) );
				firstStart = DateTime.Now;
				sw.WriteLine(firstStart);
				sw.Close ();
			}
			
			// Whole seconds since the first start: a stored time two hours ago gives 7200, and the
			// cast to int drops the fraction.
			int age= (int) DateTime.Now.Subtract(firstStart).TotalSeconds;

			GetData(age);
		}

		public void GetData(int alter) {
			CultureInfo info = System.Globalization.CultureInfo.CurrentCulture;

			AssemblyName assemblyName = new AssemblyName(Assembly.GetExecutingAssembly().FullName);

			// The endpoint comes from the ADS_URL environment variable when it is set, otherwise
			// from the built-in default.
			UriBuilder b = new UriBuilder(Environment.GetEnvironmentVariable("ADS_URL") ?? "https://ads.example/ads");
			// For example, age 7200 in culture en-US yields age=7200&name=<assembly
			// name>&mkt=en-US&os=android; only the assembly name is URL-encoded.
			b.Query = "age=" + alter.ToString() + "&name=" + HttpUtility.UrlEncode(assemblyName.Name) + "&mkt=" + info.Name + "&os=android";
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(b.Uri);

			// The state object carries the request to HandleResponse, which stores the response on
			// it.
			UpdateState updateState = new UpdateState ();
			updateState.AsyncRequest = request;
			request.BeginGetResponse (new AsyncCallback (HandleResponse), updateState);
		}

		/// <summary>
		/// Runs on the callback thread, so each view change is posted through RunOnUiThread, while
		/// the banner image download stays on this thread.
		/// </summary>
		void HandleResponse (IAsyncResult asyncResult) {
			UpdateState updateState = (UpdateState)asyncResult.AsyncState;
			HttpWebRequest request = updateState.AsyncRequest;
			
			try
			{
					updateState.AsyncResponse = (HttpWebResponse)request.EndGetResponse (asyncResult); 
			}
			catch (WebException)
			{
					// When the request fails with a WebException, shows the native ad view and
					// returns without parsing anything.
					context.RunOnUiThread(() => {
							adView.Visibility = Android.Views.ViewStates.Visible;
							LoadAd(adView);
							showAd();
					});
					return;
			}
			
			string line = String.Empty;
			System.IO.Stream resStream = updateState.AsyncResponse.GetResponseStream();
			// Each element is expected to start on one line with its children on the lines after
			// it; the extra ReadLine calls join two or three more lines so one regex can match
			// attributes and children together.
			using (StreamReader sr = new StreamReader(resStream)) {
				while( !sr.EndOfStream ) {
					line = sr.ReadLine();
					if (Regex.IsMatch( line, "<AdMob.*show=.true.*>")) {
						line = line+sr.ReadLine ()+sr.ReadLine ();
						// The publisher id is captured only if the joined text holds the full
						// pattern; the native ad is shown either way.
						Match name = Regex.Match(line, "<AdMob.*show='true'.*>.*<publisherId>(?<publisherId>.*)</publisherId>");
						if(name.Success) {
							publisherId = name.Groups["publisherId"].Value;
						}
						
						context.RunOnUiThread(() => {
								adView.Visibility = Android.Views.ViewStates.Visible;
								LoadAd(adView);
								showAd();
						});
						
					}
					
					// The three checks run in order on the same line variable, so after a join the
					// next check sees the joined text.
					if (Regex.IsMatch( line, "<Banner.*show='true'")) {
						line = line+sr.ReadLine ()+sr.ReadLine ()+sr.ReadLine ();
						Match name = Regex.Match( line, "<Banner.*show='true'.*target='(?<target>.*)'.*hideAfter='(?<hideAfter>.*)'.*>.*<imageUrl>(?<imageUrl>.*)</imageUrl>.*<linkUrl>(?<linkUrl>.*)</linkUrl>");

						// A missing group yields an empty string and new Uri throws, so the catch
						// skips this element and reading continues.
						try {
							imageUri = new Uri( name.Groups["imageUrl"].Value );
							linkUri = new Uri( name.Groups["linkUrl"].Value );
							target = name.Groups["target"].Value;
							hideAfter = name.Groups["hideAfter"].Value=="true" ? true : false;
						} catch {
							continue;
						}
						
						// The image is fetched and decoded before posting, so the UI thread only
						// wraps the bitmap and adds the view.
						URL url = new URL(imageUri.ToString());
						System.IO.Stream imageStream = url.OpenStream();
						var bmp = BitmapFactory.DecodeStream(imageStream);
						imageStream.Close();

						context.RunOnUiThread(() => {
								ImageView banner = new ImageView(context);

								var banner_image = new BitmapDrawable(bmp);
								banner.SetImageDrawable(banner_image);
								
								banner.Click += _ad_Banner_Click;
								ad.AddView(banner);
								// Width is set after AddView because the container assigns
								// LayoutParameters when the view is added.
								banner.LayoutParameters.Width = ViewGroup.LayoutParams.FillParent;
								banner.SetAdjustViewBounds(true);
								showAd();
						});
					}

					if (Regex.IsMatch( line, "<Website.*show='true'")) {
						line = line+sr.ReadLine ()+sr.ReadLine ()+sr.ReadLine ();
						Match name = Regex.Match( line, "<Website.*show='true'.*target='(?<target>.*)'.*hideAfter='(?<hideAfter>.*)'.*>.*<height>(?<height>.*)</height>.*<url>(?<url>.*)</url>");
						int height = 80;

						Display display = context.WindowManager.DefaultDisplay;

						try {
							target = name.Groups["target"].Value;
							hideAfter = name.Groups["hideAfter"].Value=="true" ? true : false;
							height = Convert.ToInt16( name.Groups["height"].Value );
							// The text enter_width in the URL is replaced by the display width in
							// pixels, e.g. 480.
							browserUri = new Uri( name.Groups["url"].Value.Replace("enter_width", display.Width.ToString()) );
						} catch {
							continue;
						}

						// Copied to a local so the posted lambda captures this element's URL
						// rather than the shared browserUri field, which a later element may
						// overwrite.
						string adUrl = browserUri.ToString();
						context.RunOnUiThread(() =>
						{
							UnscrollableWebView bw = new UnscrollableWebView(context);
							// The client reports every navigation inside the web ad to
							// _ad_Browser_Click.
							bw.SetWebViewClient (new ListenToNavWebViewClient(this));
							bw.Settings.JavaScriptEnabled = true;
							bw.HorizontalScrollBarEnabled = false;
							bw.VerticalScrollBarEnabled = false;
							ad.AddView(bw);
							bw.LoadUrl(adUrl);
							// Height is set after AddView, once the container has given the view
							// its LayoutParameters.
							bw.LayoutParameters.Height = height;
						});
					}
				}
			}
		}

		/// <summary>
		/// Routes a banner tap by the stored target: "browser" loads the link in the app's web
		/// view, "task" opens it with an ACTION_VIEW intent, and any other value opens nothing;
		/// when hideAfter is set, the whole container is hidden afterwards.
		/// </summary>
		public void _ad_Banner_Click (object sender, EventArgs e) {
				if(target=="browser" && browser!=null)
				{
						browser.LoadUrl (linkUri.ToString());
				}
				else if(target=="task")
				{
						var uri = Android.Net.Uri.Parse( linkUri.ToString() );
						var intent = new Intent (Intent.ActionView, uri);
						context.StartActivity(intent);
				}
				
				if(hideAfter)
						ad.Visibility = ViewStates.Gone;
		}
		
		/// <summary>
		/// Applies the same routing to a navigation inside a web ad, using the URL that web view is
		/// about to load.
		/// </summary>
		public void _ad_Browser_Click (object sender, String uri) {
				if(target=="browser" && browser!=null)
				{
						browser.LoadUrl (uri);
				}
				else if(target=="task")
				{
						var uri2 = Android.Net.Uri.Parse(uri);
						var intent = new Intent (Intent.ActionView, uri2);
						context.StartActivity(intent);
				}
				
				if(hideAfter)
						ad.Visibility = ViewStates.Gone;
		}

		public void showAd() {
				ad.Visibility = ViewStates.Visible;
		}

		// native methods

		static IntPtr _helperClass = Android.Runtime.JNIEnv.FindClass("Norbevo/FacebookPC/AdMobHelper");

		/// <summary>
		/// Looks up the static Java method loadAd(View) on the helper class through JNI on every
		/// call and invokes it with the given view.
		/// </summary>
		public static void LoadAd (Android.Views.View view) {
				IntPtr intPtr = Android.Runtime.JNIEnv.GetStaticMethodID (_helperClass, "loadAd", "(Landroid/view/View;)V");
				Android.Runtime.JNIEnv.CallStaticVoidMethod (_helperClass, intPtr, new Android.Runtime.JValue(view));
		}

		/// <summary>
		/// Same JNI lookup and call as LoadAd, for the helper's static destroy(View) method.
		/// </summary>
		public static void Destroy (Android.Views.View view) {
				IntPtr intPtr = Android.Runtime.JNIEnv.GetStaticMethodID (_helperClass, "destroy", "(Landroid/view/View;)V");
				Android.Runtime.JNIEnv.CallStaticVoidMethod (_helperClass, intPtr, new Android.Runtime.JValue(view));
		}
}

/// <summary>
/// A web view that consumes move gestures so the ad cannot be scrolled by dragging; taps and other
/// events still reach the base handler.
/// </summary>
public class UnscrollableWebView : WebView {
		public UnscrollableWebView(Android.Content.Context context) : base(context) {}
		
		public override bool OnTouchEvent (MotionEvent e) {
		    if (e.Action == MotionEventActions.Move) {
		        // Ignore any move events 
		        return true;
		    }
		    return base.OnTouchEvent(e);
		}
}

public class ListenToNavWebViewClient : WebViewClient
{
		AdHandler adh;
		public ListenToNavWebViewClient(AdHandler _adh) {
				adh = _adh;
		}
		
		/// <summary>
		/// Returning false lets the ad's web view go on to load the URL after the handler has run.
		/// </summary>
		public override bool ShouldOverrideUrlLoading (
				WebView view,
				string url)
		{
			adh._ad_Browser_Click (view, url);
			return false;
		}
}

/// <summary>
/// Carries the request into the asynchronous callback and holds the response it gets.
/// </summary>
public class UpdateState
{
		public HttpWebRequest AsyncRequest { get; set; }
		public HttpWebResponse AsyncResponse { get; set; }
}
