package Norbevo.FacebookPC;

import android.view.View;
import com.google.ads.AdRequest;
import com.google.ads.AdView;

// called by AdHandler through JNI: loads and destroys the AdMob view of the ad bar
public class AdMobHelper
{
	public static void loadAd (View view) {
		((AdView) view).loadAd(new AdRequest());
	}

	public static void destroy (View view) {
		((AdView) view).destroy();
	}
}
