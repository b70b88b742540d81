// The ids, layouts, menus, strings, bools and dimensions the app uses that the generated Resource.designer.cs lacks (new unique values).
namespace MelleRio.UI.Droid
{
	public partial class Resource
	{
		public partial class Boolean
		{
			/// <summary>
			/// Each nested class is partial, so its members join those of the same-named class in
			/// the generated designer file. A name declared in both places is a compile error.
			/// </summary>
			public const int portrait = 2131230976;
		}

		public partial class Dimension
		{
			/// <summary>
			/// Each group here keeps its values in its own numeric run, so a new value can be
			/// checked for clashes against its neighbours in the group.
			/// </summary>
			public const int detail_image_top_margin = 2131362048;
		}

		public partial class Id
		{
			/// <summary>
			/// The four sites_view ids take consecutive values, 2131493120 to 2131493123, in
			/// declaration order, with region_left placed between region1 and region2.
			/// </summary>
			public const int sites_view_menu_drawer = 2131493120;
			public const int sites_view_region1 = 2131493121;
			public const int sites_view_region_left = 2131493122;
			public const int sites_view_region2 = 2131493123;
			/// <summary>
			/// The run continues one by one up to locateSiteListView at 2131493141, so the next
			/// free Id value in this block is 2131493142.
			/// </summary>
			public const int EventListView = 2131493124;
			public const int accountChangePasswordButton = 2131493125;
			public const int accountLogoutButton = 2131493126;
			public const int accountPasswordTextField = 2131493127;
			public const int accountPasswordValidationTextField = 2131493128;
			public const int cameraDetailFullscreenView_button_capture = 2131493129;
			public const int cameraListView = 2131493130;
			public const int cameraStatus = 2131493131;
			public const int camerasGridView = 2131493132;
			public const int mapview = 2131493133;
			/// <summary>
			/// These three item ids are consecutive, 2131493134 to 2131493136, and live in the Id
			/// group. The menu resource menu_sites_grid has its own value in the Menu group.
			/// </summary>
			public const int menu_sites_grid_events = 2131493134;
			public const int menu_sites_grid_locate = 2131493135;
			public const int menu_sites_grid_screenshot = 2131493136;
			public const int sitesGridView = 2131493137;
			public const int viewPager = 2131493138;
			public const int webView = 2131493139;
			public const int siteArmedSwitch = 2131493140;
			public const int locateSiteListView = 2131493141;
		}

		public partial class Layout
		{
			/// <summary>
			/// The Layout values, 2130903296 to 2130903299, are lower than those of every other
			/// group here.
			/// </summary>
			public const int SitesMapView = 2130903296;
			public const int WebView = 2130903297;
			public const int fragment_camera_detail_view = 2130903298;
			public const int sites_view = 2130903299;
		}

		public partial class Menu
		{
			/// <summary>
			/// Every Menu value is nonzero, so returning one from
			/// MelleRioActivity.OptionsMenuResource makes OnCreateOptionsMenu inflate it; 0 there
			/// means no menu.
			/// </summary>
			public const int CameraDetailFullscreenViewOptionsMenu = 2131558656;
			public const int SiteDetailViewOptionsMenu = 2131558657;
			public const int menu_camera_detail = 2131558658;
			public const int menu_sites_events = 2131558659;
			public const int menu_sites_grid = 2131558660;
			public const int menu_sites_map = 2131558661;
		}

		public partial class String
		{
			/// <summary>
			/// Listed first, but its value falls between account_logout_button_title (2131099952)
			/// and menu_screenshot (2131099954). Uniqueness depends on the value, not on the order
			/// of declaration.
			/// </summary>
			public const int common_ok = 2131099953;
			/// <summary>
			/// From here the values rise by one per line up to account_logout_button_title at
			/// 2131099952.
			/// </summary>
			public const int drawer_open = 2131099904;
			public const int drawer_close = 2131099905;
			public const int common_back = 2131099906;
			public const int common_cancel = 2131099907;
			public const int common_error = 2131099908;
			public const int common_show = 2131099909;
			public const int common_success = 2131099910;
			public const int login_server_address_placeholder = 2131099911;
			public const int login_username_placeholder = 2131099912;
			public const int login_password_placeholder = 2131099913;
			public const int login_button_title = 2131099914;
			public const int login_error = 2131099915;
			public const int login_no_internet_connection = 2131099916;
			public const int login_server_unavailable = 2131099917;
			public const int login_update_available = 2131099918;
			public const int login_deprecated_app_version = 2131099919;
			public const int login_unsupported_app_version = 2131099920;
			public const int sites_list_title = 2131099921;
			public const int sites_list_more = 2131099922;
			public const int no_cameras = 2131099923;
			public const int site_segment_preview = 2131099924;
			public const int site_segment_map = 2131099925;
			public const int site_detail_no_cameras_available = 2131099926;
			public const int site_detail_site_armed_label = 2131099927;
			public const int site_detail_site_armed = 2131099928;
			public const int site_detail_site_disarmed = 2131099929;
			public const int site_detail_site_arming_failed = 2131099930;
			public const int locate_site_title = 2131099931;
			public const int event_title = 2131099932;
			/// <summary>
			/// GcmIntentService uses this same name as a key to I18nProvider.GetString for the
			/// notification title; that call passes the name, not this id.
			/// </summary>
			public const int event_alert_title = 2131099933;
			public const int event_clip = 2131099934;
			public const int event_live_view = 2131099935;
			public const int camera_roll_save_success = 2131099936;
			public const int camera_roll_video_save_success = 2131099937;
			public const int camera_roll_imageandvideo_save_success = 2131099938;
			public const int camera_roll_save_error = 2131099939;
			public const int camera_roll_save_permission_error = 2131099940;
			public const int camera_roll_save_disk_space_insufficient = 2131099941;
			public const int info_item_account = 2131099942;
			public const int info_item_imprint = 2131099943;
			public const int info_item_licenses = 2131099944;
			public const int account_change_password_placeholder = 2131099945;
			public const int account_change_password_placeholder_validation = 2131099946;
			public const int account_change_password_button_title = 2131099947;
			public const int account_change_password_empty = 2131099948;
			public const int account_change_password_mismatch = 2131099949;
			public const int account_change_password_success = 2131099950;
			public const int account_change_password_error = 2131099951;
			public const int account_logout_button_title = 2131099952;
			public const int menu_screenshot = 2131099954;
			public const int menu_locate = 2131099955;
		}
	}
}
