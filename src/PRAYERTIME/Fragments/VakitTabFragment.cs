/*
 * Shows the day's prayer times for the district in MainActivity.Instance.IlceBilgi and keeps them
 * and the countdown to the next time current. Once the view exists, SetIlceChanged resets state
 * and fills the district and time panels, then enables the timer. Each tick posts CheckVakitInfo
 * and UpdateKalanSure to the view. CheckVakitInfo runs at most once per two minutes and reloads
 * only when the calendar day changes: first from DatabaseHelper, then by a background fetch
 * through ResourceHelper that is saved back to the database. isDialogOpen and isIlceChanged make
 * ticks skip their work while a fetch or a reset is running.
 */
using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using PrayerTime.HelperTools;
using PrayerTime.ObjectRepository;
using SharedResources;
using Shared = SharedResources.HelperTools;
using Timer = System.Timers.Timer;

namespace PrayerTime.Fragments
{
    public class VakitTabFragment : Fragment
    {
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the handler does its view
        /// work through View.Post; the handler disables the timer while that work runs so ticks
        /// never overlap.
        /// </summary>
        private Timer updateTimer;
        /// <summary>
        /// İzleme sonucu vakitlerin gösterildiği tarih objesi
        /// </summary>
        private DateTime lastUpdateDate;
        /// <summary>
        /// Her güncelleme kontrolünde en son tarih
        /// </summary>
        private DateTime lastUpdateCheckDate;
        /// <summary>
        /// Set during the background fetch in CheckVakitInfo; through IsBusy it makes timer ticks
        /// skip their work.
        /// </summary>
        private bool isDialogOpen;
        /// <summary>
        /// True only while SetIlceChanged runs, so no tick reads half-reset state.
        /// </summary>
        private bool isIlceChanged;

        /// <summary>
        /// Times for the current district, searched by date; emptied on district change and
        /// replaced by the database or fetched result.
        /// </summary>
        public VakitBilgi[] VakitBilgi;

        #region Fragment Cycle

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The interval is not set here: SetIlceChanged sets it to 1 ms before OnCreateView's
            // posted callback enables the timer.
            this.updateTimer = new Timer();
            this.updateTimer.Elapsed += updateTimer_Elapsed;
        }

        public override void OnDestroy()
        {
            this.updateTimer.Dispose();
            base.OnDestroy();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var v = inflater.Inflate(Resource.Layout.VakitTabFragment, container, false);
            // Posted so it runs after OnCreateView has returned and this.View refers to the
            // inflated layout, which LoadIlceInfo and LoadVakitInfo search with FindViewById.
            v.Post(() =>
            {
                this.SetIlceChanged();
                this.updateTimer.Enabled = true;
            });
            return v;
        }

        #endregion

        #region Update

        public void SetIlceChanged()
        {
            this.isIlceChanged = true;
            // MinValue makes the next CheckVakitInfo pass its two-minute test at once, and
            // lastUpdateDate (MinValue's date) differs from today, so a reload follows.
            this.lastUpdateCheckDate = DateTime.MinValue;
            this.lastUpdateDate = this.lastUpdateCheckDate.Date;
            // With an empty array no date matches, so LoadVakitInfo shows the not-found layout
            // until times are loaded.
            this.VakitBilgi = new VakitBilgi[0];
            this.LoadIlceInfo();
            // A 1 ms interval makes the first tick come almost at once; that tick puts the
            // interval back to 500 ms.
            this.updateTimer.Interval = 1;
            this.isIlceChanged = false;
        }

