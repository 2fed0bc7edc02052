/*
 * Hosts the app's three action-bar tabs and the district selection flow. OnCreate builds the tabs,
 * each tagged with a fixed string that is also its fragment's tag, so the tab handlers,
 * FindTabFragment and SetIlceBilgi can find fragments through FragmentManager. The current
 * district lives in IlceBilgi and isAutoIlceMode. These are loaded from the saved IlceKodu setting
 * at startup and replaced by SetIlceBilgi when the selection dialog closes. That dialog keeps a
 * List<IlceBilgi> under its list view's "Items" tag in the same order as the adapter rows. Its add
 * flow walks three server lookups before saving a new district locally.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content.PM;
using Android.Content.Res;
using Android.Hardware;

using SharedResources;
using SharedResources.ObjectRepository;
using SharedResources.HelperTools;

using PrayerTime.Fragments;
using PrayerTime.ObjectRepository;
using PrayerTime.HelperTools;

namespace PrayerTime
{
    /// <summary>
    /// Orientation and screen-size changes are declared as handled, so rotation does not recreate
    /// the activity and rebuild its tabs; the screen is also locked to portrait.
    /// </summary>
    [Activity(MainLauncher = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Static handle to the last created instance, set in OnCreate.
        /// </summary>
        public static MainActivity Instance;
        public SensorListener SensorListener;
        /// <summary>
        /// Time of the previous back press; it starts at DateTime.MinValue, so the first press
        /// never exits.
        /// </summary>
        DateTime lastBackPressedTime;

        /// <summary>
        /// Each tab stores one of these tags, and its fragment is added under the same tag, which
        /// is how the tab handlers find that fragment again.
        /// </summary>
        const string vakitTabFragmentTag = "73BA2307-D6EA-43D6-8720-E242B780B5BE";
        const string tesbihTabFragmentTag = "DCD3925A-E836-41B4-BDCA-E0A2EBBDD5DB";
        const string kibleTabFragmentTag = "83F56C1B-A9E4-4A98-992A-D8D8EDB51553";

        IMenu optionsMenu;
        /// <summary>
        /// Currently selected district; replaced by SetInitialLoadInfo and SetIlceBilgi.
        /// </summary>
        public IlceBilgi IlceBilgi;
        public bool isAutoIlceMode = false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Set our view from the "main" layout resource
            SetContentView(Resource.Layout.Main);
            Instance = this;
            
            ActionBar.NavigationMode = ActionBarNavigationMode.Tabs;

            ActionBar.Tab tab = this.ActionBar.NewTab();
            tab.SetText("VAKİT");
            tab.TabSelected += actionBar_TabSelected;
            tab.TabUnselected += actionBar_TabUnSelected;
            tab.SetTag(vakitTabFragmentTag);
            ActionBar.AddTab(tab);

            ActionBar.Tab kibleTab = this.ActionBar.NewTab();
            kibleTab.SetText("KIBLE");
            kibleTab.TabSelected += actionBar_TabSelected;
            kibleTab.TabUnselected += actionBar_TabUnSelected;
            kibleTab.SetTag(kibleTabFragmentTag);
            ActionBar.AddTab(kibleTab);

            ActionBar.Tab tesbihTab = this.ActionBar.NewTab();
            tesbihTab.SetText("TESBİH");
            tesbihTab.TabSelected += actionBar_TabSelected;
            tesbihTab.TabUnselected += actionBar_TabUnSelected;
            tesbihTab.SetTag(tesbihTabFragmentTag);
            ActionBar.AddTab(tesbihTab);

            // Magnetic field readings are forwarded to the KibleTabFragment through SensorChanged;
            // registration happens in OnResume, not here.
            SensorListener = new SensorListener(SensorType.MagneticField);
            SensorListener.SensorChanged += SensorChanged;

            SetInitialLoadInfo();
            // The fresh-setup check is posted, so it runs after OnCreate has returned.
            SetFreshSetupDialog();
        }

        void SetInitialLoadInfo()
        {
            // A missing setting reads as 0, which falls back to the first stored district; with no
            // stored districts the code stays 0.
            var ilceKodu = SettingsHelper.GetSettingValue("IlceKodu", 0);
            var ilceListesi = DatabaseHelper.GetIlceArray(false);
            // Varsayılan ilçe bilgisini ayarla
            if (ilceKodu == 0 && ilceListesi.Length > 0) ilceKodu = ilceListesi.First().IlceKodu;

            IlceBilgi = DatabaseHelper.GetIlceBilgi(ilceKodu);
            // OtomatikIlceKodu marks the automatic-location entry; any other code is a saved district.
            isAutoIlceMode = (ilceKodu == IlceBilgi.OtomatikIlceKodu); // otomatik lokasyon seçiliyse
        }

		public override void OnBackPressed()
		{
			// Two presses within two seconds exit: a press at t=0 s shows the toast, and a second
			// at t=1.5 s gives 1.5 <= 2 and reaches the base handler; a second press at t=3 s only
			// restarts the window.
			if (DateTime.Now.Subtract(lastBackPressedTime).TotalSeconds <= 2)
			{
				base.OnBackPressed();
				return;
			}
			lastBackPressedTime = DateTime.Now;
			ScreenHelper.ToastShow("Çıkmak için tekrar basın!");
		}

		protected override void OnResume()
        {
            base.OnResume();
            // Registered on every resume and unregistered in OnStop, so sensor events stop once
            // the activity is stopped.
            SensorListener.Register();
        }

        protected override void OnStop()
        {
            // Sensör dinleyicisini kaldırıyoruz
            SensorListener.UnRegister();
            base.OnStop();
        }

        IMenuItem FindMenuItem(int resourceId)
        {
            // Returns null until OnCreateOptionsMenu has stored the menu.
            if (optionsMenu == null) return null;
            return optionsMenu.FindItem(resourceId);
        }

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.menu_main, menu);
			SetMenuVisibilities();
			optionsMenu = menu;
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			// Any other item falls through to the base handler only.
			if (item.ItemId == Resource.Id.activityMain_menu_ilceSec) ShowIlceSecimDialog();
			else if (item.ItemId == Resource.Id.activityMain_menu_monthView) ShowAylikVakitDialog();

			return base.OnOptionsItemSelected(item);
		}

        void SensorChanged(object sender, EventArgs e)
        {
            // The fragment is null until the KIBLE tab has been selected once, so readings before
            // then are dropped.
            var kibleTabFragment = FindTabFragment<KibleTabFragment>(kibleTabFragmentTag);
            if (kibleTabFragment != null)
            {
                kibleTabFragment.SensorChanged();
            }
        }

        void SetMenuVisibilities()
        {
        }

        void actionBar_TabSelected(object sender, ActionBar.TabEventArgs args)
        {
            var currentTab = (sender as ActionBar.Tab);
            var currentTag = currentTab.Tag.ToString();
            
            // A fragment already added for this tab is reused and shown; otherwise one is created
            // and added under the tab's tag, so the next selection finds it.
            var fragment = FragmentManager.FindFragmentByTag(currentTag);
            if (fragment != null)
            {
                // Only the VakitTabFragment gets ReloadTimer called when it is shown again.
                if (currentTag == vakitTabFragmentTag)
                {
                    (fragment as VakitTabFragment).ReloadTimer();
                }

                args.FragmentTransaction.Show(fragment);
            }
            else
            {
                if (currentTag == vakitTabFragmentTag)
                {
                    fragment = new VakitTabFragment();
                }
                else if (currentTag == tesbihTabFragmentTag)
                {
                    fragment = new TesbihTabFragment();
                }
                else if (currentTag == kibleTabFragmentTag)
                {
                    fragment = new KibleTabFragment();
                }

                if (fragment != null)
                {
                    // Added under currentTag so FindFragmentByTag and FindTabFragment can locate
                    // it later.
                    args.FragmentTransaction.Add(Resource.Id.activityMain, fragment, currentTag);
                }
            }

            SetMenuVisibilities();
        }

        void actionBar_TabUnSelected(object sender, ActionBar.TabEventArgs args)
        {
            var currentTab = (sender as ActionBar.Tab);
            var currentTag = currentTab.Tag.ToString();

            var fragment = FragmentManager.FindFragmentByTag(currentTag);
            if (fragment != null)
            {
                // Hiding rather than removing keeps the fragment and its state for the next
                // selection.
                args.FragmentTransaction.Hide(fragment);
            }
        }

        /// <summary>
        /// Walks the tabs until one carries fragmentTag, then looks the fragment up by that tag;
        /// returns null while that tab's fragment has not been created.
        /// </summary>
        T FindTabFragment<T>(string fragmentTag) where T : Fragment
        {
            var fragmentTagFind = string.Empty;
            ActionBar.Tab tab = null;
            for (var i = 0; i < ActionBar.TabCount; i++)
            {
				tab = ActionBar.GetTabAt(i);
                var tabTag = tab.Tag.ToString();
                fragmentTagFind = tabTag;
                if (tabTag == fragmentTag) break;
            }

			return FragmentManager.FindFragmentByTag<T>(fragmentTagFind);
        }

        /// <summary>
        /// Kurulum sonrası ilk defa açılıyorsa bu durumda ilçe seçimi gösterilir.
        /// </summary>
        void SetFreshSetupDialog()
		{
			// Posting to the decor view defers the dialog until the window is ready; the flag is
			// cleared right after the dialog is requested, so it appears only on that first
			// launch.
			Window.DecorView.Post(() =>
			{
				if (SettingsHelper.IsFreshSetup())
				{
					ShowIlceSecimDialog();
					SettingsHelper.SetFreshSetup(false);
				}
			});
		}

		/// <summary>
		/// İlgili ilçenin aylık namaz vakitlerini detaylı gösterecek dialog oluşturur.
		/// </summary>
		void ShowAylikVakitDialog()
		{
			var dialog = ScreenHelper.MakeAylikVakitDialog(this);
			var listView = dialog.FindViewById<ListView>(Resource.Id.monthViewDialog_listView);
			
            // With no stored times for the district, the dialog is built but never shown.
            var vakitListesi = DatabaseHelper.GetVakitArray(IlceBilgi.IlceKodu);
            if (vakitListesi != null && vakitListesi.Length > 0)
            {
                listView.Adapter = new VakitBilgiAdapter(this, vakitListesi);
                dialog.Show();
            }
		}

		/// <summary>
		/// İlçe seçim dialog gösterir.
		/// </summary>
		void ShowIlceSecimDialog()
		{
            // Declared before the call so the button delegates can reach the dialog they belong
            // to.
            Dialog dialog = null;
            var ilceListesi = DatabaseHelper.GetIlceArray(false).ToList();
            // Captured by both delegates; the first one overwrites it with the checked row's code.
            var ilceKodu = SettingsHelper.GetSettingValue("IlceKodu", 0);

            // The first delegate saves the checked row's district. The second keeps the current
            // setting unless its code is no longer in the list, in which case it switches to the
            // first row's district.
            dialog = ScreenHelper.MakeIlceSecimDialog(this,
			delegate (object s, DialogClickEventArgs e)
			{
				// Ayarları güncelle
                var listView = dialog.FindViewById<ListView>(Resource.Id.ilceSecimDialog_listView);
                var items = listView.GetMultiTag<List<IlceBilgi>>("Items");

				// With an empty list the previously saved code is kept.
				if (items.Count > 0)
				{
					ilceKodu = items[listView.CheckedItemPosition].IlceKodu;
				}

                SetIlceBilgi(ilceKodu);
			},
			delegate (object s, DialogClickEventArgs e)
			{
				var listView = dialog.FindViewById<ListView>(Resource.Id.ilceSecimDialog_listView);
				var items = listView.GetMultiTag<List<IlceBilgi>>("Items");

                // Example: the saved district was removed with the Sil button, so its code is
                // missing from items and the first remaining district becomes current; if nothing
                // remains, the old code is saved again.
                if (!items.Select(ilce => ilce.IlceKodu).Contains(ilceKodu))
                {
                    if (items.Count > 0)
                    {
                        ilceKodu = items.First().IlceKodu;
                    }

                    SetIlceBilgi(ilceKodu);
                }
            });

            var ilceSecimListView = dialog.FindViewById<ListView>(Resource.Id.ilceSecimDialog_listView);
            // Items holds IlceBilgi objects in the same order as the adapter's names, so a row
            // position indexes both; every add and delete below updates the two together.
            ilceSecimListView.SetMultiTag("Items", ilceListesi);

            ilceSecimListView.Adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItemSingleChoice, ilceListesi.Select(ilce => ilce.IlceAdi).ToList());
            
            var ilceArray = ilceListesi.Select(ilce => ilce.IlceKodu).ToList();
            // ilceKodu can be OtomatikIlceKodu or a code that is no longer stored. The following
            // lines fall back to row 0 when IndexOf returns -1.
            var itemIndex = ilceArray.IndexOf(ilceKodu);
            // -1 geliyorsa Listelerde kayıtlı verilerde ilçe yok demektir. Bu durumda 0 indexe seçiyoruz.
            ilceSecimListView.SetItemChecked(itemIndex >= 0 ? itemIndex : 0, true);
            // İşaretli item pozisyonunu scroilldan etkilenmemek için en üste alıyoruz
            ilceSecimListView.SetSelection(itemIndex >= 0 ? itemIndex : 0);
            // Listedeki işaretliliği göstermek için
            ilceSecimListView.InvalidateViews();

			// Düzenle butonu
            var updateButton = dialog.FindViewById<Button>(Resource.Id.ilceSecimDialog_guncelle_button);
            // Re-downloads prayer times for the checked district; nothing happens when no row is
            // checked.
            updateButton.Click += (object s, EventArgs e) =>
			{
				var checkedIndex = ilceSecimListView.CheckedItemPosition;
                var items = ilceSecimListView.GetMultiTag<List<IlceBilgi>>("Items");

				if (checkedIndex >= 0 && items.Count > 0)
				{
					var ilceId = items[ilceSecimListView.CheckedItemPosition].IlceKodu;
					// otomatik lokasyon değilse
					if (ilceId > 0)
					{
                        GuncelleIlceEkleItem(ilceId);
					}
				}
            };

			// Sil butonu
            var deleteButton = dialog.FindViewById<Button>(Resource.Id.ilceSecimDialog_sil_button);
            deleteButton.Click += (object s, EventArgs e) =>
			{
				var checkedIndex = ilceSecimListView.CheckedItemPosition;
                var items = ilceSecimListView.GetMultiTag<List<IlceBilgi>>("Items");

				if (checkedIndex >= 0 && items.Count > 0)
				{
                    var item = items[ilceSecimListView.CheckedItemPosition];
                    // otomatik lokasyon değilse
                    if (item.IlceKodu != IlceBilgi.OtomatikIlceKodu)
					{
						DatabaseHelper.DeleteIlceBilgi(item.IlceKodu);

						// The row is removed from Items and the adapter is refilled from it,
						// keeping positions aligned.
						items.RemoveAt(ilceSecimListView.CheckedItemPosition);
                        ((ArrayAdapter)ilceSecimListView.Adapter).Clear();
                        ((ArrayAdapter)ilceSecimListView.Adapter).AddAll(items.Select(ilce => ilce.IlceAdi).ToList());

                        // Checks the row above the deleted one: deleting row 3 checks row 2, and
                        // deleting row 0 leaves row 0 checked, which is now the former row 1.
                        checkedIndex = checkedIndex > 0 ? checkedIndex - 1 : checkedIndex;
                        ilceSecimListView.SetItemChecked(checkedIndex, true);
						// Yeni seçilen pozisyonun görtürlmesini sağlıyoruz. (Otomatik olarak en yukarı çeker)
						ilceSecimListView.SmoothScrollToPosition(checkedIndex);
						// Yeni ayarlanan check değerinin anlık olarak görüntülenmesini sağlıyoruz
						ilceSecimListView.InvalidateViews();
					}
				}
            };

			// Ekle butonu
            var addButton = dialog.FindViewById<Button>(Resource.Id.ilceSecimDialog_ekle_button);
            // Opens a second dialog that moves through three server lists; the list view's Step
            // tag records which list is showing.
            addButton.Click += (object s, EventArgs e) => 
			{
                var ilceEkleDialog = ScreenHelper.MakeIlceEkleDialog(this);
                var ilceEkleListView = ilceEkleDialog.FindViewById<ListView>(Resource.Id.ilceEkleDialog_listView);

                var simpleAdapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleListItem1, new List<string>());
                ilceEkleListView.Adapter = simpleAdapter;

                // Step stays 0 until the first list arrives, because FetchIlceEkleListItems sets
                // it only on success.
                ilceEkleListView.SetMultiTag("Step", 0);
                FetchIlceEkleListItems(ilceEkleDialog, ilceEkleListView, 1);

                ilceEkleListView.ItemClick += (object s2, AdapterView.ItemClickEventArgs e2) => 
				{
                    var step = ilceEkleListView.GetMultiTag<int>("Step");
                    var items = ilceEkleListView.GetMultiTag<TextValueItem[]>("Items");
					
					// Steps 1 and 2 load the next list using the clicked item's Value, and a click
					// on step 3 adds that district. Example: with step 1 loaded, a click fetches
					// step 2 for that Value; once it loads Step is 2 and the next click fetches
					// step 3. If a fetch fails, Step is unchanged and the same click repeats the
					// request.
					if (step <= 2)
					{
                        var itemCode = items[e2.Position].Value;
                        FetchIlceEkleListItems(ilceEkleDialog, ilceEkleListView, step + 1, itemCode);
					}
					else
					{
                        var itemCode = items[e2.Position].Value;
                        AddIlceEkleItem(ilceEkleDialog, ilceSecimListView, itemCode);
					}
				};
			};
        }

        void SetIlceBilgi(int ilceKodu)
        {
            // Ayarları güncelle
            SettingsHelper.SetSettingValue("IlceKodu", ilceKodu);
            // The mode flag comes from the code itself, not from the loaded record.
            isAutoIlceMode = (ilceKodu == IlceBilgi.OtomatikIlceKodu);
            IlceBilgi = DatabaseHelper.GetIlceBilgi(ilceKodu);
            // Sayfayı güncelle
            var vakitFragment = FindTabFragment<VakitTabFragment>(vakitTabFragmentTag);
            var kibleFragment = FindTabFragment<KibleTabFragment>(kibleTabFragmentTag);
            // Fragments that have not been created yet are skipped.
            if (vakitFragment != null) vakitFragment.SetIlceChanged();
            if (kibleFragment != null) kibleFragment.SetIlceChanged();
        }

		void GuncelleIlceEkleItem(int ilceKodu)
		{
            var progressDialog = ScreenHelper.MakeProgressDialog(this, false, "Lütfen bekleyin..");
			var vakitBilgiListesi = new VakitBilgi[] { };

			// The first delegate does the download and the second handles the result; the array
			// starts empty, so an unset result counts as a failure.
			ScreenHelper.RunOnBackground(() =>
			{
                vakitBilgiListesi = ResourceHelper.GetVakitBilgi(ilceKodu);
			},
			() =>
            {
				progressDialog.Dismiss();
                // Saved only when the server returned at least one entry; an empty result leaves
                // the stored times untouched.
                if (vakitBilgiListesi.Length > 0)
                {
					DatabaseHelper.SaveVakitBilgi(ilceKodu, vakitBilgiListesi);
					ScreenHelper.ToastShow("Lokasyon vakit bilgisi güncellendi!");
				}
				else 
                {
					ScreenHelper.ToastShow("Sunucudan vakit bilgisi alınamadı!");
				}
			});
		}

		void AddIlceEkleItem(Dialog dialog, ListView listView, int ilceKodu)
		{
            var progressDialog = ScreenHelper.MakeProgressDialog(this, false, "Lütfen bekleyin..");
            // A code of 0 on the returned record means the district is not stored locally yet.
            var ilceBilgi = DatabaseHelper.GetIlceBilgi(ilceKodu);

			// İlce bilgisi daha önceden eklenmemişse
			if (ilceBilgi.IlceKodu == 0)
			{
                ScreenHelper.RunOnBackground(() =>
				{
					ilceBilgi = ResourceHelper.GetIlceBilgi(ilceKodu);
				},
				() =>
                {
					progressDialog.Dismiss();
                    // A positive code marks a successful fetch; the record is saved, then appended
                    // to the selection dialog's adapter and Items together so positions stay
                    // aligned.
                    if (ilceBilgi.IlceKodu > 0)
                    {
						DatabaseHelper.SaveIlceBilgi(ilceBilgi);

                        var items = listView.GetMultiTag<List<IlceBilgi>>("Items");
                        ((ArrayAdapter)listView.Adapter).Add(ilceBilgi.IlceAdi);
                        items.Add(ilceBilgi);
						// Only the add dialog closes; the selection dialog stays open with the new
						// row at the end.
						dialog.Dismiss();
					}
					else
					{
						ScreenHelper.ToastShow("Sunucudan lokasyon bilgisi alınamadı!");
					}
				});
			}
			else 
            {
				// The district is already stored, so no request is made.
				progressDialog.Dismiss();
				ScreenHelper.ToastShow("Seçilen lokasyon zaten kayıtlı!");
			}
		}

		/// <summary>
		/// Loads the list for one step of the add flow: step 1 uses GetUlkeArray, 2 uses
		/// GetSehirArray and 3 uses GetIlceArray, each later step getting the chosen item's Value
		/// as itemCode. Any other step leaves the array empty and shows the failure toast.
		/// </summary>
		void FetchIlceEkleListItems(Dialog dialog, ListView listView, int step, int itemCode = 0)
		{
            var progressDialog = ScreenHelper.MakeProgressDialog(this, false, "Lütfen bekleyin..");
            var itemArray = new TextValueItem[] { };

            ScreenHelper.RunOnBackground(() =>
			{
				if (step == 1)
                {
					itemArray = ResourceHelper.GetUlkeArray();
				}
				else if (step == 2)
				{
                    itemArray = ResourceHelper.GetSehirArray(itemCode);
				}
				else if (step == 3)
				{
                    itemArray = ResourceHelper.GetIlceArray(itemCode);
				} 
			},
			() =>
            {
				progressDialog.Dismiss();
                if (itemArray.Length > 0)
                {
                    // Step, adapter text and Items are replaced together only on success, so a
                    // failed fetch leaves the previous list and step in place.
                    listView.SetMultiTag("Step", step);
                    ((ArrayAdapter)listView.Adapter).Clear();
                    ((ArrayAdapter)listView.Adapter).AddAll(itemArray.Select(item => item.Text).ToList());
					listView.SetMultiTag("Items", itemArray);
                    listView.InvalidateViews();

                    // On step 1 the list scrolls to the entry whose Value is 2; later steps start
                    // at the top.
                    int selectedIndex = 0;
                    if (step == 1)
                    {
                        var valueList = itemArray.Select(item => item.Value).ToList();
                        selectedIndex = valueList.IndexOf(2);
                    }
                    // Posted so the selection applies after the list view has taken the new rows.
                    listView.Post(() => { listView.SetSelection(selectedIndex); });
                }
                else
                {
                    ScreenHelper.ToastShow("Sunucudan lokasyon bilgisi alınamadı!");
                }
            });
		}
	}
}
