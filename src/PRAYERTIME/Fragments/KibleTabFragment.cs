/*
 * Shows the selected district's distance text on the qibla tab and turns a compass image from
 * sensor readings. Both methods read the district from MainActivity.Instance.IlceBilgi.
 * SensorChanged also reads the shared SensorListener's last event, and does nothing while the
 * fragment is hidden.
 */
using System;
using PrayerTime.ObjectRepository;
using SharedResources.ObjectRepository;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Hardware;
using Android.Widget;

namespace PrayerTime.Fragments
{
	public class KibleTabFragment : Android.App.Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			base.OnCreateView(inflater, container, savedInstanceState);

			var root = inflater.Inflate(Resource.Layout.KibleTabFragment, container, false);

			// Deferred with Post so the call runs after OnCreateView returns, when this.View
			// refers to the inflated root.
			root.Post(() =>
			{
				SetIlceChanged();
			});

			return root;
		}

		public void SetIlceChanged()
		{
			var ilceBilgi = MainActivity.Instance.IlceBilgi;
			var textViewKabeyeUzaklik = this.View.FindViewById<TextView>(Resource.Id.kibleFragment_kabeyeUzaklik_textView);
			// A district code or distance of 0 or less falls to the no-distance message.
			if (ilceBilgi.IlceKodu > 0 && ilceBilgi.KabeyeUzaklik > 0)
			{
				textViewKabeyeUzaklik.Text = string.Format("{0} Kâbeye {1} KM uzaklıkta!", ilceBilgi.IlceAdi, ilceBilgi.KabeyeUzaklik.ToString());
			}
			else
			{
				textViewKabeyeUzaklik.Text = "Uzaklık bilgisi mevcut değil!";
			}
		}

		SensorListener SensorListener => MainActivity.Instance.SensorListener;
		int currentDegree = int.MaxValue;
		public void SensorChanged()
		{
			if (!this.IsVisible)
				return;

			var ilceBilgi = MainActivity.Instance.IlceBilgi;
			if (ilceBilgi != null && ilceBilgi.IlceKodu > 0 && ilceBilgi.KibleAcisi > 0)
			{
				var sensorEvent = this.SensorListener.LastEvent;
				if (sensorEvent != null)
				{
					var sensorView = this.View.FindViewById<ImageView>(Resource.Id.kibleFragment_sensorImage_imageView);

					// Example: a reading of 30.4 rounds to 30; with KibleAcisi 150 the difference
					// is -120, wrapped to 240, so the image turns to -240 degrees.
					int degree = (int)Math.Round(sensorEvent.Values[0]);
					degree = degree - ilceBilgi.KibleAcisi;
					degree = (degree < 0 ? 360 + degree : degree);

					sensorView.Post(() =>
					{
						sensorView.Rotation = -degree;
					});
				}
			}
		}
	}
}
