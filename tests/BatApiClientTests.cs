using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Api.Common;
using Api.Common.Helpers;
using Bat.Api.Client;
using Bat.Api.Models;
using Bat.Api.Models.Enums;
using Xunit;

namespace Syvilin.Tests
{
    /// <summary>
    /// The Bat API client (017) against the stand-in server (stubs/BatApiServer) on this machine.
    /// </summary>
    public class BatApiClientTests : IDisposable
    {
        private readonly BatApiServer.Server server;
        private readonly Configuration configuration;

        public BatApiClientTests()
        {
            // Port 0 lets the OS pick a free loopback port. The listener is stopped so the server
            // can bind that port itself.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            server = new BatApiServer.Server(port);
            server.Start();
            // Every API built from this configuration sends the token. The 401 check builds an API
            // from BasePath alone.
            configuration = new Configuration { BasePath = $"http://127.0.0.1:{port}/v1", AccessToken = "token" };
        }

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own server, and this
        /// stops it.
        /// </summary>
        public void Dispose() => server.Dispose();

        [Fact]
        public void CurrentCompanyIsUpdatedAndRead()
        {
            var api = new CompanyApi(configuration);
            var created = api.CompanyCurrentPut(new CompanyCreate { Name = "Farmers", City = "Brno", Email = "a@b.c" });
            // The second PUT keeps the same Id but replaces the whole record, so the Email left
            // out here reads back as null.
            var renamed = api.CompanyCurrentPutAsync(new CompanyCreate { Name = "Farmers Ltd", City = "Brno" }).GetAwaiter().GetResult();

            Assert.NotEqual(Guid.Empty, created.Id);
            Assert.Equal(created.Id, renamed.Id);
            var read = api.CompanyCurrentGetWithHttpInfo();
            Assert.Equal(200, read.StatusCode);
            Assert.Equal("Farmers Ltd", read.Data.Name);
            Assert.Null(read.Data.Email);
        }

        [Fact]
        public void FlocksAreCreatedReadUpdatedAndDeleted()
        {
            var api = new FlockApi(configuration);
            // Only the WithHttpInfo variants expose the status code; creating a flock answers 201.
            var created = api.FlockPostWithHttpInfo(new FlockCreate { Name = "Hall 1" });
            api.FlockPost(new FlockCreate { Name = "Hall 2" });

            Assert.Equal(201, created.StatusCode);
            Assert.Equal("Hall 1", api.FlockGet(created.Data.Id).Name);
            // The list comes back in creation order.
            Assert.Equal(new[] { "Hall 1", "Hall 2" }, api.FlockGetAsync().GetAwaiter().GetResult().Select(f => f.Name));
            api.FlockPut(created.Data.Id, new Flock { Name = "Hall 1b" });
            Assert.Equal("Hall 1b", api.FlockGet(created.Data.Id).Name);
            Assert.True(api.FlockDelete(created.Data.Id));
            Assert.Equal(new[] { "Hall 2" }, api.FlockGet().Select(f => f.Name));
        }

        [Fact]
        public void LocationsAreCreatedReadUpdatedAndDeleted()
        {
            var api = new LocationApi(configuration);
            var farm = new Farm { Id = Guid.NewGuid(), Name = "North" };
            var created = api.LocationPost(new LocationCreate { Name = "Barn", FarmId = farm.Id, Farm = farm });

            // The "farm" argument makes the read include the linked farm's name.
            var read = api.LocationGet(created.Id, "farm");
            Assert.Equal("Barn", read.Name);
            Assert.Equal("North", read.Farm.Name);
            read.Name = "Barn A";
            api.LocationPutAsync(created.Id, read).GetAwaiter().GetResult();
            Assert.Equal("Barn A", api.LocationGetWithHttpInfoAsync("farm").GetAwaiter().GetResult().Data.Single().Name);
            Assert.True(api.LocationDeleteAsync(created.Id).GetAwaiter().GetResult());
            Assert.Empty(api.LocationGet());
        }

