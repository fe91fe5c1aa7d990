/*
 * Holds filter and sort inputs for list requests: a general form with dates, column, direction,
 * InvoiceType and PeopleType; a sale form with DateOnly bounds; and party and product forms scoped
 * by company or client.
 */
using CommonLib;
using System;
using System.ComponentModel;

namespace UnitOfWorkDemo.Core.Models.Common
{
    public class SortDataAPI
    {

        public string SearchText { get; set; }
        public string CompanyId { get; set; }

        /// <summary>
        /// Both bounds are non-nullable, so an unset bound reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string ColumnName { get; set; }
        public InvoiceType InvoiceType { get; set; }
        public ListSortDirection? ListDirection { get; set; }
        public PeopleType PeopleType { get; set; }
        /// <summary>
        /// if true date condition applied
        /// </summary>
        public bool? IsDateEnable { get; set; }
    }

    public class SortDataSaleAPI
    {

        public string SearchText { get; set; }
        public string CompanyId { get; set; }

        public DateOnly FromDate { get; set; }
        public DateOnly ToDate { get; set; }


    }

    public class SortDataPartyAPI
	{
        public string SearchText { get; set; }
        public string CompanyId { get; set; }
        /// <summary>
        /// ClientId and PeopleType are nullable here, unlike PeopleType in SortDataAPI.
        /// </summary>
        public  Guid? ClientId { get; set; }
        public bool IsSeparatePartyForEveryCompany { get; set; }

        public  PeopleType? PeopleType { get; set; }
        
        
    }
    public class SortDataProductAPI
    {
        public string SearchText { get; set; }
        public string CompanyId { get; set; }

        public string SupplierId { get; set; }
        public Guid? ClientId { get; set; }
        public bool IsSeparateProductForEveryCompany { get; set; }
    }

}
