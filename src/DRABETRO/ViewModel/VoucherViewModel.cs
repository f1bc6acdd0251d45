/*
 * Exposes the voucher code saved after a successful feedback submission, and whether such a code
 * exists. refresh copies the code from settings, so it must be called again after a submit to pick
 * up a new code.
 */
using DRABETRO.Services;

namespace DRABETRO.ViewModel
{
    public class VoucherViewModel : BaseViewModel
    {
        string _voucherCode { get; set; }
        public string VoucherCode
        {
            get
            {
                return _voucherCode;
            }
            set
            {
                if (_voucherCode != value)
                {
                    _voucherCode = value;
                    OnPropertyChanged();
                }
            }
        }

        bool _voucherExists { get; set; }
        public bool VoucherExists
        {
            get
            {
                return _voucherExists;
            }
            set
            {
                if (_voucherExists != value)
                {
                    _voucherExists = value;
                    OnPropertyChanged();
                }
            }
        }

        public VoucherViewModel()
        {
            // The field is set directly, so no PropertyChanged is raised during construction.
            _voucherExists = false;
            refresh();
        }

        public void refresh()
        {
            // A null setting leaves both properties unchanged, so VoucherExists is never set back
            // to false here.
            if (Helpers.Settings.Voucher_2017 != null)
            {
                VoucherCode = Helpers.Settings.Voucher_2017;
                VoucherExists = true;
            }
        }
    }
}
