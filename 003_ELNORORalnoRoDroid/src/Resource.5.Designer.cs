#pragma warning disable 1591

namespace ELNORO.RalnoRo.Droid {
	
	
	/// <summary>
	///  للوصول السريع الى جميع مصادر الموارد، هذا التصنيف مُولّد آلياً.
	/// </summary>
	public partial class Resource {
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public class Xml {
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
			
			// aapt resource value: 0x7f120000
			public const int image_share_filepaths = 2131886080;
			
			// aapt resource value: 0x7f120001
			public const int widget_provider_detail = 2131886081;
			
			// aapt resource value: 0x7f120002
			public const int widget_provider_heute = 2131886082;
			
			// aapt resource value: 0x7f120003
			public const int widget_provider_heute_uhr = 2131886083;
			
			// aapt resource value: 0x7f120004
			public const int widget_provider_uebersicht = 2131886084;
			
			// aapt resource value: 0x7f120005
			public const int xamarin_essentials_fileprovider_file_paths = 2131886085;
		}
	}
}
#pragma warning restore 1591
