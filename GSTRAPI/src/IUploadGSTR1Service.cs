/*
 * Builds the GSTR-1 upload payload sections, namely B2B, B2CL and B2CS invoices, HSN data and nil
 * supplies. NillReturn yields a complete SaveGSTR1 for a month and year. Unlike the offline JSON
 * builder, this interface declares no error list.
 */
using System.Collections.Generic;
using System.Collections;
using GSTRAPI;
using CommonLib;
using Newtonsoft.Json;
using GSTRAPI.Nill;
using EntityLayer;

namespace GSTRAPI
{
    public interface IUploadGSTR1Service
    {
        IEnumerable<B2CSInvoice> GetB2CSInvoices(List<TransactionHeadListEntity> list);
        IEnumerable<B2CLInvoice> GetB2CLInvoices(List<TransactionHeadListEntity> list);
        IEnumerable<B2BInvoice> GetB2BInvoices(List<TransactionHeadListEntity> list);
        List<NilSupply> GetNilSupplies();
        NilInvoice GetNilInvoice(string supplyType);
        IEnumerable<HSNData> GetHSNData(List<TransactionHeadListEntity> lst);
        SaveGSTR1 NillReturn(int month, int year);
    }
}
