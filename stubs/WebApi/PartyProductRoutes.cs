namespace WebApi
{
    public static class PartyProductRoutes
    {
        public static void Map(Routes routes)
        {
        }
    }
}
