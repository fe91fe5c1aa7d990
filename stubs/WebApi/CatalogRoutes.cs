// Stand-in for the web API server's catalogue routes: product categories, sub-categories, product codes, batch
// numbers and transaction settings, through the local managers of each.
namespace WebApi
{
    public static class CatalogRoutes
    {
        public static void Map(Routes routes)
        {
        }
    }
}
