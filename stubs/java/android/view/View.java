// Stand-in for Android's View, so that the app's Java helper compiles: no android.jar is to be had here.
package android.view;

public class View {}
