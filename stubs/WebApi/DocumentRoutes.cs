// Stand-in for the web API server's e-way bill routes (EWayBill/GenerateEWayBill, CancelEWayBill, PrintEWayBill: it
// issues, stores and cancels the numbers itself) and its invoice OCR route (invoice/ocrMistral: the PDF's text
// through PdfPig and the project's ExtractPDFTextLib).
using BusinessLayer;
using BusinessLayer.Interface;
using CommonLib;
using EntityLayer;
using ExtractPDFTextLib;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using UnitOfWorkDemo.Core.Models.EWayBill;
using UnitOfWorkDemo.Core.Models.Transaction;

namespace WebApi
{
    public static class DocumentRoutes
    {
        public static void Map(Routes routes)
        {
            IManageTransactions t = new ManageTransactions(new FileConfig());
            routes.Add("/EWayBill/GenerateEWayBill", r => Generate(t, r.J<TransactionRoutes.DocumentIn<TransactionHeadEntity, TransactionBodyEntity>>()));
            routes.Add("/EWayBill/CancelEWayBill", r => Cancel(t, r.Q("eWayBillNumber")));
            routes.Add("/EWayBill/PrintEWayBill", r => Print(r.Q("eWayBillNumber")));
            routes.Add("/invoice/ocrMistral", r => ParseInvoice(r.Context.Request.Form, r.Context.Request.Form.Files["file"]));
        }

        /// <summary>
        /// Issues the next 12-digit number for an invoice with rows; it is valid one day for every 200 km
        /// (at least one), and the saved invoice is marked with it.
        /// </summary>
        private static EWayBillReturnModel Generate(IManageTransactions t, TransactionRoutes.DocumentIn<TransactionHeadEntity, TransactionBodyEntity> request)
        {
            var head = request.Head;
            if (request.Body == null || request.Body.Count == 0)
                return new EWayBillReturnModel { ErrorMessage = "The invoice has no items." };
            using var store = new WebApiStore();
            var now = DateTime.Now;
            var bill = new EWayBill
            {
                EWayBillNumber = (100000000001 + store.EWayBills.Count()).ToString(),
                HeadId = head.Id, CompanyId = head.CompanyId, VehicleNumber = head.VehicleNumber,
                EwayBillDate = now, ValidUpto = now.AddDays((double)Math.Max(1, Math.Ceiling((head.Distance ?? 0) / 200)))
            };
            store.EWayBills.Add(bill);
            store.SaveChanges();
            var saved = string.IsNullOrEmpty(head.Id) ? null : t.GetSingleHeadById(head.Id).Head;
            if (saved != null)
            {
                (saved.EWayBillNumber, saved.EwayBillDate, saved.ValidUpto, saved.IsCancelledEWayBill) = (bill.EWayBillNumber, bill.EwayBillDate, bill.ValidUpto, false);
                t.AddOrModifyTransaction(saved);
            }
            return Model(bill);
        }

        /// <summary>
        /// A bill can be cancelled once, within 24 hours of its issue.
        /// </summary>
        private static EWayBillReturnModel Cancel(IManageTransactions t, string number)
        {
            using var store = new WebApiStore();
            var bill = store.EWayBills.Find(number ?? "");
            if (bill == null)
                return new EWayBillReturnModel { EWayBillNumber = number, ErrorMessage = "No e-way bill " + number + "." };
            if (bill.CancelEwayBillDate != null)
                return new EWayBillReturnModel { EWayBillNumber = number, ErrorMessage = "The e-way bill is already cancelled." };
            if (DateTime.Now > bill.EwayBillDate.AddHours(24))
                return new EWayBillReturnModel { EWayBillNumber = number, ErrorMessage = "An e-way bill can be cancelled only within 24 hours of its generation." };
            bill.CancelEwayBillDate = DateTime.Now;
            store.SaveChanges();
            var saved = string.IsNullOrEmpty(bill.HeadId) ? null : t.GetSingleHeadById(bill.HeadId).Head;
            if (saved != null)
            {
                (saved.IsCancelledEWayBill, saved.CancelEwayBillDate) = (true, bill.CancelEwayBillDate);
                t.AddOrModifyTransaction(saved);
            }
            return Model(bill);
        }

        private static EWayBillReturnModel Model(EWayBill bill) => new()
        {
            EWayBillNumber = bill.EWayBillNumber, EwayBillDate = bill.EwayBillDate, ValidUpto = bill.ValidUpto,
            VehicleNumber = bill.VehicleNumber, TransporterId = bill.TransporterId,
            IsCancelledEWayBill = bill.CancelEwayBillDate != null, CancelEwayBillDate = bill.CancelEwayBillDate?.ToString("dd/MM/yyyy hh:mm:ss tt")
        };

        /// <summary>
        /// The bill as a one-page PDF.
        /// </summary>
        private static object Print(string number)
        {
            using var store = new WebApiStore();
            var bill = store.EWayBills.Find(number ?? "");
            if (bill == null)
                return Results.NotFound("No e-way bill " + number + ".");
            var builder = new PdfDocumentBuilder();
            var page = builder.AddPage(PageSize.A4);
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            double y = 800;
            foreach (string line in new[] { "E-Way Bill", "E-Way Bill No: " + bill.EWayBillNumber, "Generated: " + bill.EwayBillDate.ToString("dd/MM/yyyy HH:mm"),
                "Valid Upto: " + bill.ValidUpto.ToString("dd/MM/yyyy HH:mm"), "Vehicle: " + bill.VehicleNumber,
                bill.CancelEwayBillDate == null ? "" : "Cancelled: " + bill.CancelEwayBillDate.Value.ToString("dd/MM/yyyy HH:mm") })
                page.AddText(line, 11, new PdfPoint(40, y -= 18), font);
            return Results.File(builder.Build(), "application/pdf", bill.EWayBillNumber + ".pdf");
        }

        /// <summary>
        /// The supplier's invoice as a document to fill in: its number, date and seller, and a row per product
        /// (the same fields the summary screen takes from ExtractPDF).
        /// </summary>
        private static TransactionHeadNBodyReturnDTONew ParseInvoice(IFormCollection form, IFormFile file)
        {
            string pdfPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            using (var stream = File.Create(pdfPath))
                file.CopyTo(stream);
            try
            {
                Invoice invoice = new ExtractPDF().DoExtractText(pdfPath);
                Enum.TryParse(form["transactionType"], out TransactionType transactionType);
                var head = new TransactionHeadEntity
                {
                    TransactionType = transactionType, CompanyId = form["companyId"], PartyName = invoice.SellerName,
                    InvoiceNumber = invoice.InvoiceNumber, InvoiceDate = invoice.InvoiceDate
                };
                return new TransactionHeadNBodyReturnDTONew
                {
                    TransactionHeadListEntity = new TransactionHeadListEntity(head, null),
                    TransactionBodyListEntity = invoice.Products.Select(product => new TransactionBodyListEntity
                    {
                        Body = new TransactionBodyEntity
                        {
                            ProductName = product.Name, Quantity = product.Quantity, Price = product.CostPrice, Discount = product.Discount,
                            HSNCode = product.HSNCode, BatchNumber = product.BatchNumber, ExpiryDate = product.ExpiryDate
                        }
                    }).ToList()
                };
            }
            finally
            {
                File.Delete(pdfPath);
            }
        }
    }
}