        [Fact]
        public void BirdsAreKeptAndListedByCompanyAndProduct()
        {
            var api = new BirdApi(configuration);
            var ross = api.BirdPost(new BirdCreate { Company = "Aviagen", Product = "Ross 308", Name = "Ross males", Sex = Sex.Male, Scope = Scope.Public });
            api.BirdPost(new BirdCreate { Company = "Aviagen", Product = "Arbor Acres", Name = "AA mixed", Scope = Scope.Internal });
            var cobb = api.BirdPost(new BirdCreate { Company = "Cobb", Product = "Cobb 500", Name = "Cobb", Scope = Scope.Internal });

            Assert.Equal(Sex.Male, api.BirdGet(ross.Id).Sex);
            Assert.Equal(3, api.BirdGet().Count());
            // Companies come back distinct and sorted.
            Assert.Equal(new[] { "Aviagen", "Cobb" }, api.BirdGetCompany());
            // Products come back sorted by name, not in creation order: Arbor Acres was added
            // second.
            Assert.Equal(new[] { "Arbor Acres", "Ross 308" }, api.BirdGetCompanyName("Aviagen"));
            Assert.Equal("Cobb", api.BirdGetByProductName("Cobb 500").Single().Name);
            // Templates list only birds with Scope.Public.
            Assert.Equal("Ross males", api.BirdTemplateGet().Single().Name);
            Assert.Equal(new[] { "Aviagen" }, api.BirdTemplateGetCompany());
            Assert.Equal(new[] { "Ross 308" }, api.BirdTemplateGetCompanyName("Aviagen"));
            Assert.Empty(api.BirdTemplateGetByProductName("Cobb 500"));

            // Making the Cobb bird public puts it into the templates.
            cobb.Scope = Scope.Public;
            api.BirdPut(cobb.Id, cobb);
            Assert.Equal("Cobb", api.BirdTemplateGetByProductName("Cobb 500").Single().Name);
            Assert.True(api.BirdDelete(cobb.Id));
            // Deleting the only Cobb bird removes Cobb from the company list.
            Assert.Equal(new[] { "Aviagen" }, api.BirdGetCompany());
        }

        [Fact]
        public void DevicesAreCreatedFilteredSynchronizedAndDeleted()
        {
            var api = new DeviceApi(configuration);
            var terminalId = Guid.NewGuid();
            var location = Guid.NewGuid();
            // The server keeps an Id given by the client.
            var terminal = api.DevicePostWithHttpInfo(new DeviceCreate { Id = terminalId, Type = DeviceType.Terminal, Name = "PC" });
            var scales = Enumerable.Range(1, 3)
                .Select(i => api.DevicePost(new DeviceCreate { Type = DeviceType.Sensor, Name = "Scale " + i, ParentId = terminalId, LocationId = location }))
                .ToList();

            Assert.Equal(201, terminal.StatusCode);
            Assert.Equal(terminalId, terminal.Data.Id);
            Assert.Equal(DeviceType.Sensor, api.DeviceGet(scales[0].Id.Value).Type);
            Assert.Equal(4, api.DeviceGet().Count());
            // Offset 1 with limit 1, over the three scales in creation order, gives the second
            // scale.
            var page = api.DeviceGet(new QueryParams { ["parentId"] = terminalId.ToString(), ["offset"] = "1", ["limit"] = "1" });
            Assert.Equal("Scale 2", page.Single().Name);

            var otherTerminal = Guid.NewGuid();
            // The sync body has no LocationId, yet the moved device keeps its location while its
            // name and parent change.
            var sync = api.DeviceSynchronizePut(scales[1].Id.Value, new DeviceSync { Id = scales[1].Id, Name = "Scale B", ParentId = otherTerminal });
            Assert.Equal("Scale B", sync.Name);
            var moved = api.DeviceGet(new QueryParams { ["parentId"] = otherTerminal.ToString() }).Single();
            Assert.Equal(location, moved.LocationId);
            moved.Name = "Scale B2";
            Assert.Equal("Scale B2", api.DevicePut(moved.Id.Value, moved).Name);
            Assert.True(api.DeviceDelete(scales[0].Id.Value));
            // Scale 1 is deleted and Scale 2 was moved to another parent, so only Scale 3 is left
            // under the terminal.
            Assert.Equal(new[] { "Scale 3" }, api.DeviceGet(new QueryParams { ["parentId"] = terminalId.ToString(), ["type"] = "1" }).Select(d => d.Name));
        }

