using BusinessLayer.API;
using BusinessLayer.Services;
using CommonLib;
using Xunit;

namespace Aldavel.Tests
{
    /// <summary>The web API routes the BusinessLayer *API classes read from the shipped settings.</summary>
    public class WebApiTests
    {
        [Fact]
        public void Every_route_reader_finds_all_its_keys_and_APIPath_fills_every_placeholder()
        {
            var readers = typeof(ConfigReadTransaction).Assembly.GetTypes()
                .Where(t => t.Namespace == "BusinessLayer.Services" && t.Name.StartsWith("ConfigRead")).ToList();
            Assert.Equal(10, readers.Count);
            foreach (var reader in readers)
            {
                object config = Activator.CreateInstance(reader);
                foreach (var property in reader.GetProperties().Where(p => p.PropertyType == typeof(string)))
                    Assert.False(string.IsNullOrEmpty((string)property.GetValue(config)), reader.Name + "." + property.Name);
            }

            var apiPath = new APIPath(new FileConfig());
            foreach (string path in new[] { apiPath.GetAPIPathForProducts("Rice 5kg", 0, 20),
                apiPath.GetAPIPathForProductSearchWithCategory(20, 10, "c1", "s1", "rice", "company1") })
            {
                Assert.DoesNotContain("{", path);
                Assert.Equal("127.0.0.1", new Uri(path).Host);
            }
        }
    }
}
