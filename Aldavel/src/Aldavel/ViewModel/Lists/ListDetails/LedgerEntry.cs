/*
 * Holds one ledger row with its date, voucher number, particulars, debit, credit and balance as
 * plain settable properties with no logic.
 */
using System;

namespace Aldavel.ViewModel.Lists.ListDetails
{
    public class LedgerEntry
    {
        public DateTime Date { get; set; }
        public string VoucherNo { get; set; }
        public string Particulars { get; set; }
        public decimal Debit { get; set; }
        public decimal Credit { get; set; }
        public decimal Balance { get; set; }
    }
}