        /// <summary>
        /// Vakit bilgisinin güncel tarihe uygun olup olmadığını kontrol eder ve gerekli ise günceller
        /// </summary>
        private void CheckVakitInfo()
        {
            // Throttles the check: with a last check at 10:00:00, a tick at 10:01:59 does nothing
            // and one at 10:02:00 proceeds.
            if (DateTime.Now.Subtract(this.lastUpdateCheckDate).TotalMinutes >= 2)
            {
                //Güncelleme kontrolü
                this.lastUpdateCheckDate = DateTime.Now;
                // Reloads only when the day shown differs from today, e.g. just after midnight or
                // after a reset to MinValue.
                if (this.lastUpdateDate != this.lastUpdateCheckDate.Date)
                {
                    //Güncelleme zamanı
                    var ilceBilgi = MainActivity.Instance.IlceBilgi;
                    if ((ilceBilgi != null) && (ilceBilgi.IlceKodu > 0))
                    {
                        this.VakitBilgi = DatabaseHelper.GetVakitArray(ilceBilgi.IlceKodu);

                        // The stored times may not cover today, e.g. when their range has ended,
                        // which triggers a fetch.
                        var isFound = this.GetDayVakitBilgi(this.VakitBilgi, this.lastUpdateCheckDate.Date) != null;
                        if (!isFound)
                        {
                            var dialog = Shared.ScreenHelper.MakeProgressDialog(this.Activity, false, "Vakitler yükleniyor..");
                            // The first delegate fetches and saves the times; the second checks
                            // the result, updates the views and dismisses the dialog.
                            Shared.ScreenHelper.RunOnBackground(() =>
                            {
                                this.isDialogOpen = true;
                                this.VakitBilgi = Shared.ResourceHelper.GetVakitBilgi(ilceBilgi.IlceKodu);
                                DatabaseHelper.SaveVakitBilgi(ilceBilgi.IlceKodu, this.VakitBilgi);
                            },
                            () =>
                            {
                                isFound = this.GetDayVakitBilgi(this.VakitBilgi, this.lastUpdateCheckDate.Date) != null;
                                if (isFound)
                                {
                                    // lastUpdateDate moves only on success, so after a failed
                                    // fetch the next check two minutes later tries again.
                                    this.lastUpdateDate = this.lastUpdateCheckDate.Date;
                                    this.LoadVakitInfo();
                                }
                                else
                                {
                                    Shared.ScreenHelper.ToastShow("Vakit bilgisi yüklenemedi!", ToastLength.Long);
                                }

                                this.isDialogOpen = false;
                                dialog.Dismiss();
                            });
                        }
                        else
                        {
                            this.lastUpdateDate = this.lastUpdateCheckDate.Date;
                            this.LoadVakitInfo();
                        }
                    }
                    else
                    {
                        // No district selected: redraws with the current array, which normally
                        // yields the not-found layout.
                        this.LoadVakitInfo();
                    }
                }
            }
        }

        private void UpdateWidgets()
        {
        }

        #endregion

        #region Load

        /// <summary>
        /// Verilen tarihe ait vakit bilgisini döndürür
        /// </summary>
        /// <param name="date">Tarih bilgisi</param>
        private VakitBilgi GetDayVakitBilgi(VakitBilgi[] vakitArray, DateTime date)
        {
            // A null array and a date with no entry both return null; on duplicate dates the first
            // entry wins. Only the date part of date is compared.
            if (vakitArray == null)
            {
                return null;
            }
            else
            {
                return vakitArray.FirstOrDefault(item => item.MiladiTarihDate == date.Date);
            }
        }

        /// <summary>
        /// İlçe seçiminin yapılıp yapılmadığını kontrol eder, bu işlemler vakit bilgisi ile ilgili diğer tüm işlemlerden evvel yapılmalıdır
        /// </summary>
        private void LoadIlceInfo()
        {
            // Requires IlceBilgi to be non-null; a code of 0 or less counts as no district
            // selected.
            var ilceBilgi = MainActivity.Instance.IlceBilgi;
            var isEnabled = ilceBilgi.IlceKodu > 0;

            View.ToggleActiveView(isEnabled, Resource.Id.vakitTabFragment_ilceFoundLayout, Resource.Id.vakitTabFragment_ilceNotFoundLayout);

            if (isEnabled)
            {
                var ilceText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_aktifIlce_textView);
                ilceText.Text = ilceBilgi.IlceAdi;
            }

