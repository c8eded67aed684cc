#pragma warning disable 1591

namespace ELNORO.RalnoRo.Droid {
    
    
    /// <summary>
    ///  Wrapper class for the static Resource members
    ///  This class is for internal use only.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.93")]
    public partial class Resource {
        static Resource() {
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
        }
        public partial class Attribute {
            static Attribute() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Attribute() {
            }
        }
        public class Boolean {
            public const int abc_action_bar_embed_tabs = 2130968576;

            public const int abc_config_actionMenuItemAllCaps = 2130968577;

            public const int config_materialPreferenceIconSpaceReserved = 2130968578;

            public const int default_circle_indicator_centered = 2130968579;

            public const int default_circle_indicator_snap = 2130968580;

            public const int is_tablet = 2130968581;

            public const int mtrl_btn_textappearance_all_caps = 2130968582;
            static Boolean() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Boolean() {
            }
        }
		public partial class Color
		{
			static Color()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			private Color()
			{
			}
		}
        public partial class Drawable {
            static Drawable() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Drawable() {
            }
            public const int ic_big_nd_n = 2130837504;
            public const int ic_big_nd_no = 2130837505;
            public const int ic_big_nd_nw = 2130837506;
            public const int ic_big_nd_o = 2130837507;
            public const int ic_big_nd_s = 2130837508;
            public const int ic_big_nd_so = 2130837509;
            public const int ic_big_nd_sw = 2130837510;
            public const int ic_big_nd_w = 2130837511;
            public const int ic_big_nd_x = 2130837512;
            public const int ic_nd_aw = 2130837513;
            public const int ic_nd_bd = 2130837514;
            public const int ic_nd_gr = 2130837515;
            public const int ic_nd_gw = 2130837516;
            public const int ic_nd_lbn = 2130837517;
            public const int ic_nd_lbt = 2130837518;
            public const int ic_nd_ng = 2130837519;
            public const int ic_nd_ns = 2130837520;
            public const int ic_nd_r = 2130837521;
            public const int ic_nd_rn = 2130837522;
            public const int ic_nd_rt = 2130837523;
            public const int ic_nd_sf = 2130837524;
            public const int ic_nd_sr = 2130837525;
            public const int ic_nd_srn = 2130837526;
            public const int ic_nd_srt = 2130837527;
            public const int ic_nd_ssn = 2130837528;
            public const int ic_nd_sst = 2130837529;
            public const int ic_nd_starr = 2130837530;
            public const int ic_nd_starrn = 2130837531;
            public const int ic_nd_starrt = 2130837532;
            public const int ic_nd_starsf = 2130837533;
            public const int ic_nd_starsgm = 2130837534;
            public const int ic_nd_starsr = 2130837535;
            public const int ic_nd_starssn = 2130837536;
            public const int ic_nd_starsst = 2130837537;
            public const int ic_nd_wn = 2130837538;
            public const int ic_nd_wsbn = 2130837539;
            public const int ic_nd_wsbt = 2130837540;
            public const int ic_nd_wt = 2130837541;
            public const int ic_nn_a = 2130837542;
            public const int ic_wetter_error = 2130837543;
            public const int loc = 2130837544;
            public const int nav_online = 2130837545;
            public const int weather_warning = 2130837546;
            public const int widget_error = 2130837547;
        }
        public partial class Id {
            static Id() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Id() {
            }
            public const int btn_location = 2131951655;
            public const int btn_refresh = 2131951697;
            public const int btn_settings = 2131951656;
            public const int city = 2131951653;
            public const int clConfigureWidget = 2131951770;
            public const int clCurrentLocation = 2131951736;
            public const int clDetailWidget1 = 2131951740;
            public const int clDetailWidget2 = 2131951744;
            public const int clDetailWidget3 = 2131951755;
            public const int clHeader = 2131951771;
            public const int clLocationContainer = 2131951624;
            public const int containerProgress = 2131951766;
            public const int content_container = 2131951659;
            public const int content_container2 = 2131951673;
            public const int CurrentDate = 2131951630;
            public const int currentTemp = 2131951704;
            public const int data = 2131951660;
            public const int data2 = 2131951674;
            public const int data3 = 2131951683;
            public const int date = 2131951654;
            public const int edit_location = 2131951617;
            public const int emptyView = 2131951733;
            public const int error = 2131951658;
            public const int ErrorLayout = 2131951647;
            public const int ErrorText = 2131951646;
            public const int errorTextView = 2131951708;
            public const int Favorites = 2131951650;
            public const int favorites = 2131951696;
            public const int favorites_list = 2131951698;
            public const int ForecastListView = 2131951651;
            public const int header_container = 2131951652;
            public const int Humidity = 2131951644;
            public const int icon_1 = 2131951662;
            public const int icon_2 = 2131951665;
            public const int icon_3 = 2131951668;
            public const int icon_4 = 2131951671;
            public const int ImageButtonReload = 2131951738;
            public const int imgError = 2131951709;
            public const int imgStatusIndicator = 2131951703;
            public const int imgSymbol1 = 2131951713;
            public const int imgSymbol2 = 2131951718;
            public const int imgSymbol3 = 2131951724;
            public const int imgSymbol4 = 2131951729;
            public const int imgWarning = 2131951767;
            public const int imgWeather1 = 2131951746;
            public const int imgWeather2 = 2131951751;
            public const int imgWeather3 = 2131951757;
            public const int imgWeather4 = 2131951762;
            public const int imgWeatherToday = 2131951741;
            public const int imgWidgetAlert = 2131951625;
            public const int lblCurrentLocation = 2131951737;
            public const int lblDateToday = 2131951739;
            public const int lblError = 2131951768;
            public const int lblErrorRetry = 2131951769;
            public const int lblFavoriteSubtitle = 2131951627;
            public const int lblFavoriteTitle = 2131951626;
            public const int lblTitleDate1 = 2131951745;
            public const int lblTitleDate2 = 2131951750;
            public const int lblTitleDate3 = 2131951756;
            public const int lblTitleDate4 = 2131951761;
            public const int lblValCurrent1 = 2131951749;
            public const int lblValCurrent2 = 2131951754;
            public const int lblValCurrent3 = 2131951760;
            public const int lblValCurrent4 = 2131951765;
            public const int lblValMax1 = 2131951747;
            public const int lblValMax2 = 2131951752;
            public const int lblValMax3 = 2131951758;
            public const int lblValMax4 = 2131951763;
            public const int lblValMin1 = 2131951748;
            public const int lblValMin2 = 2131951753;
            public const int lblValMin3 = 2131951759;
            public const int lblValMin4 = 2131951764;
            public const int lblValTemperatureToday = 2131951742;
            public const int lblValWeatherToday = 2131951743;
            public const int list = 2131951735;
            public const int loading_indicator = 2131951657;
            public const int Location = 2131951629;
            public const int locationList = 2131951772;
            public const int LooksLike = 2131951638;
            public const int MainLayout = 2131951628;
            public const int Max = 2131951635;
            public const int Min = 2131951636;
            public const int offline_button = 2131951622;
            public const int offline_icon = 2131951623;
            public const int position = 2131951710;
            public const int prec_1 = 2131951676;
            public const int prec_2 = 2131951678;
            public const int prec_3 = 2131951680;
            public const int prec_4 = 2131951682;
            public const int progressBar1 = 2131951707;
            public const int refresh = 2131951620;
            public const int refresh_button = 2131951619;
            public const int refreshRL = 2131951734;
            public const int relativeLayout1 = 2131951699;
            public const int relativeLayout2 = 2131951711;
            public const int relativeLayout3 = 2131951722;
            public const int select_location = 2131951616;
            public const int spinner = 2131951621;
            public const int start_app = 2131951618;
            public const int StatusImage = 2131951631;
            public const int StatusText = 2131951633;
            public const int temp_1 = 2131951663;
            public const int temp_2 = 2131951666;
            public const int temp_3 = 2131951669;
            public const int temp_4 = 2131951672;
            public const int TemperatureText = 2131951632;
            public const int text_1 = 2131951675;
            public const int text_2 = 2131951677;
            public const int text_3 = 2131951679;
            public const int text_4 = 2131951681;
            public const int time_1 = 2131951661;
            public const int time_2 = 2131951664;
            public const int time_3 = 2131951667;
            public const int time_4 = 2131951670;
            public const int txtDate = 2131951701;
            public const int txtHour1 = 2131951712;
            public const int txtHour2 = 2131951717;
            public const int txtHour3 = 2131951723;
            public const int txtHour4 = 2131951728;
            public const int txtLbWarningHint = 2131951706;
            public const int txtLbWeather1 = 2131951715;
            public const int txtLbWeather2 = 2131951720;
            public const int txtLbWeather3 = 2131951726;
            public const int txtLbWeather4 = 2131951731;
            public const int txtLine3 = 2131951716;
            public const int txtLine4 = 2131951721;
            public const int txtLine5 = 2131951727;
            public const int txtLine6 = 2131951732;
            public const int txtLocation = 2131951700;
            public const int txtTemp1 = 2131951714;
            public const int txtTemp2 = 2131951719;
            public const int txtTemp3 = 2131951725;
            public const int txtTemp4 = 2131951730;
            public const int txtWarningHint = 2131951705;
            public const int warningHintBar = 2131951702;
            public const int WidgetErrorImage = 2131951648;
            public const int WidgetLayoutLineHumiditySeparator = 2131951643;
            public const int WidgetLayoutLoading = 2131951645;
            public const int WidgetLayoutMainTempMinMaxSeparator = 2131951634;
            public const int WidgetLayoutSelectLocation = 2131951649;
            public const int WidgetLayoutTemperaturePressureSeparator = 2131951637;
            public const int WidgetLayoutWindSeparator = 2131951639;
            public const int wind_1 = 2131951686;
            public const int wind_2 = 2131951689;
            public const int wind_3 = 2131951692;
            public const int wind_4 = 2131951695;
            public const int wind_dir_1 = 2131951685;
            public const int wind_dir_2 = 2131951688;
            public const int wind_dir_3 = 2131951691;
            public const int wind_dir_4 = 2131951694;
            public const int wind_icon_1 = 2131951684;
            public const int wind_icon_2 = 2131951687;
            public const int wind_icon_3 = 2131951690;
            public const int wind_icon_4 = 2131951693;
            public const int WindCompass = 2131951640;
            public const int WindDirectionStatus = 2131951641;
            public const int WindSpeed = 2131951642;
        }
        public partial class Layout {
            static Layout() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Layout() {
            }
            public const int widget_buttons = 2131034112;
            public const int widget_change_location_list = 2131034113;
            public const int widget_detail = 2131034114;
            public const int widget_heute = 2131034115;
            public const int widget_heute_uhr = 2131034116;
            public const int widget_uebersicht = 2131034117;
        }
        public partial class Mipmap {
            static Mipmap() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private Mipmap() {
            }
            public const int icon = 2130903040;
        }
        public partial class String {
            static String() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            private String() {
            }
            public const int app_name = 2131099648;
            public const int header_pop = 2131099666;
            public const int u_mm = 2131099668;
            public const int unit_c = 2131099663;
            public const int unit_celsius = 2131099662;
            public const int unit_ml = 2131099667;
            public const int unit_percent = 2131099665;
            public const int Widget_Daily_Celsius = 2131099660;
            public const int Widget_Detail_Label_Hpa = 2131099661;
            public const int widget_error = 2131099654;
            public const int widget_generic_error = 2131099652;
            public const int widget_loading = 2131099655;
            public const int widget_location_data_error = 2131099650;
            public const int widget_location_data_loading = 2131099651;
            public const int widget_offline_message = 2131099649;
            public const int widget_retry = 2131099656;
            public const int Widget_Time = 2131099659;
            public const int widget_times = 2131099664;
            public const int Widget_Update_Error = 2131099657;
            public const int Widget_Update_Loading = 2131099658;
            public const int widget_updating = 2131099653;
        }
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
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
