/*
 * Lists, adds, modifies and removes company information through TableProvider, so each call uses
 * its own context and a failed save gives false.
 */
using System.Linq.Expressions;
using EntityLayer;

namespace DataLayer
{
    public static class CompanyInformationProvider
    {
        public static List<CompanyInformationEntity> List(Expression<Func<CompanyInformationEntity, bool>> where) => TableProvider<CompanyInformationEntity>.List(where);
        public static bool Add(CompanyInformationEntity company) => TableProvider<CompanyInformationEntity>.Add(company);
        public static bool Modify(CompanyInformationEntity company) => TableProvider<CompanyInformationEntity>.Modify(company);
        public static bool Remove(CompanyInformationEntity company) => TableProvider<CompanyInformationEntity>.Remove(company);
    }
}
