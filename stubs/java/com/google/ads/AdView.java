// Stand-in for the AdMob SDK's view, an ad service that is not rebuilt: it loads and shows no ad.
package com.google.ads;

public class AdView extends android.view.View
{
	public void loadAd (AdRequest request) {}

	public void destroy () {}
}
