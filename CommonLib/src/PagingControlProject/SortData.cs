/*
 * Carries the settings for one list query: the sort column and direction, search text, and
 * optional filters on dates, status, type, company, client and category. A null direction means
 * none was chosen.
 */
using System;
using System.ComponentModel;

namespace PagingControlProject
{
    public class SortData
    {
        public string ColumnName { get; set; }

        public Type SortColumnDataType { get; set; }

        public ListSortDirection? ListSortDirection { get; set; }

        public string SearchText { get; set; }

        public CommonLib.InvoiceType? InvoiceType { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public CommonLib.TransactionStatus TransactionStatus { get; set; }
        public CommonLib.TransactionType TransactionType { get; set; }
        public string CompanyId { get; set; }
        public Guid? ClientId { get; set; }
        public string CategoryId { get; set; }

        /// <summary>
        /// PeopleType and the three IsSeparate flags below are public fields, not properties, so
        /// property-based copying such as ObjectMapper.Map skips them.
        /// </summary>
        public CommonLib.PeopleType? PeopleType;

        public bool? IsSeparateCustomersForEveryCompany;

        public bool? IsSeparatePartyForEveryCompany;
        public bool? IsSeparateProductForEveryCompany;

        public bool? IsDateEnable { get; set; }

        public SortData() { }

        /// <summary>
        /// Every filter keeps its default here: FromDate and ToDate are DateTime.MinValue and the
        /// enum filters hold their zero value.
        /// </summary>
        public SortData(string columnName, ListSortDirection? listSortDirection = null, string searchText = null)
        {
            this.ColumnName = columnName;
            this.ListSortDirection = listSortDirection;
            this.SearchText = searchText;
        }
    }
}