        [Fact]
        public void StatisticsAreAnsweredAllAndLastByDeviceAndFlock()
        {
            var devices = new DeviceApi(configuration);
            var flock = new FlockApi(configuration).FlockPost(new FlockCreate { Name = "Hall 1" });
            var scale1 = devices.DevicePost(new DeviceCreate { Type = DeviceType.Sensor, Name = "Scale 1" }).Id.Value;
            var scale2 = devices.DevicePost(new DeviceCreate { Type = DeviceType.Sensor, Name = "Scale 2" }).Id.Value;
            // The statistics are added out of day order to check that results come back sorted by
            // day.
            foreach (var (device, day, average) in new[] { (scale1, 2, 120), (scale1, 1, 60), (scale2, 1, 61), (scale2, 3, 190) })
            {
                server.AddStatistic(new DailyStatistic
                {
                    DeviceId = device, FlockId = flock.Id, Day = day, Average = average, Count = 10,
                    DateTime = new DateTimeOffset(2024, 5, day, 23, 0, 0, TimeSpan.FromHours(2))
                });
            }

            var api = new StatisticApi(configuration);
            var all = api.StatisticGetAllByDevice(scale1).ToList();
            Assert.Equal(new int?[] { 60, 120 }, all.Select(s => s.Average));
            // The +02:00 offset survives the round trip.
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 23, 0, 0, TimeSpan.FromHours(2)), all[0].DateTime);
            Assert.Equal(4, api.StatisticGetAllByFlockAsync(flock.Id).GetAwaiter().GetResult().Count());
            // One last statistic per device, in the order the ids were asked for: scale2's day 3,
            // then scale1's day 2.
            Assert.Equal(new int?[] { 190, 120 }, api.StatisticGetLastByDevice(new List<Guid> { scale2, scale1 }).Select(s => s.Average));
            // The last statistic for the flock is day 3, taken across both devices.
            Assert.Equal(3, api.StatisticGetLastByFlock(new List<Guid> { flock.Id }).Single().Day);
        }

        [Fact]
        public void FeedbackZipIsUploaded()
        {
            var zip = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable after the archive is disposed, which is when
            // the zip is completed.
            using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry("Logs/Bat1.log").Open()))
            {
                writer.Write("scale not found");
            }

            // Rewound so the upload reads the zip from its start.
            zip.Position = 0;
            Assert.True(new FeedbackApi(configuration).FeedbackPost(zip));

            using (var archive = new ZipArchive(new MemoryStream(server.Feedback.Single())))
            using (var reader = new StreamReader(archive.GetEntry("Logs/Bat1.log").Open()))
            {
                Assert.Equal("scale not found", reader.ReadToEnd());
            }
        }

        [Fact]
        public void ErrorsBecomeApiExceptions()
        {
            var missing = Assert.Throws<ApiException>(() => new FlockApi(configuration).FlockGet(Guid.NewGuid()));
            Assert.Equal(404, missing.ErrorCode);
            // The message names the operation that failed.
            Assert.Contains("FlockGet", missing.Message);

            var devices = new DeviceApi(configuration);
            var id = devices.DevicePost(new DeviceCreate { Name = "PC" }).Id.Value;
            // Posting an Id that already exists is a conflict.
            Assert.Equal(409, Assert.Throws<ApiException>(() => devices.DevicePost(new DeviceCreate { Id = id, Name = "PC" })).ErrorCode);

            var anonymous = new CompanyApi(configuration.BasePath);
            Assert.Equal(401, Assert.ThrowsAsync<ApiException>(() => anonymous.CompanyCurrentGetAsync()).GetAwaiter().GetResult().ErrorCode);

            // A null required list fails with status 400 and exactly this text.
            var notSent = Assert.Throws<ApiException>(() => new StatisticApi(configuration).StatisticGetLastByFlock(null));
            Assert.Equal(400, notSent.ErrorCode);
            Assert.Equal("Missing required parameter 'flockIds' when calling StatisticApi->StatisticGetLastByFlock", notSent.Message);
            // Two bytes that are not a zip are rejected with 400.
            Assert.Equal(400, Assert.Throws<ApiException>(() => new FeedbackApi(configuration).FeedbackPost(new MemoryStream(new byte[] { 1, 2 }))).ErrorCode);
        }
    }
}
