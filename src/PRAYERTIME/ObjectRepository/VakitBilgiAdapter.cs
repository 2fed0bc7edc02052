/*
 * Fills one MonthViewDialogItem row per VakitBilgi in the array, showing both date texts and the
 * six times. Rows are served only by position through GetView; GetItem returns null and every id
 * is 0, so items can't be looked up through the adapter.
 */
using System;
using Android.App;
using Android.Views;
using Android.Widget;

namespace PrayerTime.ObjectRepository
{
	public class VakitBilgiAdapter : BaseAdapter
	{
		Activity activity;
		VakitBilgi[] items;

		public VakitBilgiAdapter(Activity activity, VakitBilgi[] items)
		{
			this.activity = activity;
			this.items = items;
		}

		/// <summary>
		/// Count follows the array given at construction; the adapter keeps that reference.
		/// </summary>
		public override int Count => items.Length;

		public override Java.Lang.Object GetItem(int position)
		{
			return null;
		}

		public override long GetItemId(int position)
		{
			return 0;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// A recycled row offered by the list is reused, and a new one is inflated only when
			// none is offered. Every text field is set below, so no text from the previous item
			// remains.
			View view = convertView ?? activity.LayoutInflater.Inflate(Resource.Layout.MonthViewDialogItem, parent, false);

			VakitBilgi item = items[position];
			var miladiTarihTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_miladiTarih);
			var hicriTarihTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_hicriTarih);
			var imsakTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_imsakVakti);
			var gunesTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_gunesVakti);
			var ogleTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_ogleVakti);
			var ikindiTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_ikindiVakti);
			var aksamTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_aksamVakti);
			var yatsiTextView = view.FindViewById<TextView>(Resource.Id.monthViewDialogItem_yatsiVakti);

			miladiTarihTextView.Text = item.MiladiTarihText;
			hicriTarihTextView.Text = item.HicriTarihText;
			imsakTextView.Text = item.Imsak;
			gunesTextView.Text = item.Gunes;
			ogleTextView.Text = item.Ogle;
			ikindiTextView.Text = item.Ikindi;
			aksamTextView.Text = item.Aksam;
			yatsiTextView.Text = item.Yatsi;

			return view;
		}
	}
}
