/*
 * Runs a tap counter whose value lives in settings under the key StepCounter, so the count is kept
 * outside the fragment. The step button adds one, tapping the total subtracts one down to a floor
 * of zero, and the reset button sets zero. Each handler rewrites the total text after changing the
 * count.
 */
using Android.OS;
using Android.App;
using Android.Views;
using Android.Widget;
using SharedResources.HelperTools;

namespace PrayerTime.Fragments
{
	public class TesbihTabFragment : Android.App.Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var root = inflater.Inflate(Resource.Layout.TesbihTabFragment, container, false);
			var toplamTextView = root.FindViewById<TextView>(Resource.Id.tesbihFragment_toplam_textView);
			var artirTextView = root.FindViewById<TextView>(Resource.Id.tesbihFragment_step_button);
			var sifirlaTextView = root.FindViewById<TextView>(Resource.Id.tesbihFragment_reset_button);

			toplamTextView.Text = this.StepCounter.ToString();
			toplamTextView.Click += (s, e) =>
			{
				if (this.StepCounter > 0)
				{
					this.StepCounter -= 1;
					toplamTextView.Text = this.StepCounter.ToString();
				}
			};
			toplamTextView.LongClick += (s, e) =>
			{
			};

			artirTextView.Click += (s, e) =>
			{
				this.StepCounter += 1;
				toplamTextView.Text = this.StepCounter.ToString();
				// Every 33rd count (33, 66, 99 and so on) calls ApplicationHelper.Vibrate(500).
				if ((StepCounter % 33) == 0)
				{
					ApplicationHelper.Vibrate(500);
				}
			};
			artirTextView.LongClick += (s, e) =>
			{
			};

			sifirlaTextView.Click += (s, e) =>
			{
				this.StepCounter = 0;
				toplamTextView.Text = this.StepCounter.ToString();
			};
			sifirlaTextView.LongClick += (s, e) =>
			{
			};

			return root;
		}

		/// <summary>
		/// Each read and write goes straight to SettingsHelper, with 0 when nothing is stored;
		/// there is no cached copy.
		/// </summary>
		int StepCounter
		{
			get { return SettingsHelper.GetSettingValue("StepCounter", 0); }
			set { SettingsHelper.SetSettingValue("StepCounter", value); }
		}
	}
}
