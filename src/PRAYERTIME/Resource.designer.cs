#pragma warning disable 1591

namespace PrayerTime
{
	/// <summary>
	/// Helper class that provides constant resource identifiers to programmatically access assets included in an application or library project.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static void UpdateIdValues()
		{
		}

		/// <summary>
		/// Helper class that provides constant resource id values for attributes included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Attribute
		{
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Color resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Color
		{
			public const int black_overlay = 2131099648;
			public const int black_overlay_light = 2131099649;
			
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Drawable resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Drawable
		{
			public const int ic_date_range = 2130837504;
            public const int ic_location = 2130837505;
            public const int ic_my_location = 2130837506;
            public const int ic_show_settings = 2130837507;
			public const int Icon = 2130837508;
			public const int KibleYonu = 2130837509;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Id resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Id
		{
			public const int activityMain = 2131361799;
			public const int activityMain_menu_ilceSec = 2131361838;
            public const int activityMain_menu_monthView = 2131361837;

            public const int ilceEkleDialog_listView = 2131361792;
            public const int ilceSecimDialog_ekle_button = 2131361794;
            public const int ilceSecimDialog_guncelle_button = 2131361795;
            public const int ilceSecimDialog_listView = 2131361793;
            public const int ilceSecimDialog_sil_button = 2131361796;

            public const int kibleFragment_kabeyeUzaklik_textView = 2131361797;
            public const int kibleFragment_sensorImage_imageView = 2131361798;
            public const int monthViewDialogItem_aksamVakti = 2131361807;
            public const int monthViewDialogItem_gunesVakti = 2131361804;
            public const int monthViewDialogItem_hicriTarih = 2131361802;
            public const int monthViewDialogItem_ikindiVakti = 2131361806;
            public const int monthViewDialogItem_imsakVakti = 2131361803;
            public const int monthViewDialogItem_miladiTarih = 2131361801;
            public const int monthViewDialogItem_ogleVakti = 2131361805;
            public const int monthViewDialogItem_yatsiVakti = 2131361808;
            public const int monthViewDialog_listView = 2131361800;
            public const int tesbihFragment_reset_button = 2131361811;
            public const int tesbihFragment_step_button = 2131361810;
            public const int tesbihFragment_toplam_textView = 2131361809;
            public const int vakitTabFragment_aksamVakti_textView = 2131361825;
            public const int vakitTabFragment_aktifIlce_textView = 2131361814;
            public const int vakitTabFragment_gunesBatisVakti_textView = 2131361828;
            public const int vakitTabFragment_gunesDogusVakti_textView = 2131361827;
            public const int vakitTabFragment_gunesVakti_textView = 2131361822;
            public const int vakitTabFragment_ikindiVakti_textView = 2131361824;
            public const int vakitTabFragment_ilceFoundLayout = 2131361813;
            public const int vakitTabFragment_ilceNotFoundLayout = 2131361812;
            public const int vakitTabFragment_imsakVakti_textView = 2131361821;
            public const int vakitTabFragment_ogleVakti_textView = 2131361823;
            public const int vakitTabFragment_vakitCikmaText_textView = 2131361817;
            public const int vakitTabFragment_vakitFoundLayout = 2131361816;
            public const int vakitTabFragment_vakitNotFoundLayout = 2131361815;
            public const int vakitTabFragment_vakitHicri_textView = 2131361820;
            public const int vakitTabFragment_vakitKalanSure_textView = 2131361818;
            public const int vakitTabFragment_vakitMiladi_textView = 2131361819;
            public const int vakitTabFragment_yatsiVakti_textView = 2131361826;
            public const int widgetOneRowFourColumn = 2131361829;
            public const int widgetOneRowFourColumn_FoundLayout = 2131361831;
            public const int widgetOneRowFourColumn_NotFoundLayout = 2131361830;
            public const int widgetOneRowFourColumn_aktifIlce_textView = 2131361832;
            public const int widgetOneRowFourColumn_vakitCikmaText_textView = 2131361835;
            public const int widgetOneRowFourColumn_vakitHicri_textView = 2131361834;
            public const int widgetOneRowFourColumn_vakitKalanSure_textView = 2131361836;
            public const int widgetOneRowFourColumn_vakitMiladi_textView = 2131361833;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Layout resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Layout
		{
			public const int IlceEkleDialog = 2130903040;
			public const int IlceSecimDialog = 2130903041;
			public const int KibleTabFragment = 2130903042;
			public const int Main = 2130903043;
			public const int MonthViewDialog = 2130903044;
			public const int MonthViewDialogItem = 2130903045;
			public const int TesbihTabFragment = 2130903046;
			public const int VakitTabFragment = 2130903047;
			public const int WidgetOneRowFourColumn = 2130903048;
			public const int WidgetOneRowFourColumnInitial = 2130903049;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Menu resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Menu
		{
			public const int menu_main = 2131296256;
			
			static Menu()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Raw resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Raw
		{
			public const int data = 2131034112;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for String resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class String
		{
			public const int ApplicationName = 2131165185;
			public const int Hello = 2131165184;
			public const int WidgetNameOneRowFourColumn = 2131165186;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Style resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Style
		{
			public const int LightTheme = 2131230720;
			public const int textAppearanceLarge = 2131230723;
			public const int textAppearanceMedium = 2131230722;
			public const int textAppearanceSmall = 2131230721;
			
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {}
		}
		
		/// <summary>
		/// Helper class that provides constant resource id values for Xml resources included in an application or library project.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
		public partial class Xml
		{
			public const int WidgetOneRowFourColumn = 2130968576;
			static Xml()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {}
		}
	}
}
#pragma warning restore 1591
