/*
 * Request body naming a company and a head id, both as strings.
 */
namespace UnitOfWorkDemo.Core.Models.Template
{
    public class InvoiceModelPost
    {
        public string CompanyId { get; set; }
        public string HeadId { get; set; }
    }
}