            // Runs even without a district so the times panel matches the current array.
            this.LoadVakitInfo();
        }

        /// <summary>
        /// Vakit bilgisini günceller.
        /// </summary>
        private void LoadVakitInfo()
        {
            // Looks up lastUpdateDate rather than today, so the panel shows the last successfully
            // loaded day.
            var vakitBilgi = this.GetDayVakitBilgi(this.VakitBilgi, this.lastUpdateDate);
            var isEnabled = vakitBilgi != null;
            View.ToggleActiveView(isEnabled, Resource.Id.vakitTabFragment_vakitFoundLayout, Resource.Id.vakitTabFragment_vakitNotFoundLayout);

            if (isEnabled)
            {
                var miladiText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_vakitMiladi_textView);
                var hicriText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_vakitHicri_textView);
                var imsakText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_imsakVakti_textView);
                var gunesText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_gunesVakti_textView);
                var ogleText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_ogleVakti_textView);
                var ikindiText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_ikindiVakti_textView);
                var aksamText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_aksamVakti_textView);
                var yatsiText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_yatsiVakti_textView);
                var gunesDogusText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_gunesDogusVakti_textView);
                var gunesBatisText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_gunesBatisVakti_textView);

                miladiText.Text = vakitBilgi.MiladiTarihText;
                hicriText.Text = vakitBilgi.HicriTarihText;
                imsakText.Text = vakitBilgi.Imsak;
                gunesText.Text = vakitBilgi.Gunes;
                ogleText.Text = vakitBilgi.Ogle;
                ikindiText.Text = vakitBilgi.Ikindi;
                aksamText.Text = vakitBilgi.Aksam;
                yatsiText.Text = vakitBilgi.Yatsi;
                gunesDogusText.Text = vakitBilgi.GunesDogus;
                gunesBatisText.Text = vakitBilgi.GunesBatis;
            }

            // Refreshes the countdown and highlight right after new times are shown.
            UpdateKalanSure();
        }

        /// <summary>
        /// Sonraki vakte kalan süreyi hesaplar
        /// </summary>
        private void UpdateKalanSure()
        {
            var vakitBilgi = this.GetDayVakitBilgi(this.VakitBilgi, this.lastUpdateDate);
            if (vakitBilgi != null)
            {
                var kalanBilgi = Shared.ScreenHelper.GetKalanVakitBilgi(vakitBilgi);

                var kalanVakitText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_vakitCikmaText_textView);
                var kalanSureText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_vakitKalanSure_textView);

                var imsakText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_imsakVakti_textView);
                var gunesText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_gunesVakti_textView);
                var ogleText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_ogleVakti_textView);
                var ikindiText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_ikindiVakti_textView);
                var aksamText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_aksamVakti_textView);
                var yatsiText = View.FindViewById<TextView>(Resource.Id.vakitTabFragment_yatsiVakti_textView);

                kalanSureText.Text = kalanBilgi.KalanSureUzun;
                kalanVakitText.Text = string.Format("{0} Vaktine Kalan Süre", kalanBilgi.KalanSureVakitText);

                // State maps to one row: 1 yatsi, 2 imsak, 3 gunes, 4 ogle, 5 ikindi, 6 aksam. For
                // state 4 only ogle is highlighted and the other five are cleared; any other value
                // clears all six.
                var state = kalanBilgi.KalanSureVakitState;
                this.SetSaatTextView(imsakText, state == 2);
                this.SetSaatTextView(gunesText, state == 3);
                this.SetSaatTextView(ogleText, state == 4);
                this.SetSaatTextView(ikindiText, state == 5);
                this.SetSaatTextView(aksamText, state == 6);
                this.SetSaatTextView(yatsiText, state == 1);
            }
        }

        /// <summary>
        /// Kalan süre panelindeki vakit bilgisine ait saat text alanının arka plan rengini ayarlar
        /// </summary>
        /// <param name="saatTextView">Vakit bilgisi textview</param>
        /// <param name="isActive">Aktif mi</param>
        private void SetSaatTextView(TextView saatTextView, bool isActive)
        {
            // Inactive rows are reset to transparent, so only one row stays highlighted after a
            // state change.
            saatTextView.SetBackgroundColor(isActive ? Color.PaleVioletRed : Color.Transparent);
        }

        #endregion

        private bool IsBusy { get { return this.isDialogOpen || this.isIlceChanged; } }

        private void updateTimer_Elapsed(object sender, System.EventArgs e)
        {
            // Ticks skipped while hidden or busy leave the timer running with its current
            // interval, so the check is simply retried on the next tick.
            if (this.IsVisible && !this.IsBusy)
            {
                // Disabled before posting so no further Elapsed fires until the posted work
                // finishes.
                this.updateTimer.Enabled = false;
                // Restores the regular half-second pace after a 1 ms tick from SetIlceChanged or
                // ReloadTimer.
                this.updateTimer.Interval = 500;

                View.Post(() =>
                {
                    try
                    {
                        this.CheckVakitInfo();
                        this.UpdateKalanSure();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        // Re-enabled in finally so an exception in either call does not stop the
                        // updates.
                        this.updateTimer.Enabled = true;
                    }
                });
            }
        }

        public void ReloadTimer()
        {
            // Disabling and re-enabling restarts the count, so the 1 ms interval brings a tick
            // almost at once.
            this.updateTimer.Enabled = false;
            this.updateTimer.Interval = 1;
            this.updateTimer.Enabled = true;
        }
    }
}
