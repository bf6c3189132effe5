/*
 * Talks to the Valrizo storage web service over HTTP GET and caches downloaded packages on disk.
 * Each query method builds a URL from BaseAddress, one Endpoint path and escaped query parameters,
 * then sends it with a new HttpClient. The JSON array body is deserialized into the matching
 * record type, and a non-success status yields an empty array instead. BaseAddress has to be set
 * before any query, since every URL starts with it. DownloadFile stores a file under a temp
 * Packages folder and reuses it on later calls.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace Valrizo.ValrizoInstaller.ValrizoStorage
{
    public class ValrizoStorageAdapter : IValrizoStorageAdapter
    {
        /// <summary>
        /// Path segments appended to BaseAddress, one per query method.
        /// </summary>
        private static class Endpoint
        {
            public const string GetAllVersions = "get-all-versions";
            public const string GetAllProducts = "get-all-products";
            public const string GetAllDependencies = "get-all-dependencies";
            public const string GetAllVersionGroups = "get-all-version-groups";
        }

        public string BaseAddress { get; set; }

        public async Task<IEnumerable<IProductInfo>> GetValrizoProducts(string language)
        {
            using HttpClient client = new HttpClient();
            // Produces a URL of the form {BaseAddress}/get-all-products/?lang=en, with the
            // language passed through Uri.EscapeDataString.
            HttpRequestMessage request = new HttpRequestMessage(
                HttpMethod.Get, $"{BaseAddress}/{Endpoint.GetAllProducts}/" +
                                 $"?lang={Uri.EscapeDataString(language)}");
            using HttpResponseMessage response = await client.SendAsync(request);

            // Only a non-success status is turned into an empty result here; exceptions thrown by
            // SendAsync itself or by JSON parsing reach the caller.
            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                return new ProductInfo[0];
            }

            string result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<ProductInfo[]>(result);
        }

        public async Task<IEnumerable<IVersionInfo>> GetProductVersions(string productId, string language)
        {
            using HttpClient client = new HttpClient();
            // Same pattern as the product query with the product id added, for example
            // {BaseAddress}/get-all-versions/?lang=en&id=42.
            HttpRequestMessage request = new HttpRequestMessage(
                HttpMethod.Get, $"{BaseAddress}/{Endpoint.GetAllVersions}/" +
                                 $"?lang={Uri.EscapeDataString(language)}" +
                                 $"&id={Uri.EscapeDataString(productId)}");
            using HttpResponseMessage response = await client.SendAsync(request);

            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                return new VersionInfo[0];
            }

            string result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<VersionInfo[]>(result);
        }

        public async Task<IEnumerable<IDependencyInfo>> GetProductDependencies(string productId, string language)
        {
            using HttpClient client = new HttpClient();
            HttpRequestMessage request = new HttpRequestMessage(
                HttpMethod.Get, $"{BaseAddress}/{Endpoint.GetAllDependencies}/" +
                                 $"?lang={Uri.EscapeDataString(language)}" +
                                 $"&id={Uri.EscapeDataString(productId)}");
            using HttpResponseMessage response = await client.SendAsync(request);

            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                return new DependencyInfo[0];
            }

            string result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<DependencyInfo[]>(result);
        }

        public async Task<IEnumerable<IVersionGroupInfo>> GetVersionGroups(string productId, string language)
        {
            using HttpClient client = new HttpClient();
            HttpRequestMessage request = new HttpRequestMessage(
                HttpMethod.Get, $"{BaseAddress}/{Endpoint.GetAllVersionGroups}/" +
                                 $"?lang={Uri.EscapeDataString(language)}" +
                                 $"&id={Uri.EscapeDataString(productId)}");
            using HttpResponseMessage response = await client.SendAsync(request);

            try
            {
                response.EnsureSuccessStatusCode();
            }
            catch (HttpRequestException)
            {
                return new VersionGroupInfo[0];
            }

            string result = await response.Content.ReadAsStringAsync();

            return JsonConvert.DeserializeObject<VersionGroupInfo[]>(result);
        }

        /// <summary>
        /// Unlike the queries, failures here throw: an invalid url makes the Uri constructor throw,
        /// and a non-success status makes EnsureSuccessStatusCode throw.
        /// </summary>
        public async Task<string> DownloadFile(string url)
        {
            Uri uri = new Uri(url);

            string packagesDir = Path.Combine(
                Path.GetTempPath(), "Valrizo", "ValrizoInstaller", "Packages");
            Directory.CreateDirectory(packagesDir);

            // The cache key is only the last path segment of the url, so two urls ending in the
            // same file name share one cached file.
            string fileName = Path.GetFileName(url);
            string fullFileName = Path.Combine(packagesDir, fileName);
            // A file already present is returned without downloading or checking its content.
            if (File.Exists(fullFileName)) return fullFileName;

            using HttpClient client = new HttpClient();
            using HttpResponseMessage response = await client.GetAsync(uri);
            response.EnsureSuccessStatusCode();

            // FileMode.Create overwrites any file of that name, and the stream is closed before
            // the path is returned.
            using (FileStream fs = new FileStream(fullFileName, FileMode.Create))
            {
                await response.Content.CopyToAsync(fs);
            }

            return fullFileName;
        }
    }
}
