#pragma warning disable 1591

namespace FacebookPC {
	
	
	/// <summary>Fasst viele Ressourcen-Properties in Gruppen zusammen.</summary>
	public class Resource {
		
		public Resource() {
		}
		
		/// <summary>Attribut-Ressourcen.</summary>
		public class Attribute {
			
			/// <summary>Nur dazu da, eine Instanziierung dieser Klasse zu verhindern.</summary>
			private Attribute() {
			}
		}
		
		/// <summary>Zeichenbare Ressourcen.</summary>
		public class Drawable {
			
			/// <summary>Kompilierte Grafik-Ressource "ic_menu_desktop"</summary>
			public const int ic_menu_desktop = 2130837504;
			
			/// <summary>Kompilierte Grafik-Ressource "ic_menu_mobile"</summary>
			public const int ic_menu_mobile = 2130837505;
			
			/// <summary>Kompilierte Grafik-Ressource "ic_menu_touch"</summary>
			public const int ic_menu_touch = 2130837506;
			
			/// <summary>Kompilierte Grafik-Ressource "icon"</summary>
			public const int icon = 2130837507;
			
			/// <summary>Nur dazu da, eine Instanziierung dieser Klasse zu verhindern.</summary>
			private Drawable() {
			}
		}
		
		/// <summary>Ressourcen-IDs.</summary>
		public class Id {
			
			/// <summary>Kompilierte Ressourcen-ID</summary>
			public const int _ad = 2131034112;
			
			/// <summary>Kompilierte Ressourcen-ID</summary>
			public const int _adView = 2131034113;
			
			/// <summary>Kompilierte Ressourcen-ID</summary>
			public const int _browser = 2131034114;
			
			/// <summary>Kompilierte Ressourcen-ID</summary>
			public const int _ladebalken = 2131034115;
			
			/// <summary>Nur dazu da, eine Instanziierung dieser Klasse zu verhindern.</summary>
			private Id() {
			}
		}
		
		/// <summary>Layout-Ressourcen.</summary>
		public class Layout {
			
			/// <summary>Kompilierte Layout-Ressource "Main"</summary>
			public const int Main = 2130903040;
			
			/// <summary>Nur dazu da, eine Instanziierung dieser Klasse zu verhindern.</summary>
			private Layout() {
			}
		}
		
		/// <summary>String-Ressourcen.</summary>
		public class String {
			
			/// <summary>Kompilierte String-Ressource "ApplicationName"</summary>
			public const int ApplicationName = 2130968576;
			
			/// <summary>Kompilierte String-Ressource "UserAgent_PC"</summary>
			public const int UserAgent_PC = 2130968580;
			
			/// <summary>Kompilierte String-Ressource "UserAgent_mobile"</summary>
			public const int UserAgent_mobile = 2130968581;
			
			/// <summary>Kompilierte String-Ressource "admob_pub_id"</summary>
			public const int admob_pub_id = 2130968582;
			
			/// <summary>Kompilierte String-Ressource "desktop"</summary>
			public const int desktop = 2130968579;
			
			/// <summary>Kompilierte String-Ressource "mobile"</summary>
			public const int mobile = 2130968577;
			
			/// <summary>Kompilierte String-Ressource "touch"</summary>
			public const int touch = 2130968578;
			
			/// <summary>Nur dazu da, eine Instanziierung dieser Klasse zu verhindern.</summary>
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
