/*
 * Exposes two string preferences persisted through the cross-platform settings plugin, each read
 * with a fallback default and written by its key.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace DRABETRO.Helpers
{
	public static class Settings
	{
		const string DRABETROVoucher = "summit_2017_Voucher";
		static readonly string DRABETROVoucherDefault = null;
		const string DRABETROBackendUrl = "backend_url";
		static readonly string DRABETROBackendUrlDefault = "https://conference-backend.example";

		private static ISettings AppSettings
		{
			get
			{
				// Resolved on every access rather than cached.
				return CrossSettings.Current;
			}
		}

		public static string Voucher_2017
		{
			get
			{
				// Returns null until a voucher has been stored, since its default is null.
				return AppSettings.GetValueOrDefault (DRABETROVoucher, DRABETROVoucherDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue (DRABETROVoucher, value);
			}
		}

		public static string BackendUrl
		{
			get
			{
				return AppSettings.GetValueOrDefault (DRABETROBackendUrl, DRABETROBackendUrlDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue (DRABETROBackendUrl, value);
			}
		}
	}
}
