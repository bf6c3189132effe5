using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Valrizo.ValrizoInstaller.ValrizoStorage;
using Valrizo.ValrizoStorage;
using Xunit;

namespace Valrizo.ValrizoInstaller.Tests
{
    /// <summary>
    /// The storage adapter against the storage stand-in (stubs/ValrizoStorage) on 127.0.0.1.
    /// </summary>
    public sealed class ValrizoStorageAdapterTests : IDisposable
    {
        private readonly string baseAddress;
        private readonly StorageServer server;
        private readonly ValrizoStorageAdapter adapter;

        public ValrizoStorageAdapterTests()
        {
            int port = Loopback.FreePort();
            baseAddress = $"http://127.0.0.1:{port}";
            server = new StorageServer(port, AppContext.BaseDirectory);
            server.Start();
            adapter = new ValrizoStorageAdapter { BaseAddress = baseAddress };
        }

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public async Task GetValrizoProducts_GivesTheProductsOfTheLanguage()
        {
            var english = (await adapter.GetValrizoProducts("en")).ToArray();
            var czech = (await adapter.GetValrizoProducts("cs")).ToArray();

            Assert.Equal(new[] { "valrizo-sheets", "valrizo-families", "valrizo-parts", "pelrelia-bimdock", "valrizo-legacy" },
                english.Select(x => x.ProductName));
            Assert.Equal(LifecycleState.Obsolete, english.Single(x => x.ProductName == "valrizo-legacy").LifecycleState);
            Assert.Equal(new[] { "Valrizo Výkresy", "Valrizo Rodiny" }, czech.Select(x => x.DisplayName));
            Assert.All(czech, x => Assert.Equal("cs", x.Language));
            Assert.Equal($"{baseAddress}/files/valrizo.png", czech[0].ImageUrl);
        }

        [Fact]
        public async Task VersionsGroupsAndDependencies_AreThoseOfTheProduct()
        {
            var versions = (await adapter.GetProductVersions("valrizo-sheets", "en")).ToArray();
            var groups = (await adapter.GetVersionGroups("valrizo-sheets", "en")).ToArray();
            var dependencies = (await adapter.GetProductDependencies("valrizo-families", "en")).ToArray();

            Assert.Equal(new[] { "1.0.0", "1.9.0", "1.10.0", "2.0.0" }, versions.Select(x => x.VersionId));
            Assert.Equal(LifecycleState.Obsolete, versions[0].LifecycleState);
            Assert.Equal(("2023", "2024", "1"), (versions[2].ApiVersionMin, versions[2].ApiVersionMax, versions[2].GroupNumber));
            Assert.Equal(new[] { "2023-2024", "2025" }, groups.Select(x => x.DisplayName));
            var dependency = Assert.Single(dependencies);
            Assert.Equal(("3.0.0", "valrizo-sheets", "1.9.0", "1.10.0"),
                (dependency.VersionId, dependency.ProductName, dependency.VersionMin, dependency.VersionMax));
        }

        [Fact]
        public async Task DownloadFile_SavesTheFileAndReusesIt()
        {
            var versions = await adapter.GetProductVersions("valrizo-sheets", "en");
            string url = versions.Single(x => x.VersionId == "1.10.0").DownloadUrl;
            string expected = Path.Combine(Path.GetTempPath(), "Valrizo", "ValrizoInstaller", "Packages", "valrizo-sheets-1.10.0.msi");
            if (File.Exists(expected))
                File.Delete(expected);

            string path = await adapter.DownloadFile(url);
            server.Dispose();
            string again = await adapter.DownloadFile(url);

            Assert.Equal(expected, path);
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "files", "valrizo-sheets-1.10.0.msi")), File.ReadAllBytes(path));
            Assert.Equal(path, again);
        }

        [Fact]
        public async Task DownloadFile_OfAFileThatIsNotServed_ThrowsAndKeepsNoFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "Valrizo", "ValrizoInstaller", "Packages", "not-served.msi");
            if (File.Exists(path))
                File.Delete(path);

            await Assert.ThrowsAsync<HttpRequestException>(() => adapter.DownloadFile($"{baseAddress}/files/not-served.msi"));

            Assert.False(File.Exists(path));
        }

        [Fact]
        public async Task AnAddressThatIsNotServed_GivesEmptyLists()
        {
            var unserved = new ValrizoStorageAdapter { BaseAddress = baseAddress + "/unknown" };

            Assert.Empty(await unserved.GetValrizoProducts("en"));
            Assert.Empty(await unserved.GetProductVersions("valrizo-sheets", "en"));
            Assert.Empty(await unserved.GetVersionGroups("valrizo-sheets", "en"));
            Assert.Empty(await unserved.GetProductDependencies("valrizo-families", "en"));
        }
    }
}
